/*
 * Wraps a session-based WCF channel in a COM object so that COM clients can call a remote
 * application server through the IAppServer data-provider methods and the IKNmSapun methods.
 * Set_Appserver must run first, because it stores the host and port and builds the channel;
 * ProgramLogin then stores the login input, and InicializaServer replays both to reconnect. Each
 * method forwards its arguments, turning DBNull or single values into the object[] shapes the
 * contract expects, and converts failures into COMException. On a CommunicationException some
 * methods log in again and retry once, while others fail at once; because FaultException derives
 * from CommunicationException, its catch block has to come before that one.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmSapunBD.ServiceReference;
using KactusDiscovery;

namespace KNmSapunBD
{
    /// <summary>
    /// AutoDual exposes every public method, including the IAppServer members, on the class
    /// interface, so COM clients can call them early- or late-bound through the ProgId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("98F376DA-8D86-4D73-98B2-C25E34D520BE")]
    [ProgId("KNmSapunBD.KNmSapun")]
    [ComVisible(true)]
    public class KNmSapun : IKNmSapun, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Remote channel used by every call; it stays null until Set_Appserver runs, so any call
        /// before that fails, and each reconnect replaces it.
        /// </summary>
        IKNmSapunWCF com;
        /// <summary>
        /// Last login input passed to ProgramLogin, kept so that InicializaServer can log in again
        /// with the same data.
        /// </summary>
        object g_data_in;
        object g_data_out;
        /// <summary>
        /// Error text from a replayed login, used as the message of the COMException that
        /// InicializaServer throws.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused when InicializaServer rebuilds
        /// the channel.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Appended to the exception type name when a timeout, or in some methods a communication
        /// failure, is reported, e.g. "System.TimeoutException" followed by this text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #region Connection
        /// <summary>
        /// COM creation through the ProgId needs a public parameterless constructor; the object has
        /// no channel until Set_Appserver is called.
        /// </summary>
        public KNmSapun()
        {

        }
        /// <summary>
        /// Rebuilds the channel from the stored host and port, then repeats the stored login; the
        /// CommunicationException handlers, and the TimeoutException handler in AS_GetRecords, call
        /// it before their single retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            int ret = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            // ProgramLogin turns a communication failure or a timeout into a return of 1 with the
            // text in g_Txterror, so a failed reconnect reaches the caller as a COMException with
            // that text instead of a second network exception; any other return value counts as
            // success.
            if (ret == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The values are stored before the channel is built so that a later reconnect can rebuild
        /// it the same way. The old channel is aborted once the new one is built.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            this.g_host = host;
            this.g_port = port;
            ServiceWrapper<IKNmSapunWCF> client = new ServiceWrapper<IKNmSapunWCF>(host, port);
            if (this.com != null)
            {
                ((IClientChannel)this.com).Abort();
            }
            this.com = client.Channel;
        }
        #endregion


        #region "IAppServer Members"
        /// <summary>
        /// A null result becomes DBNull.Value so the COM caller gets a database null instead of an
        /// empty variant. On a communication failure the call is retried once after logging in
        /// again. An exception from that retry is not caught here. A timeout is not retried, because
        /// the server may already have applied the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (FaultException ex)
            {
                // A fault is an error that the service itself reported, so only its message is
                // passed on, without the type name.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments to the contract shapes before the call: a null CommandText
        /// becomes "", and Params always travels as an object[]. Both communication failures and
        /// timeouts lead to a new login and one retry, and an exception from that retry is not
        /// wrapped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull becomes "" so the next step wraps it as a one-element array, e.g. DBNull
            // gives [""].
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] Params1;
            // An object[] is passed as it is; any other value, e.g. the integer 5, is wrapped as
            // [5].
            if (Params is object[])
            {
                Params1 = (object[])Params;
            }
            else
            {
                Params1 = new object[1];
                Params1[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params1, ref OwnerData);
                // The caller's Params comes back as an empty string, not as the Params1 array the
                // server may have updated through its ref parameter.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params1, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // A timeout is also answered with a new login and one retry here.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params1, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Data1;
            // A null Data also passes this test and is sent as a null array. A value that is
            // neither DBNull nor an object[] makes the cast throw InvalidCastException before the
            // try, so it reaches the caller without COMException wrapping.
            if (!(Data is DBNull))
            {
                Data1 = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array [""].
                Data1 = new object[1];
                Data1[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Data1);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Data1);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Takes no arguments; a communication failure triggers one login and retry, while a
        /// timeout is reported with the Message text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Follows the same pattern as AS_GetProviderNames, with OwnerData passed by reference to
        /// the service and back.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded unchanged as an object, so no DBNull or array conversion happens here,
        /// unlike in AS_GetRecords and AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer methods, this one does not retry after a communication
        /// failure: the failure becomes a COMException with the exception's own message, so the
        /// command is sent once per call.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion


        #region "Métodos Interface"
        /// <summary>
        /// The input is stored before the call so that InicializaServer can repeat this login
        /// later. A communication failure or a timeout returns 1, a failed login, with the exception
        /// text in p_txtError, and p_data_out is set to the integer 0 rather than an array.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // A failed attempt still replaces the stored input.
                g_data_in = p_data_in;
                object[] p_data_out1;
                // The cast requires an object[]; any other value throws InvalidCastException,
                // which the last catch turns into a COMException carrying only its message.
                int result = com.ProgramLogin((object[])p_data_in, out p_data_out1, out p_txtError);
                p_data_out = p_data_out1;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// A DBNull input is sent as [""]. Any other value must be an object[], and the cast
        /// happens before the try, so a wrong type is not wrapped in a COMException. Communication
        /// failures are not retried here; they and timeouts are reported with the Message text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _pDataIN;

            if (pDataIN is DBNull)
            {
                _pDataIN = new object[1];
                _pDataIN[0] = "";
            }
            else
            {
                _pDataIN = (object[])pDataIN;
            }

            try
            {
                object[] _pDataout;
                var result = com.Generic(_pDataIN, out _pDataout);
                pDataOUT = _pDataout;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. Like the methods after it, it does not reconnect:
        /// each failure becomes a COMException, with two spaces between the type name and the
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
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]; the cast is inside the try, so a wrong type surfaces
        /// as a COMException whose text starts with System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _pDataout;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataout);
                pDataOUT = _pDataout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged; pDataIN must be an object[].
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataIN must be an object[]; nothing is returned, and failures are wrapped as in
        /// GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The request is retried once after a new login if the connection fails. A timeout is not
        /// retried, because the server may already have run the SQL.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] _pDataout;
                int result = com.EjecutarSQL((object[])pDataIN, out _pDataout, out pStError);
                pDataOUT = _pDataout;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // If the new login fails, InicializaServer throws a COMException and the SQL is
                // not sent again.
                InicializaServer();
                object[] _pDataout;
                int result = com.EjecutarSQL((object[])pDataIN, out _pDataout, out pStError);
                pDataOUT = _pDataout;
                return result;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted because closing it would throw; otherwise Close ends the
        /// session gracefully. Nothing is done when Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
    }
}
