// Plays the COM client's part: logs in through KSlParan and prints what the server answers.
// Usage: Example.exe HOST PORT USER PASSWORD
using System;
using KSlParanBD;

public static class Program
{
    public static int Main(string[] args)
    {
        var kslParan = new KSlParan();
        // Missing arguments throw IndexOutOfRangeException. args[0] and args[1] are read here, and
        // args[2] and args[3] are read at login.
        kslParan.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        // A nonzero result means the login was refused, and the client is disposed on this path
        // too before exit code 1.
        if (kslParan.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) != 0) {
            Console.WriteLine("Ingreso rechazado: " + error);
            kslParan.Dispose();
            return 1;
        }
        Console.WriteLine("Fecha del servidor: " + kslParan.BuscarFechaServidor());
        int count = kslParan.Generic(new object[] { "consulta", 42 }, out dataOut);
        // The cast assumes dataOut comes back as an object array.
        Console.WriteLine("Generic: " + count + " -> " + string.Join(", ", (object[]) dataOut));
        Console.WriteLine("Proveedores: " + kslParan.AS_GetProviderNames());
        int errorCount, recsOut;
        object ownerData = null, parameters = 7;
        // ownerData goes by reference into both provider calls, so whatever AS_ApplyUpdates leaves
        // in it is what AS_GetRecords receives.
        kslParan.AS_ApplyUpdates("dspEmpleados", "1;Ana", 0, out errorCount, ref ownerData);
        object records = kslParan.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT * FROM empleados", ref parameters, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + recsOut + " registro(s): " + records);
        kslParan.Dispose();
        return 0;
    }
}
