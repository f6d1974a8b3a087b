/*
 * Exposes a remote service to COM clients. KAcMruic forwards each call to a WCF channel of
 * IKAcMruicWCF and turns failures into COMException, whose message is what the COM side sees.
 * Set_Appserver has to run first, because it builds the channel and keeps the server and port.
 * ProgramLogin keeps its input so that InicializaServer can rebuild the channel and log in again
 * with the same data. Some methods answer a CommunicationException or TimeoutException by
 * reconnecting this way and calling once more, while others only report the failure. Dispose
 * closes the channel, or aborts it when it has faulted.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KAcMruicBD.ServiceReference;

namespace KAcMruicBD {
    /// <summary>
    /// AutoDual makes COM generate a class interface covering the public members, so clients that
    /// create the object by its ProgId can reach the facade methods as well as the IAppServer ones.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KAcMruicBD.KAcMruic")]
    [Guid("B72715B6-0D42-4F97-8898-74D62C753422")]
    [ComVisible(true)]
    public class KAcMruic : IAppServerFacade, IAppServer, IDisposable {
        /// <summary>
        /// Null until Set_Appserver runs. Any call made before that fails with
        /// NullReferenceException, which the general catch wraps as a COMException naming that
        /// type.
        /// </summary>
        private IKAcMruicWCF com;
        /// <summary>
        /// Last input given to ProgramLogin, which InicializaServer replays when it logs in again.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output and error text of the login replayed by InicializaServer. When that login returns
        /// 1, g_Txterror becomes the COMException message.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused to rebuild the channel on
        /// reconnect.
        /// </summary>
        private string g_servidor;
        private string g_puerto;
        /// <summary>
        /// Appended after the exception type name in the messages for timeouts and, in several
        /// methods, for communication failures.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Creates no channel. COM activation by ProgId needs a public parameterless constructor.
        /// </summary>
        public KAcMruic() {
        }

        /// <summary>
        /// Retries once after a CommunicationException or TimeoutException by reconnecting through
        /// InicializaServer. A null result comes back as DBNull.Value, so the COM caller gets a
        /// variant value instead of nothing.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            try {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result ?? DBNull.Value;
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) {
                // The retry runs inside the catch block, so an exception from this second call is
                // not handled by the sibling catch clauses and leaves the method unwrapped.
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result ?? DBNull.Value;
            }
            catch (TimeoutException) {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result ?? DBNull.Value;
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalises the COM inputs before calling. A null CommandText becomes "", a DBNull Params
        /// becomes "", and any non-array Params is wrapped in a one-element array, so DBNull ends
        /// up as { "" } and 5 as { 5 }. After a successful call the caller sees "" in Params, not
        /// the dataIn value handed back by the service.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) {
            CommandText = CommandText == null ? "" : CommandText;
            Params = Params == DBNull.Value ? "" : Params;
            var dataIn = Params is object[] ? (object[])Params : new[] { Params };

            try {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIn, ref OwnerData);
                Params = "";
                return result;
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) {
                // Reconnects and repeats the call with the same normalised dataIn. As in
                // AS_ApplyUpdates, a failure here escapes unwrapped.
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIn, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException) {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIn, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the methods before it, a timeout here is reported with MensajeInactividad and not
        /// retried; only CommunicationException reconnects. DBNull Data becomes { "" }, and any
        /// other value is cast to object[] before the try, so a non-array throws
        /// InvalidCastException straight to the caller.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data) {
            var dataIn = !(Data is DBNull) ? (object[])Data : new object[] { "" };
            try {
                return com.AS_DataRequest(ProviderName, dataIn);
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataIn);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one reconnect-and-retry on
        /// CommunicationException, and timeouts reported with MensajeInactividad.
        /// </summary>
        public object AS_GetProviderNames() {
            try {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by reference in both directions. The retry rules match AS_DataRequest.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            try {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            try {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Never reconnects. Communication failures surface with only their message, and timeouts
        /// with MensajeInactividad.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            try {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Stores p_data_in in g_data_in before calling, so the input is kept for InicializaServer
        /// even if this login fails. A communication failure or timeout does not throw: the method
        /// returns 0, sets p_data_out to the boxed int 0 and sets p_txtError to the exception
        /// message. InicializaServer throws only when the result is 1.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) {
            try {
                g_data_in = p_data_in;
                // A non-array p_data_in throws InvalidCastException here, and the general catch
                // turns it into a COMException carrying only the message.
                var entrada = (object[])p_data_in;
                object[] salida;
                var valor = com.ProgramLogin(entrada, out salida, out p_txtError);
                p_data_out = salida;
                return valor;
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e) {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e) {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// A DBNull input becomes { "" } before the try. There is no retry, and both communication
        /// failures and timeouts are reported as the exception type name followed by
        /// MensajeInactividad.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT) {
            var entrada = pDataIN is DBNull ? new object[] { "" } : (object[])pDataIN;
            try {
                object[] salida;
                var valor = com.Generic(entrada, out salida);
                pDataOUT = salida;
                return valor;
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This method and the four after it never reconnect. Their messages put two spaces between
        /// the exception type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor() {
            try {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg) {
            try {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// A non-array pArrPrograma fails the cast inside the try and is reported through the
        /// general catch. The service's object[] output is handed back through the out object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) {
            try {
                var entrada = (object[])pArrPrograma;
                object[] salida;
                com.BuscarPathProgramaArreglo(entrada, pStParams, pStTipUsua, pStCodUsua, out salida);
                pDataOUT = salida;
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN) {
            try {
                var entrada = (object[])pDataIN;
                return com.GenerarRMT(entrada);
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN) {
            try {
                var entrada = (object[])pDataIN;
                com.AsignaEmpresa(entrada);
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after a CommunicationException or TimeoutException, as AS_ApplyUpdates
        /// does. Each catch casts pDataIN again because entrada is scoped to the try block.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError) {
            try {
                var entrada = (object[])pDataIN;
                object[] salida;
                var valor = com.EjecutarSQL(entrada, out salida, out pStError);
                pDataOUT = salida;
                return valor;
            }
            catch (FaultException e) {
                throw new COMException(e.Message);
            }
            catch (CommunicationException) {
                InicializaServer();
                var entrada = (object[])pDataIN;
                object[] salida;
                var valor = com.EjecutarSQL(entrada, out salida, out pStError);
                pDataOUT = salida;
                return valor;
            }
            catch (TimeoutException) {
                InicializaServer();
                var entrada = (object[])pDataIN;
                object[] salida;
                var valor = com.EjecutarSQL(entrada, out salida, out pStError);
                pDataOUT = salida;
                return valor;
            }
            catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Reconnects with the stored server and port, then replays the last login input. A login
        /// result of 1 raises g_Txterror as a COMException, which stops the caller's retry. Relies
        /// on g_servidor, g_puerto and g_data_in having been set by earlier Set_Appserver and
        /// ProgramLogin calls.
        /// </summary>
        private void InicializaServer() {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Replaces com with the Channel of a new KactusDiscovery.ServiceWrapper. The stored server
        /// and port let InicializaServer build the same connection again.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto) {
            g_servidor = servidor;
            g_puerto = puerto;
            com = new KactusDiscovery.ServiceWrapper<IKAcMruicWCF>(servidor, puerto).Channel;
        }

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted instead. If
        /// Set_Appserver was never called, com is null and nothing happens.
        /// </summary>
        public void Dispose() {
            if (com != null) {
                if (((IClientChannel)com).State == CommunicationState.Faulted) {
                    ((IClientChannel)com).Abort();
                }
                else {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
