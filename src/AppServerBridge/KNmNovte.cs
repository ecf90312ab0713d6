/*
 * Exposes a session-based WCF service to COM callers. KNmNovte forwards each call to the
 * IBridgeService channel and turns WCF failures into COMException. Set_Appserver must run first,
 * because it builds the channel in com and records host and port; ProgramLogin then records the
 * login payload. With those saved values, InicializaServer can rebuild the channel and log in
 * again. Some methods do this after a CommunicationException or TimeoutException and then retry
 * the call once. Dispose closes the channel, or aborts it if it is faulted.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using AppServerBridge.ServiceReference;
using System.ServiceModel;
using KactusDiscovery;

namespace AppServerBridge
{
    /// <summary>
    /// COM-facing contract for the calls that are not part of IAppServer; the fixed Guid gives COM
    /// clients a stable interface identity.
    /// </summary>
    [ComVisible(true)]
    [Guid("ECC3181C-B579-4781-98A5-5284AC3E6EB5")]
    public interface IComAppServer
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(System.Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
        int ValidarNivelEndeudamiento(Object pInParametros, out Object pOutParametros);
    }

    /// <summary>
    /// COM-creatable bridge registered under the ProgId and Guid. AutoDual generates a class
    /// interface, so late-bound and early-bound COM clients can both reach every public member.
    /// </summary>
    [Guid("5A396317-1ADC-4E6F-9408-0025398AFC23")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmNovteBD.KNmNovte")]
    public class KNmNovte : IComAppServer, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy created by Set_Appserver. It stays null until that call, so any forwarding
        /// method called earlier throws a NullReferenceException, which the general catch reports
        /// as a COMException.
        /// </summary>
        private IBridgeService com;
        /// <summary>
        /// Last payload passed to ProgramLogin, kept so InicializaServer can replay the same login
        /// on a fresh channel.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Output and error text of the replayed login in InicializaServer; only the error text is
        /// read, to build the exception message.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused when the channel is rebuilt.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// COM activation creates the object through this parameterless constructor, so nothing
        /// connects here; the caller must invoke Set_Appserver afterwards.
        /// </summary>
        public KNmNovte()
        {
        }

        /// <summary>
        /// Forwards the update delta. A null service result becomes DBNull.Value so that COM
        /// receives a variant it can hold.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its handler must stay before
            // the CommunicationException handler or server faults would trigger a reconnect
            // instead of surfacing.
            try
            {
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The reconnect replaces com before the single retry; an exception from the retry
                // is thrown from inside this catch and leaves the method without going through the
                // other handlers.
                InicializaServer();

                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes COM input before forwarding. A null CommandText becomes an empty string, a
        /// DBNull Params becomes an empty string, and any non-array value is wrapped in a
        /// one-element array, because the contract takes object[].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";


            object[] AcceptParams;
            // Example: Params = 5 gives AcceptParams {5}; Params = DBNull gives {""}; an object[]
            // is passed through as the same array.
            if (Params is object[])
                AcceptParams = (object[])Params;
            else
            {
                AcceptParams = new Object[1];
                AcceptParams[0] = Params;
            }
            try
            {
                object AS_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref AcceptParams, ref OwnerData);
                // The caller's ref Params is reset to an empty string after the call, so any
                // parameter values the service writes back into AcceptParams are not returned to
                // COM.
                Params = "";
                return AS_GetRecords;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                object AS_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref AcceptParams, ref OwnerData);
                Params = "";
                return AS_GetRecords;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object AS_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref AcceptParams, ref OwnerData);
                Params = "";
                return AS_GetRecords;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data is cast to object[] unless it is DBNull, in which case a one-element array holding
        /// an empty string is sent. The cast runs before the try block, so a non-array argument
        /// raises InvalidCastException directly to the caller.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] AcceptParams;
            if (!(Data is DBNull))
                AcceptParams = (object[])Data;
            else
            {
                AcceptParams = new Object[1];
                AcceptParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, AcceptParams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, AcceptParams);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
                throw new COMException(ex.GetType().FullName + InactivityMessage);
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
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Executes a command with no reconnect on any failure: communication errors pass their own
        /// message, and timeouts pass the inactivity message.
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
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel. p_data_in is saved before the call so InicializaServer
        /// can repeat the login later; the cast therefore requires an object[] or null.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                Object[] PRecibe = (object[])p_data_in;
                Object[] pSalida;
                int nRetorno = com.ProgramLogin(PRecibe, out pSalida, out p_txtError);
                p_data_out = pSalida;

                return nRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        /// <summary>
        /// DBNull input is replaced by a one-element array holding an empty string; any other value
        /// must be an object[], and that cast happens outside the try block.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] PRecibe;
            if (pDataIN is DBNull)
            {
                PRecibe = new Object[1];
                PRecibe[0] = "";
            }
            else
            {
                PRecibe = (object[])pDataIN;
            }

            try
            {
                Object[] pSalida;
                int nRetorno = com.Generic(PRecibe, out pSalida);
                pDataOUT = pSalida;
                return nRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's current date and time. Failures become COMException, with two
        /// spaces separating the type name from the message, as in the methods that follow.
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
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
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
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// pArrPrograma must be an object[]; the server's output array is passed back unchanged
        /// through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] PRecibe = (object[])pArrPrograma;
                Object[] pSalida;
                com.BuscarPathProgramaArreglo(PRecibe, pStParams, pStTipUsua, pStCodUsua, out pSalida);
                pDataOUT = pSalida;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Casts the input to object[] and returns the service's integer result without further
        /// interpretation.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] PRecibe = (object[])pDataIN;
                return com.GenerarRMT(PRecibe);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Passes the input array to the service. Communication failures and timeouts report the
        /// inactivity message instead of reconnecting.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] PRecibe = (object[])pDataIN;
                com.AsignaEmpresa(PRecibe);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Runs the request and, after a communication failure or timeout, reconnects and repeats
        /// it once. The cast of pDataIN is repeated in each retry block because the locals of the
        /// try block are not visible in the catch blocks.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                Object[] PRecibe = (object[])pDataIN;
                Object[] pSalida;
                int nRetorno = com.EjecutarSQL(PRecibe, out pSalida, out pStError);
                pDataOUT = pSalida;
                return nRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                Object[] PRecibe = (object[])pDataIN;
                Object[] pSalida;
                int nRetorno = com.EjecutarSQL(PRecibe, out pSalida, out pStError);
                pDataOUT = pSalida;

                return nRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                Object[] PRecibe = (object[])pDataIN;
                Object[] pSalida;
                int nRetorno = com.EjecutarSQL(PRecibe, out pSalida, out pStError);
                pDataOUT = pSalida;

                return nRetorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// No reconnect here. Network failures and timeouts both yield the inactivity message; the
        /// service's result code and output array are returned as received.
        /// </summary>
        public int ValidarNivelEndeudamiento(Object pInParametros, out Object pOutParametros)
        {
            try
            {
                Object[] PRecibe = (object[])pInParametros;
                Object[] pSalida;
                int nRetorno = com.ValidarNivelEndeudamiento(PRecibe, out pSalida);
                pOutParametros = pSalida;
                return nRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Message for expired sessions, asking the user to log in again. It is appended after the
        /// exception type name in several handlers.
        /// </summary>
        String InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Rebuilds the channel from the saved host and port, then replays the saved login. It
        /// throws the server's error text when ProgramLogin returns 1, so the caller's retry only
        /// runs after a login that did not report failure.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Records host and port for later reconnects and replaces com with a new channel. Any
        /// previous channel is not closed here.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            com = new ServiceWrapper<IBridgeService>(host, port)
                .Channel;
        }

        /// <summary>
        /// Faulted WCF channels must be aborted, because Close on a faulted channel throws. Healthy
        /// channels are closed normally, which ends the required session cleanly.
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
    }
}
