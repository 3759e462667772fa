/*
 * Exposes a remote service to COM clients by forwarding each COM call over a session-based WCF
 * channel built from the two values given to Set_Appserver. Each public method adapts COM variants
 * such as DBNull and scalars into the object[] shapes the service contract expects, and turns
 * every failure into a COMException. Set_Appserver must run before any other call, because it
 * creates the channel and caches its arguments. ProgramLogin caches its input too. Together these
 * let InicializaServer rebuild the channel and log in again. Several methods do that once after a
 * CommunicationException and then resend the request.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KNmPcalsBD.ServiceReference;
using KactusDiscovery;

namespace KNmPcalsBD
{
    /// <summary>
    /// COM contract with a fixed Guid. Clients bind to this layout, so reordering members or
    /// changing a signature changes what existing callers see.
    /// </summary>
    [ComVisible(true)]
    [Guid("28228C55-9487-46E2-BE4A-DE3901667E8E")]
    public interface IKNmPcals
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual generates a class interface that includes every public member, including the
    /// Midas.IAppServer methods, and the ProgId lets late-bound clients create the object by name.
    /// </summary>
    [ComVisible(true)]
    [Guid("7EF88D58-B284-4654-880D-D3444AD3D3AE")]
    [ProgId("KNmPcalsBD.KNmPcals")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmPcals : IKNmPcals, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Current WCF channel. It is null until Set_Appserver runs, so any earlier call fails with
        /// a NullReferenceException that the general catch clauses report as a COMException. It is
        /// replaced on every Set_Appserver, including reconnects.
        /// </summary>
        IKNmPcalsWCF com;
        /// <summary>
        /// Appended directly after an exception's type name when a communication failure or timeout
        /// is reported without a retry. For example, a timeout in AS_ApplyUpdates yields
        /// "System.TimeoutException" followed by this text with no space, while the later methods
        /// insert two spaces between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// g_data_in holds the last login payload for replay. g_data_out only receives the output
        /// of a replayed login and is not read afterwards.
        /// </summary>
        object g_data_in = null, g_data_out = null;
        /// <summary>
        /// g_Txterror receives the error text of a replayed login. g_valueA and g_valueB hold the
        /// last Set_Appserver arguments for reconnection.
        /// </summary>
        string g_Txterror = null, g_valueA = null, g_valueB = null;

        /// <summary>
        /// COM activation needs a public parameterless constructor. No channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public KNmPcals()
        {
        }

        /// <summary>
        /// Rebuilds the channel and logs in again from the endpoint values and login payload cached
        /// by the last Set_Appserver and ProgramLogin calls. If neither has run yet, it replays
        /// nulls. Only a result of 1 counts as a failed login. A communication or timeout failure
        /// inside ProgramLogin returns 1, so it throws here with that failure's message.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            int error = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (error == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// The values are cached before the channel is built, so a later reconnect reuses exactly
        /// these arguments.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            if (com != null)
                ((IClientChannel)com).Abort();
            // Abort on the old channel drops it at once without a close handshake. The cast
            // assumes the channel object implements IClientChannel.
            com = new ServiceWrapper<IKNmPcalsWCF>(valueA, valueB).Channel;
        }
     
        /// <summary>
        /// On a communication failure it reconnects and sends the delta once more. An exception
        /// from the reconnect or the resend is raised inside a catch block, so the later catch
        /// clauses do not wrap it and it reaches the caller as the original type.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objResult;
            try
            {
                objResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is swapped for DBNull.Value so the COM caller receives a Null
                // variant rather than Empty.
                return (objResult == null) ? DBNull.Value : objResult;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // Otherwise a server-reported error would trigger a reconnect and resend.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                objResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (objResult == null) ? DBNull.Value : objResult;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta, so it is not sent again.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
     
        /// <summary>
        /// Normalises the COM arguments before calling the server. A null CommandText becomes "". A
        /// DBNull Params becomes "" and is then wrapped, giving [""]. A scalar such as 5 becomes
        /// [5], and an object[] is passed through as is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";

            object[] paramArray;
            if ((Params is object[]) && !(Params is System.DBNull))
            {
                paramArray = (object[])Params;
            }
            else
            {
                paramArray = new object[1];
                paramArray[0] = Params;
            }
            try
            {
                object objResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                // The ref Params returned to the client is always reset to "". Whatever the server
                // writes back into paramArray is not passed on.
                Params = "";
                return objResult;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                object objResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return objResult;
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here also reconnects and
                // resends the same request.
                InicializaServer();
                object objResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return objResult;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
     
        /// <summary>
        /// The cast to object[] runs before the try block. A non-array, non-DBNull Data value
        /// therefore raises InvalidCastException straight to the caller instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] o;
            if (!(Data is System.DBNull))
            {
                o = (object[])Data;
            }
            else
            {
                o = new object[1];
                o[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, o);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, o);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_GetParams and AS_RowRequest: one reconnect and resend on
        /// a communication failure, while a timeout is reported with the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// A communication failure here is not retried. It is reported with the exception's own
        /// message rather than the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }                
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        
        /// <summary>
        /// The payload is cached before the call, so a later reconnect can replay it even if this
        /// call fails. Communication failures and timeouts are not thrown. They return 1 with the
        /// message in p_txtError and a boxed 0 in p_data_out, which is the value InicializaServer
        /// tests for.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] rDatOut;
                // A non-array payload fails this cast inside the try block and is reported as a
                // COMException carrying only the cast error's message.
                int oResult = com.ProgramLogin((object[])p_data_in, out rDatOut, out p_txtError);
                p_data_out = rDatOut;
                return oResult;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
        /// A DBNull input is sent as [""]. Any other value is cast to object[] outside the try
        /// block. Neither communication failures nor timeouts are retried: both are reported as the
        /// type name plus the inactivity text.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] dataIn;
            if (pDataIN is System.DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
            {
                dataIn = (object[])pDataIN;
            }
            try
            {
                object[] dataOut;
                int iv = com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return iv;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
        /// This method and the four after it never reconnect. They report communication failures
        /// and timeouts as the exception type name, two spaces, then the inactivity text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (Exception er)
            {
                throw new COMException(er.GetType().FullName + "  " + er.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (Exception er)
            {
                throw new COMException(er.GetType().FullName + "  " + er.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] dataOut;
                // The input cast sits inside the try block, so a non-array pArrPrograma is
                // reported as a COMException naming InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (Exception er)
            {
                throw new COMException(er.GetType().FullName + "  " + er.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (Exception er)
            {
                throw new COMException(er.GetType().FullName + "  " + er.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException er)
            {
                throw new COMException(er.GetType().FullName + "  " + Message);
            }
            catch (Exception er)
            {
                throw new COMException(er.GetType().FullName + "  " + er.Message);
            }
        }

        /// <summary>
        /// Only a communication failure leads to a reconnect and one resend of the same input. An
        /// exception raised during that recovery escapes the remaining catch clauses unwrapped.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataOutEJECSQL;
                int iV = com.EjecutarSQL((object[])pDataIN, out dataOutEJECSQL, out pStError);
                pDataOUT = dataOutEJECSQL;
                return iV;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // If the replayed login returns 1, InicializaServer throws a COMException with the
                // login's error text, and the statement is not resent.
                InicializaServer();
                {
                    object[] dataOutEJECSQL;
                    int iV = com.EjecutarSQL((object[])pDataIN, out dataOutEJECSQL, out pStError);
                    pDataOUT = dataOutEJECSQL;
                    return iV;
                }
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the statement, so it is not sent again.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName+"  "+ex.Message);
            }
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            // Close on a faulted channel throws, so a faulted channel is aborted instead.
            // Set_Appserver aborts each channel it replaces, so only the current one is left.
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
