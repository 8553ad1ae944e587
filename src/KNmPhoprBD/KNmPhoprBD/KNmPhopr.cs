/*
 * Exposes a remote WCF service to COM clients by forwarding every call to one channel field, which
 * Set_Appserver builds and must run before any other call. Variant arguments are converted to the
 * contract's object[] shape, with DBNull usually becoming the one-element array {""}. Failures
 * reach the caller as a COMException. The exception is the retry path: for several calls a
 * CommunicationException makes the code rebuild the channel from the stored address and service,
 * replay ProgramLogin with the input saved at the last login, and repeat the call once. Dispose
 * closes or aborts the channel.
 */
using KactusDiscovery;
using System;

using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;

namespace KNmPhoprBD
{
    /// <summary>
    /// AutoDual gives COM clients both late-bound and vtable access. COM registration and
    /// late-bound lookup use the fixed Guid and ProgId, so clients registered against the old
    /// values would no longer find the class if these change.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("65DD9481-540B-479C-BA0F-82CE2BC138E0"), ProgId("KNmPhoprBD.KNmPhopr")]
    public class KNmPhopr : IKNmPhopr, IAppServer, IDisposable
    {

        /// <summary>
        /// Null until Set_Appserver runs. A call made earlier raises NullReferenceException inside
        /// the try, and the general catch reports it as a COMException.
        /// </summary>
        private KNmPhoprBD.ServiceReference.IAppServerContract com = null;
        /// <summary>
        /// Raw login input stored by ProgramLogin, so that InicializaServer can repeat the same
        /// login on a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Outputs of the replayed login. When the replay returns 1, g_Txterror becomes the
        /// COMException text.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Stored by Set_Appserver and reused by InicializaServer to build a replacement channel.
        /// </summary>
        private string g_address;
        private string g_service;

        /// <summary>
        /// Fixed text appended to the exception type name for timeouts and some communication
        /// failures. The AS_ methods and Generic append it directly after the type name. The later
        /// methods put two spaces between them.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; 

        /// <summary>
        /// Returns the provider's result, or DBNull.Value when the service returns null, so the COM
        /// caller receives a null variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
           try
            {

                    object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                    if (result != null)
                    {
                        return result;
                    }
                    else { return DBNull.Value; }


            }
            catch (FaultException fault)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // first. Otherwise server faults would go into the reconnect-and-retry path
                // instead of being reported with their own text.
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {
                // Rebuilds the channel and logs in again, then retries once. An exception from
                // InicializaServer or from the retry is not caught by the sibling clauses, so it
                // reaches the caller as thrown.
                InicializaServer();

                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result != null)
                {
                    return result;
                }
                else { return DBNull.Value; }
            }
            catch (TimeoutException timeoutEx)
            {
                // No retry on a timeout. The caller sees only the type name and the fixed text.
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments to what the contract needs, which is non-null command text
        /// and an object[] parameter list. On every return, Params is handed back as an empty
        /// string.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }

            // Worked cases: DBNull was turned into "" above and now becomes {""}. An object[]
            // passes through as is. Any other value, say 5, becomes {5}.
            object[] Param;
            if (Params is Object[] && !(Params is DBNull))
            {
                Param = (object[])Params;
            }
            else
            {
                Param = new object[1];
                Param[0] = Params;
            }

            try
            {
               

                    object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);

                    // The Param array as returned by the service is discarded, and only the empty
                    // string goes back in Params.
                    Params = "";
                    return ret;


               
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);


