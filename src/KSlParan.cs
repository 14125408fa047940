/*
 * Exposes to COM a client object that forwards each IAppServer provider call and each IKSlParan
 * call to an IKSlParanWCF channel. It turns variant-style object arguments into the object[] the
 * contract expects, and turns WCF exceptions into COMException. Set_Appserver has to run first,
 * because it stores the host and port and opens the channel. ProgramLogin keeps its input so that
 * InicializaServer can rebuild the channel and log in again. All AS_ calls except AS_Execute
 * answer a CommunicationException with that reconnect and one retry, while the other calls only
 * report it.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KSlParanBD.ServiceReference;

namespace KSlParanBD{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("9750DF01-E8DC-431D-9EEC-80F3DA98E488")]
    [ProgId("KSlParanBD.KSlParan")]
    public class KSlParan : IKSlParan, IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel proxy; null until Set_Appserver runs, and replaced each time it runs.
        /// </summary>
        private IKSlParanWCF com;
        /// <summary>
        /// Input of the most recent ProgramLogin call, replayed by InicializaServer when the
        /// channel is rebuilt.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// These two receive the output and error text of the login that InicializaServer replays;
        /// only the error text is read afterwards.
        /// </summary>
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Endpoint given to Set_Appserver, kept so InicializaServer can reconnect to the same
        /// server.
        /// </summary>
        private String g_host;
        private String g_port;
        /// <summary>
        /// Fixed text telling the user the idle time was exceeded and to log in again, appended to
        /// the exception type name for timeouts and, in most non-AS_ calls, for communication
        /// failures.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Applies a delta through the service; a null result is replaced by DBNull.Value so the
        /// COM caller receives a Null variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            // FaultException is caught before CommunicationException because it derives from it;
            // in the other order a server-side fault would trigger the reconnect-and-retry path
            // instead of being reported.
            try {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) {
                    return DBNull.Value;
                }
                return result;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException) {
                // Rebuilds the channel and replays the stored login, then retries once; the retry
                // sits outside the try, so anything it throws reaches the caller without
                // conversion to COMException.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) {
                    return DBNull.Value;
                }
                return result;
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fetches records after normalizing the COM inputs: a null CommandText becomes an empty
        /// string, and Params is always sent as an array. For example, Params = DBNull becomes ""
        /// and then the one-element array [""], while an object[] is passed as it is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) {
                CommandText = "";
            }
            if (Params is DBNull) {
                Params = "";
            }
            object[] paramArray;
            if (Params is object[]) {
                paramArray = (object[]) Params;
            } else {
                paramArray = new object[1];
                paramArray[0] = Params;
            }
            object result;
            try {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                // Params is reset to an empty string after the call, so whatever the service
                // writes back into paramArray is not returned to the COM caller.
                Params = "";
                return result;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException) {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return result;
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data other than DBNull is cast to object[] before the try, so a non-array value throws
        /// InvalidCastException unconverted; DBNull is sent as the one-element array [""].
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataArray;
            if (!(Data is DBNull)) {
                dataArray = (object[]) Data;
            } else {
                dataArray = new object[1];
                dataArray[0] = "";
            }
            try {
                return com.AS_DataRequest(ProviderName, dataArray);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataArray);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the provider names the service reports, with the same fault handling and single
        /// retry as AS_GetParams and AS_RowRequest.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try {
                return com.AS_GetProviderNames();
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_GetProviderNames();
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ calls, a CommunicationException here is not retried but reported
        /// with its own message, and Params and OwnerData go to the service by reference without
        /// array normalization.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                throw new COMException(ex.Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in through the service and returns its status code; the input is stored before the
        /// call so InicializaServer can replay it later, even if this attempt fails.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try {
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input surfaces as a COMException
                // carrying the cast error message.
                object[] dataIn = (object[]) p_data_in;
                object[] dataOut;
                int result = com.ProgramLogin(dataIn, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                if (((IClientChannel) com).State != CommunicationState.Opened) {
                    throw new COMException(ex.Message);
                }
                throw new COMException(ex.Message);
            } catch (TimeoutException ex) {
                // A timeout is not thrown: the caller gets -1, an output of 0 and the timeout
                // message, and InicializaServer turns that non-zero status into a COMException.
                p_data_out = 0;
                p_txtError = ex.Message;
                return -1;
            } catch (Exception ex) {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes [""], and any other value is cast to object[] outside the try.
        /// Communication failures are not retried and are reported like timeouts, with the
        /// inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            if (pDataIN is DBNull) {
                dataIn = new object[1];
                dataIn[0] = "";
            } else {
                dataIn = (object[]) pDataIN;
            }
            try {
                object[] dataOut;
                int result = com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return result;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time; communication failures and timeouts both raise a
        /// COMException with the inactivity message, with no reconnect.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try {
                return com.BuscarFechaServidor();
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// This and the following IKSlParan calls share one pattern: casts happen inside the try,
        /// so a wrong argument type becomes a COMException naming InvalidCastException, and no call
        /// is retried after a communication failure.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try {
                com.ActualizarSalidas(pStCodProg);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends pArrPrograma as an object[] with the three strings unchanged and hands the
        /// service's output array back through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try {
                object[] programs = (object[]) pArrPrograma;
                object[] dataOut;
                com.BuscarPathProgramaArreglo(programs, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try {
                object[] dataIn = (object[]) pDataIN;
                return com.GenerarRMT(dataIn);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try {
                object[] dataIn = (object[]) pDataIN;
                com.AsignaEmpresa(dataIn);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The status code, output array and error text all come straight from the service; on an
        /// exception no status is returned, only the COMException.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try {
                object[] dataIn = (object[]) pDataIN;
                object[] dataOut;
                int result = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects after a communication failure: reopens the channel with the stored host and
        /// port, then replays the last ProgramLogin input; a non-zero login status, including the
        /// -1 from a timeout, raises a COMException with the error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0) {
                throw new COMException(g_Txterror);
            }
        }

        //Initializes the connection to the kactus application server
        public void Set_Appserver(string host, string port) {
            // Host and port are stored before the channel is built, so a later reconnect uses the
            // same endpoint.
            g_host = host;
            g_port = port;
            
            // The previous channel, if any, is aborted so its connection is released.
            if (com != null) {
                ((IClientChannel) com).Abort();
            }
            // The new channel comes from a ServiceWrapper built from host and port; only its
            // Channel is kept.
            var serviceWrapper = new ServiceWrapper<IKSlParanWCF>(host, port);
            com = serviceWrapper.Channel; // KactusDiscovery version

        }
        private void OnChannelFaulted(object sender, EventArgs e) {}
        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws; otherwise
        /// Close ends the session normally.
        /// </summary>
        public void Dispose() {
            if (com != null) {
                if (((IClientChannel) com).State == CommunicationState.Faulted) {
                    ((IClientChannel) com).Abort();
                } else {
                    ((IClientChannel) com).Close();
                }
            }
        }
    }
}
