/*
 * Exposes a COM object that passes each call to a sessionful WCF channel and reports every failure
 * to the COM caller as a COMException. Set_Appserver builds the channel and saves its endpoint
 * values, and ProgramLogin then logs in on that session and saves its input; the other calls need
 * both to have run first. COM arguments arrive as object and are cast, or wrapped, into the
 * object[] the contract expects. When a CommunicationException occurs, some calls rebuild the
 * channel and replay the login through InicializaServer, then try once more, while the rest only
 * rethrow.
 */
using System;
using System.ServiceModel;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace KNmIcsprBD
{
    /// <summary>
    /// COM clients bind to this interface by its fixed Guid, so adding, removing or reordering
    /// members changes the layout that already registered clients expect.
    /// </summary>
    [ComVisible(true)]
    [Guid("9A97C661-A990-49F5-83F8-A05E42382F26")]
    public interface IKNmIcspr
    {
        /// <summary>
        /// Must be the first call on a new instance, because it creates the channel that every
        /// other member uses.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Returns 1 both when the server refuses the login and when the connection fails during
        /// the login.
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(Object pDataIN, out object pDataOUT, out String pStError);
    }

    /// <summary>
    /// The ProgId lets late-bound COM clients create the object by name, and AutoDual exposes the
    /// class's public members directly to them; the AS_ members implement Midas.IAppServer.
    /// </summary>
    [ComVisible(true)]
    [ProgId("KNmIcsprBD.KNmIcspr")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("42A46F75-09F4-4F38-A1DB-EACA06A81497")]
    public class KNmIcspr : IKNmIcspr, System.IDisposable, Midas.IAppServer
    {
        /// <summary>
        /// No channel exists until Set_Appserver runs, so any earlier call throws
        /// NullReferenceException on com, which the catch-all clauses report as a COMException.
        /// </summary>
        public KNmIcspr()
        {
        }

        /// <summary>
        /// The current channel; Set_Appserver replaces it and Dispose closes it.
        /// </summary>
        private ServiceReference.IKNmIcsprWCF com;
        /// <summary>
        /// Text appended to the exception type name when a timeout or a communication failure is
        /// reported; the AS_ members and Generic add no separator, while the later members put two
        /// spaces between them.
        /// </summary>
        private String MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Saved by ProgramLogin before its cast, so InicializaServer replays exactly what the
        /// caller last passed in.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Receives the output of a replayed login; the caller never sees it.
        /// </summary>
        private Object g_data_out;
        /// <summary>
        /// Holds the error text of a replayed login, and it becomes the COMException message when
        /// that replay returns 1.
        /// </summary>
        private String g_Txterror;
        /// <summary>
        /// Endpoint values from the last Set_Appserver call, reused when the channel is rebuilt.
        /// </summary>
        private String g_valueA;
        private String g_valueB;

        /// <summary>
        /// Rebuilds the channel from the endpoint values saved by Set_Appserver, then replays the
        /// last login input. The contract needs a session (SessionMode.Required), so a new channel
        /// has no server-side login until ProgramLogin runs again. A login result of 1 is raised as
        /// a COMException that carries its error text. This only works after Set_Appserver
        /// and ProgramLogin have each succeeded at least once.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin turns a lost connection into a return of 1, so a server that is still
            // unreachable ends here as a COMException carrying that connection error's text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }


        #region IAppServer Members
        
        /// <summary>
        /// A null result is returned as DBNull.Value, which COM receives as a Null variant rather
        /// than an Empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objReturn;
            try
            {
                
                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturn == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return objReturn;
                }
            }
            catch (System.ServiceModel.FaultException er)
            {
                // FaultException derives from CommunicationException, so it must be caught first:
                // a fault sent by the server is reported with its own message and the channel is
                // not rebuilt.
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException ceex)
            {
                // The retry runs inside the catch block, so if the second call fails, the clauses
                // below do not catch it and its exception reaches the caller as it is.
                InicializaServer();
                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturn == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return objReturn;
                }
            }
            catch (System.TimeoutException tim)
            {
                // The server may have applied the delta before the timeout, so it is not sent
                // again: the channel is rebuilt for the next call and the timeout is reported.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                // The message is the exception's full type name followed directly by its message,
                // with no separator between them.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent to the server as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // Params is normalized to an array. An existing object[] passes through unchanged, any
            // other value is wrapped in a one-element array, and DBNull becomes {""}; for example,
            // 5 becomes {5}.
            if (Params is System.DBNull)
            {
                Params = "";
            }         
            Object [] ArrParams;         
            if (Params is Object[])
            {
                ArrParams = (Object[])Params;
            }
            else 
            {
                ArrParams = new Object[1];
                ArrParams[0] = Params;                
            }
            object objReturn;
            try
            {
                // The server may return changed values in ArrParams, but they are not copied back
                // to Params.
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                // The caller always gets an empty string back in Params after a successful call.
                Params = "";
                return objReturn;
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                InicializaServer();
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                Params = "";
                return objReturn;
            }
            catch (System.TimeoutException tim)
            {
                // A timeout here triggers a channel rebuild and a second request, whereas
                // AS_ApplyUpdates reports a timeout without resending.
                InicializaServer();
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                Params = "";
                return objReturn;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] ArrData;
            // Data must be DBNull or an object[]; DBNull is sent as the one-element array {""}.
            if (!(Data is System.DBNull)) {
                ArrData = (Object[])Data;
            }
            else{
                ArrData = new Object[1];
                ArrData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, ArrData);
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                // After the rebuild, the same ArrData is sent once more.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ArrData);
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                // After the rebuild, the request is sent once more with no arguments.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                // After the rebuild, the request is sent once more with the same OwnerData
                // reference.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                // After the rebuild, the request is sent once more with the same Row and
                // RequestType.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                // A lost connection is reported with the exception's own message; the channel is
                // not rebuilt, so later calls keep using the current one.
                throw new System.Runtime.InteropServices.COMException(exo.Message);
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region ICSPRBD Members
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so an input that fails the cast still replaces the one
                // InicializaServer will replay.
                g_data_in = p_data_in;
                // The input must be an object[]. Any other value causes InvalidCastException,
                // which is reported by the last catch with only its message and no type name.
                Object[] DataIN = (Object[])p_data_in;
                Object[] DataOUT;
                // p_txtError is set by the service call itself, so a refused login comes back with
                // the server's text.
                int iRetval = com.ProgramLogin(DataIN, out DataOUT, out p_txtError);
                p_data_out = DataOUT;
                return iRetval;
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                // A lost connection or timeout during login is not thrown. The caller gets 1, as for
                // a refused login, the exception text in p_txtError, and the number 0 in place of
                // the output array.
                p_data_out = 0;
                p_txtError = exo.Message;
                return 1;
            }
            catch (System.TimeoutException tim)
            {
                p_data_out = 0;
                p_txtError = tim.Message;
                return 1;
            }
            catch (System.Exception ex)
            {
                // Unlike the other members, the message here has no type-name prefix.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] ArrDataIN;
            try
            {
                // A DBNull input is sent as {""}, and any other value must be an object[].
                if (pDataIN is System.DBNull)
                {
                    ArrDataIN = new Object[1];
                    ArrDataIN[0] = "";
                }
                else
                {
                    ArrDataIN = (Object[])pDataIN;
                }
                Object[] DataOUT;
                int iRetval = com.Generic(ArrDataIN, out DataOUT);
                pDataOUT = DataOUT;
                return iRetval;
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                // Communication failures are not retried here; the caller gets the type name and
                // the inactivity text.
                throw new System.Runtime.InteropServices.COMException(exo.GetType().FullName + MensajeInactividad);
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the server's date and time as a DateTime; failures are not retried.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                throw new System.Runtime.InteropServices.COMException(exo.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {               
                // Passes the program code to the server; failures are not retried.
                com.ActualizarSalidas(pStCodProg);
                
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                throw new System.Runtime.InteropServices.COMException(exo.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The program argument must be an object[]; the output array from the server is
                // handed back as a plain object.
                Object[] ArrPrograma = (Object[])pArrPrograma;
                Object[] DataOUT;                
                com.BuscarPathProgramaArreglo(ArrPrograma, pStParams, pStTipUsua, pStCodUsua, out DataOUT);
                pDataOUT = DataOUT;
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                throw new System.Runtime.InteropServices.COMException(exo.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

      

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The input must be an object[], and the server's integer result is returned
                // unchanged.
                Object[] DataIN = (Object[])pDataIN;
                return com.GenerarRMT(DataIN);
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                throw new System.Runtime.InteropServices.COMException(exo.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The input must be an object[]; failures are not retried.
                Object[] DataIN = (Object[])pDataIN;
                com.AsignaEmpresa(DataIN);
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {
                throw new System.Runtime.InteropServices.COMException(exo.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.TimeoutException tim)
            {
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
                               
            Object[] ArrDataIN;
            int iRetval;
            try
            {
                // The cast is inside the try, so a non-array input is reported by the catch-all
                // with its type name.
                ArrDataIN = (Object[])pDataIN;
                Object[] DataOUT;
                iRetval = com.EjecutarSQL(ArrDataIN, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return iRetval;
            }
            catch (System.ServiceModel.FaultException er)
            {
                throw new System.Runtime.InteropServices.COMException(er.Message);
            }
            catch (System.ServiceModel.CommunicationException exo)
            {   
                 // After the rebuild, the input is cast again and the statement is sent once more;
                 // the return value and pStError then come from that second call.
                 InicializaServer(); 
                object[] DataINLoc = (Object[])pDataIN;
                Object[] DataOUTLoc;
                iRetval = com.EjecutarSQL(DataINLoc, out DataOUTLoc, out pStError);
                pDataOUT = DataOUTLoc;
                return iRetval;
            }
            catch (System.TimeoutException tim)
            {
                // The server may have run the statement before the timeout, so it is not sent
                // again: the channel is rebuilt for the next call and the timeout is reported.
                InicializaServer(); 
                throw new System.Runtime.InteropServices.COMException(tim.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        #region Otros
        /// <summary>
        /// The endpoint values are kept so InicializaServer can build an identical channel later.
        /// Each call replaces the channel with a new one and aborts the one it replaces.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            ServiceReference.IKNmIcsprWCF anterior = com;

            // The new channel is built before the old one is aborted, so com stays usable if
            // building the new channel throws. Abort is used because Close on a faulted channel
            // throws, and aborting also drops that channel's session.
            com = new ServiceWrapper<ServiceReference.IKNmIcsprWCF>(valueA, valueB).Channel;
            if (anterior != null)
            {
                ((IClientChannel)anterior).Abort();
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only the channel is released; the saved login input and endpoint values remain.
        /// </summary>
        public void Dispose()
        {
             if (com != null)
             {
                // Close on a faulted channel throws, so a faulted channel is aborted instead; any
                // other channel is closed normally so its session ends in an orderly way.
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
        #endregion
    }
}
