/*
 * Exposes a COM object that forwards each client call to a sessionful WCF service through the
 * channel that Set_Appserver builds, and turns WCF failures into COMException. Set_Appserver must
 * run before any other call, because every forwarding method uses the channel field it fills.
 * ProgramLogin saves its input so that, after a communication error or timeout, some methods can
 * rebuild the channel from the saved endpoint values, replay that login and retry once. The
 * remaining methods report those failures with a fixed inactivity message instead. Dispose closes
 * or aborts the channel.
 */
namespace KPnConpgBD
{
    using System;
    using System.ServiceModel;
    using System.Runtime.InteropServices;
    using KactusDiscovery;
    using KPnConpgBD.ServiceReference;

    /// <summary>
    /// Registered for COM under this ProgId with an AutoDual class interface, so clients can create
    /// it by name and bind late or early. It also implements the Midas.IAppServer members in the
    /// region below.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("070E8E8F-2E71-483C-8FDE-20B6B8C654D9")]
    [ProgId("KPnConpgBD.KPnConpg")]
    public class KPnConpg : IKPnConpg, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service. It is null until Set_Appserver runs, is replaced on every
        /// reconnect, and is released by Dispose.
        /// </summary>
        IKPnConpgWCF com;
        /// <summary>
        /// Used in place of the real exception text when a non-retrying method loses communication
        /// or times out; it tells the user that the inactivity time has passed and they must log in
        /// again.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the last ProgramLogin call, which InicializaServer replays when reconnecting;
        /// it stays null if no login has been made.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output and error text of the replayed login; the error text becomes the COMException
        /// message when that login fails.
        /// </summary>
        private object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Endpoint values from the last Set_Appserver call, reused to rebuild the channel.
        /// </summary>
        private String g_valueA;
        private String g_valueB;

        public KPnConpg() { }

        /// <summary>
        /// Rebuilds the channel and repeats the saved login. Only a result of 1 counts as failure,
        /// and ProgramLogin also returns 1 on communication errors and timeouts, so a dead server
        /// surfaces here as a COMException with its error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        #region IAppServer Members
        /// <summary>
        /// A null reply is returned as DBNull.Value, which COM interop hands to the client as a
        /// null variant instead of an empty reference.
        /// </summary>
        public object AS_ApplyUpdates(
                        string ProviderName,
                        object Delta,
                        int MaxErrors,
                        out int ErrorCount,
                        ref object OwnerData)
        {
            object response;

            try
            {
                response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (response == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return response;
                }
            }
            catch (FaultException ex)
            {
                // Faults raised by the service are passed on with their own message and are never
                // retried.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects, replays the login and repeats the call once. If the repeat or the
                // reconnect fails, that exception leaves this method without being wrapped by the
                // catch blocks below.
                InicializaServer();
                response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (response == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return response;
                }
            }
            catch (TimeoutException)
            {
                InicializaServer();
                response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (response == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return response;
                }
            }
            catch (Exception ex)
            {
                // Any other error is prefixed directly with its full type name. For example,
                // calling before Set_Appserver gives a message that starts with
                // System.NullReferenceException, followed at once by its text.
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM inputs before sending: a null CommandText becomes an empty string and
        /// a DBNull Params becomes an empty string.
        /// </summary>
        public object AS_GetRecords(string ProviderName,
                                               int Count,
                                               out int RecsOut,
                                               int Options,
                                               string CommandText,
                                               ref object Params,
                                               ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params == DBNull.Value)
                Params = "";
            Object[] pDatoIN;

            // An object array is sent as it is; any other value, including the empty string that
            // replaced DBNull, is wrapped in a one-element array, so Params = 5 is sent as {5}.
            if (Params is Object[]  && Params != DBNull.Value)
                pDatoIN = (Object[])Params;
            else
            {
                pDatoIN = new Object[1];
                pDatoIN[0] = Params;
            }

            Object response;
            try
            {
                response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDatoIN, ref OwnerData);
                // Params is reset to an empty string on return, so parameters the service may send
                // back through pDatoIN never reach the caller.
                Params = "";
                return response;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDatoIN, ref OwnerData);
                Params = "";
                return response;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDatoIN, ref OwnerData);
                Params = "";
                return response;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        /// <summary>
        /// A DBNull Data is sent as the array {""}. The cast of any other value runs outside the
        /// try, so a value that is not an array throws InvalidCastException to the caller
        /// unwrapped; null passes through as null.
        /// </summary>
        public object AS_DataRequest(string ProviderName,
                                                    object Data)
        {
            Object[] pDatoIN;

            if (Data is DBNull)
            {
                pDatoIN = new Object[1];
                pDatoIN[0] = "";
            }
            else
            {
                pDatoIN = (Object[])Data;
            }

