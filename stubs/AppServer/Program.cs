// Stand-in for the application server that KSlParan talks to, which can't be had here: it hosts
// IKSlParanWCF on net.tcp at 127.0.0.1 and answers each call from its arguments and from what the
// session was told before. Usage: AppServer.exe PORT
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KSlParanBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = Iniciar(int.Parse(args[0]));
            Console.WriteLine("AppServer escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the service at net.tcp://127.0.0.1:port/KSlParanWCF (loopback only) with the binding ServiceWrapper uses.
        /// </summary>
        public static ServiceHost Iniciar(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKSlParanWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + port + "/KSlParanWCF");
            host.Open();
            return host;
        }
    }

    /// <summary>
    /// One instance a session; the providers and their records live as long as the session.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKSlParanWCF
    {
        private string usuario;
        private object empresa;
        private readonly List<string> salidas = new List<string>();
        private object[] ultimosParams = new object[0];
        private readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>> {
            { "dspEmpleados", new List<object>() },
            { "dspEmpresas", new List<object>() }
        };

        private void VerificarIngreso()
        {
            if (usuario == null) {
                throw new FaultException("Debe ingresar con ProgramLogin antes de esta llamada");
            }
        }

        private List<object> Provider(string providerName)
        {
            VerificarIngreso();
            List<object> records;
            if (providerName == null || !providers.TryGetValue(providerName, out records)) {
                throw new FaultException("Proveedor desconocido: " + providerName);
            }
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider(ProviderName).Add(Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var records = Provider(ProviderName);
            ultimosParams = Params;
            RecsOut = records.Count;
            return CommandText + "(" + string.Join(",", Params) + "): " + string.Join("|", records);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Provider(ProviderName);
            return Data.Length + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            VerificarIngreso();
            return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Provider(ProviderName);
            return string.Join(",", ultimosParams);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Provider(ProviderName).IndexOf(Row) + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider(ProviderName);
            Params = CommandText + "(" + Params + ")";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string)) {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            usuario = (string) pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificarIngreso();
            var data = new List<object>(pDataIN);
            if (empresa != null) {
                data.Add(empresa);
            }
            pDataOUT = data.ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificarIngreso();
            if (string.IsNullOrEmpty(pStCodProg)) {
                throw new FaultException("Falta el codigo del programa");
            }
            salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificarIngreso();
            pDataOUT = Array.ConvertAll(pArrPrograma, p => (object) (pStTipUsua + "/" + pStCodUsua + "/" + p));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificarIngreso();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificarIngreso();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificarIngreso();
            pDataOUT = new object[0];
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string)) {
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