                Params = "";
                return ret;
            }
            catch (TimeoutException timeoutEx)
            {
                // Only this method also treats a timeout like a lost connection: it rebuilds the
                // channel, replays the login and repeats the query once.
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The cast happens before the try block. A value that is neither DBNull nor an object[]
        /// therefore raises InvalidCastException to the caller rather than a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] Param;
            if (!(Data is DBNull))
            {
                Param = (object[])Data;
            }
            else
            {
                Param = new object[1];
                Param[0] = "";
            }


            try
            {
                return com.AS_DataRequest(ProviderName, Param);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Param);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same reconnect-and-retry-once path on CommunicationException.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }

            catch (CommunicationException comEx)
            {
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (TimeoutException timeoutEx)
            {

                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }


            catch (CommunicationException comEx)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Row is forwarded unchanged, without the array conversion used elsewhere.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// No retry here. A CommunicationException is reported with its own message rather than the
        /// fixed text. On success, Params and OwnerData hold what the service returned.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {

                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {
                throw new COMException(comEx.Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Needs Set_Appserver and ProgramLogin to have run first, so that the address, service and
        /// login input are stored. A replayed result of 1 becomes a COMException with the server's
        /// error text. A result of 0, which ProgramLogin also returns when the replay itself hits a
        /// connection or timeout error, lets the caller go on to its retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_address, g_service);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }


        }


     

        /// <summary>
        /// Saves the input before casting it, so reconnects can replay it. Connection and timeout
        /// failures are not thrown: they return 0, set p_data_out to the integer 0, and put the
        /// message in p_txtError, so the return value alone does not reveal them.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            { 
                    g_data_in = p_data_in;
                    // The input must be a COM variant array. Any other type throws
                    // InvalidCastException, which the last catch reports as a COMException.
                    object[] Data = (object[])p_data_in;
                    object[] vDataOut;

                    int result = com.ProgramLogin(Data, out vDataOut, out p_txtError);

                    p_data_out = vDataOut;
                    return result;
    
            }
            
            catch (FaultException fault)
            {
    
                throw new COMException(fault.Message);
            }


            catch (CommunicationException comEx)
            {
                p_data_out = 0;
                p_txtError = comEx.Message;
                return 0;
            }
            catch (TimeoutException timeoutEx)
            {
                p_data_out = 0;
                p_txtError = timeoutEx.Message;
                return 0;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }

        /// <summary>
        /// DBNull is mapped to {""}. Other values are cast before the try block, and no failure in
        /// this method triggers a reconnect.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] Data;
            if (pDataIN is DBNull)
            {
                Data = new object[1];
                Data[0] = "";
            }
            else
            {
                Data = (object[])pDataIN;
            }


            try
            {

                    object[] vDataOut;

                    int result = com.Generic(Data, out vDataOut);
                    pDataOUT = vDataOut;
                    return result;


            }
            catch (FaultException fault)
            {
            
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {

                throw new COMException(comEx.GetType().FullName + Message);

            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Neither this method nor the four after it ever calls InicializaServer. Every failure is
        /// reported immediately.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {	
                
                    return com.BuscarFechaServidor();

            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {
                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                
                    com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {
                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array pArrPrograma becomes a COMException. The
        /// returned array reaches COM as a plain object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                    object[] Data = (object[])pArrPrograma;
  
                    object[] vDataOut;

                    com.BuscarPathProgramaArreglo(Data, pStParams, pStTipUsua, pStCodUsua, out vDataOut);
                    pDataOUT = vDataOut;
            }
            catch (FaultException fault)
            {

                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {

                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// pDataIN must be an object[]; the service's integer result is returned as is.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                    object[] Data = (object[])pDataIN;
                    return com.GenerarRMT(Data);
                
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {

                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                    object[] Data = (object[])pDataIN;
                    com.AsignaEmpresa(Data);

            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {

                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result code, rows and error text. On CommunicationException it
        /// reconnects and repeats the call once with the same input, while timeouts are reported
        /// without a retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
               
                    object[] Data = (object[])pDataIN;
                    object[] vDataOut;

                    int result = com.EjecutarSQL(Data, out vDataOut, out pStError);
                    pDataOUT = vDataOut;
                    return result;

                
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException comEx)
            {
                InicializaServer();
                object[] Data = (object[])pDataIN;
                object[] vDataOut;

                int result = com.EjecutarSQL(Data, out vDataOut, out pStError);
                pDataOUT = vDataOut;
                return result;
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
           
        }

        /// <summary>
        /// Stores the address and service for later reconnects and replaces the channel with a new
        /// one. The contract requires sessions, so each new channel is a new session and the login
        /// has to be done again on it.
        /// </summary>
        public void Set_Appserver(string address, string service)
        {
            
            g_address = address;
            g_service = service;
            
            com = new KactusDiscovery.ServiceWrapper<KNmPhoprBD.ServiceReference.IAppServerContract>(address, service).Channel;


        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel throws on Close, so it is aborted instead. Any other state is
        /// closed normally.
        /// </summary>
        public void Dispose()
        {
             if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion IDisposable Members
    }



    /// <summary>
    /// Custom operations that COM clients see besides IAppServer. The interface is bound through
    /// this fixed Guid, so adding, removing or reordering members changes the layout that existing
    /// clients expect.
    /// </summary>
    [Guid("92DE0455-3BBA-4362-ABA3-E63B83C79085"), ComVisible(true)]
    public interface IKNmPhopr
    {

        void Set_Appserver(string address, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
