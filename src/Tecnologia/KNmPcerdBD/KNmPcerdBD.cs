/*
 * Exposes a WCF service to COM clients by forwarding each call on its interfaces to a channel
 * proxy and turning most failures into COMException. Set_Appserver must run before any other call,
 * because it stores the server and port and creates the channel held in com. ProgramLogin saves
 * its input so that InicializaServer can later rebuild the channel from the saved server and port
 * and log in again with that same input. Because the service contract requires a session, a fresh
 * channel needs this login before use. Some methods call InicializaServer when a call fails with a
 * communication or timeout error, then retry once. Dispose closes the channel, or aborts it when
 * it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmPcerdBD.ServiceReference;

namespace KNmPcerdBD
{
    /// <summary>
    /// COM-visible contract for the service operations that are not part of Midas.IAppServer; the
    /// Guid fixes the interface identity seen by COM clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("A4503E1A-CD37-4EA0-A0FB-0BE184BD42F8")]
    public interface IKNmPcerd
    {
        /// <summary>
        /// Must be called before any other member, since it is the only place the channel is
        /// created.
        /// </summary>
        void Set_Appserver(string server, string port);
        /// <summary>
        /// Within this class a result of 1 is treated as a failed login, which is what
        /// InicializaServer checks for.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// AutoDual generates a dual class interface, so COM clients can bind to the class members
    /// early or late; Midas.IAppServer supplies the AS_ methods.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("1CFEB191-2E46-4CCA-ADA1-FE9F36FD4719")]
    [ProgId("KNmPcerdBD.KNmPcerd")]
    public class KNmPcerd : IKNmPcerd, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to the exception type name when a communication or timeout failure is reported
        /// without a retry.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel proxy for every forwarded call; it is null until Set_Appserver runs and is
        /// replaced each time Set_Appserver or InicializaServer runs.
        /// </summary>
        private IKNmPcerdWCF com;
        
        /// <summary>
        /// Last input passed to ProgramLogin, replayed by InicializaServer when the channel is
        /// rebuilt.
        /// </summary>
        private object g_data_in;
        
        /// <summary>
        /// Receives the output of the replayed login; nothing else reads it.
        /// </summary>
        private object g_data_out;
        
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        
        /// <summary>
        /// Server and port saved by Set_Appserver so InicializaServer can build a new channel to
        /// the same endpoint.
        /// </summary>
        private string g_server;
        private string g_port;

        /// <summary>
        /// Leaves com null; Set_Appserver must be called before any forwarding method is used.
        /// </summary>
        public KNmPcerd()
        {
        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the saved input. ProgramLogin writes
        /// g_data_in back to itself here.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_port);
            // ProgramLogin returns 1 instead of throwing on communication or timeout errors, so a
            // failed reconnection surfaces here as a COMException carrying that error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Stores the endpoint and then takes the channel from a ServiceWrapper built with it.
        /// </summary>
        public void Set_Appserver(string server, string port)
        {
            g_server = server;
            g_port = port;

            com = new ServiceWrapper<KNmPcerdBD.ServiceReference.IKNmPcerdWCF>(server, port).Channel;
        }

        /// <summary>
        /// Forwards to the service, retrying once after a reconnection when a communication or
        /// timeout error occurs.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;

            // FaultException derives from CommunicationException, so its catch must stay first;
            // otherwise a fault returned by the service would trigger a reconnection and retry
            // instead of being reported.
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM receives as a null variant.
                return result == null ? DBNull.Value : result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry is outside any try block, so a second failure reaches the caller as
                // its original exception type, not as COMException.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (Exception ex)
            {
                // The type name is joined directly to the message with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes CommandText and Params before forwarding, and retries once after a
        /// reconnection on communication or timeout errors.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object result;

            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull Params becomes an empty string, which the next step wraps into a one-element
            // array.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] objParameters;
            // Example: an object[] is passed through as is, a scalar 5 becomes { 5 }, and DBNull
            // ends up as { "" }. The DBNull test can no longer be true here after the step above.
            if (Params is object[] && !(Params is System.DBNull))
            {
                objParameters = (object[])Params;
            }
            else
            {
                objParameters = new object[] { Params };
            }
            try
            {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParameters, ref OwnerData);
                // Params is reset to an empty string, so any values the service returns in
                // objParameters are not handed back; RecsOut and OwnerData are.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParameters, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParameters, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnection on communication errors only; a timeout is reported
        /// using Message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objParameters;
            if (!(Data is DBNull))
            {
                // This cast runs before the try block, so a non-array value raises
                // InvalidCastException without conversion to COMException.
                objParameters = (object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                objParameters = new object[] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, objParameters);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objParameters);
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnection on communication errors; a timeout is reported using
        /// Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames; OwnerData travels both ways.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames; Row and RequestType are forwarded unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never retries; a communication error is reported with its own message, and a timeout
        /// with its type name followed by Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                throw new System.Runtime.InteropServices.COMException(commEx.Message);
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Saves the input before calling the service, so InicializaServer can replay it even if
        /// this call fails.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] data_out;
                // A non-array input fails this cast; the general catch turns it into a
                // COMException with the message only.
                int result = com.ProgramLogin((object[])p_data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                // Communication and timeout errors are returned as result 1 with a boxed 0 as
                // output and the exception message as error text, rather than thrown.
                p_data_out = 0;
                p_txtError = commEx.Message;
                return 1;
            }
            catch (System.TimeoutException timeoutEx)
            {
                p_data_out = 0;
                p_txtError = timeoutEx.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// Substitutes a one-element array holding an empty string for DBNull input; it never
        /// retries.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data_in;
            if (pDataIN is System.DBNull)
            {
                data_in = new object[1];
                data_in[0] = "";
            }
            else
            {
                // This cast is outside the try block, so a non-array input raises
                // InvalidCastException unconverted.
                data_in = (object[])pDataIN;
            }
            try
            {
                object[] data_out;
                int result = com.Generic(data_in, out data_out);
                pDataOUT = data_out;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                throw new System.Runtime.InteropServices.COMException(commEx.GetType().FullName + Message);
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never retries; this method and those below put two spaces between the type name and the
        /// message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                throw new System.Runtime.InteropServices.COMException(commEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                throw new System.Runtime.InteropServices.COMException(commEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try block, so a non-array pArrPrograma becomes a COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] data_out;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                throw new System.Runtime.InteropServices.COMException(commEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Never retries; a non-array input becomes a COMException through the general catch.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                throw new System.Runtime.InteropServices.COMException(commEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Never retries; errors are converted the same way as in GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException commEx)
            {
                throw new System.Runtime.InteropServices.COMException(commEx.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeoutEx)
            {
                throw new System.Runtime.InteropServices.COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a reconnection on communication or timeout errors, casting pDataIN
        /// again for the retry; a cast failure on the first attempt becomes a COMException.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data_out;
                int result = com.EjecutarSQL((object[])pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] data_out;
                int result = com.EjecutarSQL((object[])pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return result;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] data_out;
                int result = com.EjecutarSQL((object[])pDataIN, out data_out, out pStError);
                pDataOUT = data_out;
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only acts when Set_Appserver has created a channel, and relies on that channel also
        /// implementing IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws CommunicationObjectFaultedException, so a
                // faulted channel is aborted and any other channel is closed normally.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }
        }
    }
}
