using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KSlParanBD;
using Xunit;

/// <summary>
/// Each call as the COM client makes it: new KSlParan, Set_Appserver, ProgramLogin, then the call,
/// against the stand-in application server started in-process on a free loopback port; each
/// test's clients are disposed after it, as the COM client releases them.
/// </summary>
public class KSlParanTests : IDisposable
{
    private static readonly int Port = PuertoLibre();
    /// <summary>
    /// Static initializers run in textual order, so Port is already set when this initializer
    /// starts the shared host; with the two lines swapped the host would be started on port 0.
    /// </summary>
    private static readonly ServiceHost Servidor = AppServer.Program.Iniciar(Port);

    private static int PuertoLibre()
    {
        // Port 0 lets the system pick a free port, and the listener is stopped at once so the host
        // can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint) listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private readonly List<KSlParan> clientes = new List<KSlParan>();

    public void Dispose()
    {
        // xUnit makes a new instance for each test and calls Dispose after it, so only that test's
        // clients are released.
        clientes.ForEach(kslParan => kslParan.Dispose());
    }

    private KSlParan Conectar(int port)
    {
        var kslParan = new KSlParan();
        kslParan.Set_Appserver("localhost", port.ToString());
        clientes.Add(kslParan);
        return kslParan;
    }

    private KSlParan Ingresar(int port)
    {
        var kslParan = Conectar(port);
        object dataOut;
        string error;
        // Asserting here makes a refused login fail the test at setup rather than in a later call.
        Assert.Equal(0, kslParan.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        return kslParan;
    }

    /// <summary>
    /// A client logged in to a server of its own that is then stopped, so its session drops.
    /// </summary>
    private KSlParan IngresarYDetenerServidor()
    {
        // A port of its own, so closing this host leaves the shared server running for the other
        // tests.
        int port = PuertoLibre();
        var host = AppServer.Program.Iniciar(port);
        var kslParan = Ingresar(port);
        host.Close();
        return kslParan;
    }

    [Fact]
    public void ProgramLogin_AceptaUsuarioYRechazaClaveVacia()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Conectar(Port).ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, (object[]) dataOut);

        // A fresh client, so the refusal comes from a session that never logged in; an empty
        // password is enough.
        Assert.NotEqual(0, Conectar(Port).ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
        Assert.Equal("Usuario y clave son obligatorios", error);

        // On a dropped session ProgramLogin gives a nonzero result instead of throwing.
        Assert.NotEqual(0, IngresarYDetenerServidor().ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
    }

    [Fact]
    public void Generic_DevuelveLosDatosYMandaDBNullComoVacio()
    {
        var kslParan = Ingresar(Port);
        object dataOut;
        Assert.Equal(2, kslParan.Generic(new object[] { "consulta", 42 }, out dataOut));
        Assert.Equal(new object[] { "consulta", 42 }, (object[]) dataOut);
        // DBNull.Value reaches the server as one empty string, so the count is 1 and dataOut is
        // {""}.
        Assert.Equal(1, kslParan.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, (object[]) dataOut);
    }

    [Fact]
    public void BuscarFechaServidor_DaLaFechaDelServidor()
    {
        // Client and server share the machine clock, so a minute either way is enough.
        Assert.InRange(Ingresar(Port).BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_CodigoVacioDaElTextoDelServidor()
    {
        var kslParan = Ingresar(Port);
        kslParan.ActualizarSalidas("NOM001");
        // The server's fault text arrives unchanged as the COMException message.
        var ex = Assert.Throws<COMException>(() => kslParan.ActualizarSalidas(""));
        Assert.Equal("Falta el codigo del programa", ex.Message);
    }

    [Fact]
    public void BuscarPathProgramaArreglo_UnPathPorPrograma()
    {
        object dataOut;
        // Each path is type/user/program, so NOM001 with ADM and ana gives ADM/ana/NOM001.
        Ingresar(Port).BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "", "ADM", "ana", out dataOut);
        Assert.Equal(new object[] { "ADM/ana/NOM001", "ADM/ana/NOM002" }, (object[]) dataOut);
    }

    [Fact]
    public void GenerarRMT_DaLaCuentaDelServidor()
    {
        Assert.Equal(3, Ingresar(Port).GenerarRMT(new object[] { "a", "b", "c" }));
    }

    [Fact]
    public void AsignaEmpresa_LlegaEnLaRespuestaDeGeneric()
    {
        var kslParan = Ingresar(Port);
        // The company is session state, so only a Generic call on this same client gets it
        // appended after its inputs.
        kslParan.AsignaEmpresa(new object[] { "EMP07" });
        object dataOut;
        kslParan.Generic(new object[] { "x" }, out dataOut);
        Assert.Equal(new object[] { "x", "EMP07" }, (object[]) dataOut);
    }

    [Fact]
    public void EjecutarSQL_SentenciaYSentenciaVacia()
    {
        var kslParan = Ingresar(Port);
        object dataOut;
        string error;
        Assert.Equal(0, kslParan.EjecutarSQL(new object[] { "UPDATE t SET a = @a", 5 }, out dataOut, out error));
        Assert.Equal(new object[] { "UPDATE t SET a = @a", 5 }, (object[]) dataOut);
        Assert.NotEqual(0, kslParan.EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Equal("La sentencia SQL esta vacia", error);
    }

    [Fact]
    public void AS_ApplyUpdatesYGetRecords_DevuelveLoAplicado()
    {
        var kslParan = Ingresar(Port);
        int errorCount, recsOut;
        object ownerData = null, parameters = 5;
        // The server returns null here, and the client hands it on as DBNull.Value.
        Assert.Equal(DBNull.Value, kslParan.AS_ApplyUpdates("dspEmpleados", "1;Ana", 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
        // With CommandText null the text starts at "(" and holds the 5, then the one record
        // applied above, so recsOut is 1. Afterwards parameters reads as an empty string, although
        // the server leaves it unchanged.
        Assert.Equal("(5): 1;Ana", kslParan.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref parameters, ref ownerData));
        Assert.Equal(1, recsOut);
        Assert.Equal("", parameters);
    }

    [Fact]
    public void AS_GetProviderNames_DaLosProveedores()
    {
        Assert.Equal("dspEmpleados,dspEmpresas", Ingresar(Port).AS_GetProviderNames());
    }

    [Fact]
    public void AS_GetParams_DaLosUltimosParams()
    {
        var kslParan = Ingresar(Port);
        int recsOut;
        object ownerData = null, parameters = new object[] { "a", 2 };
        // The session keeps these parameters, and AS_GetParams joins them with commas.
        kslParan.AS_GetRecords("dspEmpresas", -1, out recsOut, 0, "SELECT", ref parameters, ref ownerData);
        Assert.Equal("a,2", kslParan.AS_GetParams("dspEmpresas", ref ownerData));
    }

    [Fact]
    public void AS_RowRequest_DaLaFilaPedida()
    {
        var kslParan = Ingresar(Port);
        int errorCount;
        object ownerData = null;
        kslParan.AS_ApplyUpdates("dspEmpleados", "1;Ana", 0, out errorCount, ref ownerData);
        kslParan.AS_ApplyUpdates("dspEmpleados", "2;Luis", 0, out errorCount, ref ownerData);
        // "2;Luis" was applied second, so its index is 1, and the request type 4 follows the
        // colon.
        Assert.Equal("1:4", kslParan.AS_RowRequest("dspEmpleados", "2;Luis", 4, ref ownerData));
    }

    [Fact]
    public void AS_DataRequest_MandaDBNullComoVacio()
    {
        // DBNull.Value is sent as one empty string, so the server reports length 1 and an empty
        // join.
        Assert.Equal("1:", Ingresar(Port).AS_DataRequest("dspEmpleados", DBNull.Value));
    }

    [Fact]
    public void AS_Execute_DevuelveParamsCambiados()
    {
        object ownerData = null, parameters = 9;
        Ingresar(Port).AS_Execute("dspEmpleados", "DELETE", ref parameters, ref ownerData);
        // The server replaces Params with CommandText(Params), and the new value comes back
        // through the ref argument.
        Assert.Equal("DELETE(9)", parameters);
    }

    [Fact]
    public void Errores_LleganComoCOMException()
    {
        object ownerData = null;
        var ex = Assert.Throws<COMException>(() => Ingresar(Port).AS_GetParams("dspNoExiste", ref ownerData));
        Assert.Equal("Proveedor desconocido: dspNoExiste", ex.Message);

        object dataOut;
        // Conectar skips ProgramLogin, so the server's login check raises the fault.
        ex = Assert.Throws<COMException>(() => Conectar(Port).Generic(new object[] { "x" }, out dataOut));
        Assert.Equal("Debe ingresar con ProgramLogin antes de esta llamada", ex.Message);

        var kslParan = IngresarYDetenerServidor();
        ex = Assert.Throws<COMException>(() => kslParan.BuscarFechaServidor());
        Assert.EndsWith("ingrese nuevamente", ex.Message);
    }
}