            try
            {
                return com.AS_DataRequest(ProviderName, pDatoIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication errors are retried here, by reconnecting and repeating the
                // call once.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pDatoIN);
            }
            catch (TimeoutException ex)
            {
                // Timeouts are not retried; the client gets the type name followed directly by the
                // inactivity message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same failure rules as AS_DataRequest: one retry after a communication error,
        /// and the inactivity message on timeout.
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
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData goes to the service by reference, and any change made there comes back to the
        /// caller. Failure rules match AS_DataRequest.
        /// </summary>
        public object AS_GetParams(string ProviderName,
                                                ref object OwnerData)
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
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the row request unchanged, with the same one-retry rule for communication
        /// errors as AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName,
                                                    object Row,
                                                    int RequestType,
                                                    ref object OwnerData)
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
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        /// <summary>
        /// Never retries, even after a communication error, which is wrapped with its own message.
        /// Params and OwnerData come back as the service left them.
        /// </summary>
        public void AS_Execute(string ProviderName,
                                          string CommandText,
                                          ref object Params,
                                          ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Saves the raw input before the cast, so InicializaServer can replay it. A non-array
        /// input makes the cast throw, and the client receives a COMException carrying only that
        /// message.
        /// </summary>
        public System.Int32 ProgramLogin(System.Object p_data_in, out System.Object p_data_out, out System.String p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                Object[] pDatoIN = (Object[])p_data_in;

                Object[] pDatoOUT;
                int ProgramLogin = com.ProgramLogin(pDatoIN, out pDatoOUT, out p_txtError);
                p_data_out = pDatoOUT;
                return ProgramLogin;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication errors and timeouts are returned rather than thrown: the result is
                // 1, the output is the boxed integer 0 rather than an array, and the error text
                // holds the exception message.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// Stores both values for later reconnects and replaces any earlier channel with a new one
        /// from ServiceWrapper.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            com = new ServiceWrapper<IKPnConpgWCF>(valueA, valueB).Channel;
        }

        /// <summary>
        /// A DBNull input is sent as {""}. The cast of other inputs happens before the try, so a
        /// value that is not an array escapes as a raw InvalidCastException.
        /// </summary>
        public System.Int32 Generic(System.Object pDataIN, out System.Object pDataOUT)
        {
            Object[] pDatoIN;
            if (pDataIN is DBNull)
            {
                pDatoIN = new Object[1];
                pDatoIN[0] = "";
            }
            else
            {
                pDatoIN = (Object[])pDataIN;
            }

            try
            {
                Object[] pDatoOUT;
                int Generic = com.Generic(pDatoIN, out pDatoOUT);
                pDataOUT = pDatoOUT;
                return Generic;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // This method never reconnects; both communication errors and timeouts report the
                // type name followed by the inactivity message.
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName) + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName) + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns the date and time supplied by the service. From here on, wrapped messages put
        /// two spaces between the type name and the text, as in System.TimeoutException followed by
        /// two spaces and the inactivity message.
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
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Plain pass-through with no reconnect; any failure reaches the client as a COMException.
        /// </summary>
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
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast runs inside the try, so a non-array program argument is reported as a wrapped
        /// InvalidCastException. pDataOUT is set only when the call succeeds.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] pDatoIN = (Object[])pArrPrograma;
                Object[] pDatoOUT;
                com.BuscarPathProgramaArreglo(pDatoIN, pStParams, pStTipUsua, pStCodUsua, out pDatoOUT);
                pDataOUT = pDatoOUT;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; the input must be an object array or
        /// null.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] pDatoIN = (Object[])pDataIN;
                return com.GenerarRMT(pDatoIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the array to the service and returns nothing; failures are wrapped as in the
        /// methods above.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] pDatoIN = (Object[])pDataIN;
                com.AsignaEmpresa(pDatoIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after either a communication error or a timeout, like AS_ApplyUpdates.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] pDatoIN = (Object[])pDataIN;
                Object[] pDatoOUT;
                int EjecutarSQL = com.EjecutarSQL(pDatoIN, out pDatoOUT, out pStError);
                pDataOUT = pDatoOUT;
                return EjecutarSQL;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The input is cast again in each retry branch because variables declared in the
                // try block are out of scope in a catch block.
                Object[] pDatoIN = (Object[])pDataIN;
                Object[] pDatoOUT;
                int EjecutarSQL = com.EjecutarSQL(pDatoIN, out pDatoOUT, out pStError);
                pDataOUT = pDatoOUT;
                return EjecutarSQL;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] pDatoIN = (Object[])pDataIN;
                Object[] pDatoOUT;
                int EjecutarSQL = com.EjecutarSQL(pDatoIN, out pDatoOUT, out pStError);
                pDataOUT = pDatoOUT;
                return EjecutarSQL;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Does nothing if Set_Appserver never ran, since the channel is still null.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted WCF channel must be aborted, because Close on a faulted channel
                // throws; a channel in any other state is closed normally.
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
