/*
 * Exposes a WCF application-server service to COM clients: each public member forwards its
 * arguments over the channel held in com and turns failures into COMException. Set_Appserver opens
 * that channel and records the host and port, and ProgramLogin records its input in g_data_in.
 * InicializaServer replays both to rebuild the channel and log in again. Several members call
 * InicializaServer after a communication error, and some also after a timeout, then repeat the
 * call once on the new channel. Members taking a variant argument turn a COM Null (DBNull) into
 * the object[] the service contract expects, and AS_GetRecords also does this for a scalar.
 */
using System;
using KactusDiscovery;
using System.ServiceModel;
using KnmRcaunBD.ServiceReference;
using System.Runtime.InteropServices;
using Midas;

namespace KnmRcaunBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KnmRcaunBD.KnmRcaun")]
    [Guid("205EC5AE-CC93-426D-B136-D7603400CFDF")]
    public class KnmRcaun : IKnmRcaun, IAppServer, IDisposable
    {
        /// <summary>
        /// The live service channel, which stays null until Set_Appserver runs. Calls made before
        /// that throw a NullReferenceException inside their try block, and the catch-all wraps it
        /// into a COMException.
        /// </summary>
        private IAppServerService com;
        /// <summary>
        /// User-facing text placed after the exception type name when a timeout, or in some members
        /// a communication failure, is reported without a retry.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last ProgramLogin input, kept so InicializaServer can log in again with the same data
        /// after it rebuilds the channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login that InicializaServer replays.
        /// </summary>
        object g_data_out;
        String g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer.
        /// </summary>
        String g_Servidor, g_Puerto;

        public KnmRcaun()
        { }

        /// <summary>
        /// Rebuilds the channel from the stored host and port, then logs in again with the stored
        /// login data. A login result of 1 is raised as a COMException carrying the server's error
        /// text. ProgramLogin returns a communication or timeout failure as 0 instead of throwing
        /// it, so in that case the caller's retry still runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver also aborts the channel that has just failed.
            Set_Appserver(g_Servidor, g_Puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Must be called before any other member. Each call builds a new channel, replaces the one
        /// held in com and aborts the one it replaced. valueA is the server's host name or address,
        /// valueB its port.
        /// </summary>
        public void Set_Appserver(string valueA, String valueB)
        {
            g_Servidor = valueA;
            g_Puerto = valueB;
            // The old channel is set aside and aborted only after the new one is built, so if
            // building the new channel throws, com still holds the old one.
            IAppServerService loCanalAnterior = com;
            com = new ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
            if (loCanalAnterior != null)
            {
                ((IClientChannel)loCanalAnterior).Abort();
            }

        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #region IAppServer Members

        /// <summary>
        /// Sends a change packet to the named provider. A communication error or a timeout triggers
        /// one reconnect and retry. An exception thrown by the retry leaves its catch block
        /// unwrapped, because sibling catch clauses do not handle it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            object loResultado;
            try
            {
                loResultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, so the COM caller receives a Null
                // variant instead of an Empty one.
                if (loResultado == null)
                {
                    return DBNull.Value;
                }

                return loResultado;

            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so it has to be caught
                // first. A fault reported by the service becomes a COMException with its message
                // and does not trigger a reconnect.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                loResultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (loResultado == null)
                {
                    return DBNull.Value;
                }

                return loResultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                loResultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (loResultado == null)
                {
                    return DBNull.Value;
                }

                return loResultado;
            }
            catch (Exception e)
            {
                // Any other failure becomes a COMException whose message is the type name followed
                // directly by the original message, with no separator: for example
                // System.InvalidCastException immediately followed by the cast error text.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Reads records from the named provider after normalising the COM arguments. A null
        /// CommandText becomes an empty string, and Params is always sent as an object[] because
        /// the service contract takes one. Retries once after reconnecting on a communication error
        /// or a timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }
            object[] loParams;
            // An array is passed through unchanged and anything else is wrapped. For example,
            // Params = 5 is sent as { 5 }, and a COM Null, already turned into "", is sent as { ""
            // }.
            if (Params is object[])
            {
                loParams = (object[])Params;
            }
            else
            {
                loParams = new object[1];
                loParams[0] = Params;
            }


            object loResultado;
            try
            {
                loResultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref loParams, ref OwnerData);
                // Params always comes back as "". The array the server returns through
                // loParams is not passed on to the caller.
                Params = "";
                return loResultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The normalised loParams is reused for the retry, so the same values are sent
                // again.
                InicializaServer();
                loResultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref loParams, ref OwnerData);

                Params = "";
                return loResultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                loResultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref loParams, ref OwnerData);

                Params = "";
                return loResultado;

            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Sends Data to the named provider as an object[]. The cast runs outside the try block, so
        /// a Data value that is neither DBNull nor an object[] raises an unwrapped
        /// InvalidCastException. Only a communication error leads to a reconnect and retry; a
        /// timeout is reported with the inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] loData;
            if (!(Data is DBNull))
            {
                loData = (object[])Data;
            }
            else
            {
                // A COM Null is sent as a one-element array holding an empty string.
                loData = new object[1];
                loData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, loData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, loData);
            }
            catch (TimeoutException e)
            {

                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A communication error triggers one reconnect and retry. A timeout is reported as the
        /// type name plus the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same reconnect rule as AS_GetProviderNames. OwnerData is passed by reference, so
        /// whatever the service returns in it reaches the COM caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same reconnect rule. Row is passed on unchanged as an object, and the contract's
        /// known-type entry lets it carry an object[].
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Runs a command on the named provider without reconnecting. A communication error becomes
        /// a COMException with only its own message. Params and OwnerData come back by reference
        /// exactly as the service returns them.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }



        #endregion

        #region IKnmRcaun Members

        /// <summary>
        /// Logs in on the current channel. p_data_in is stored before the call so InicializaServer
        /// can repeat this login later, and it must hold an object[]; any other type fails the cast
        /// and is reported as a COMException.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                g_data_in = p_data_in;
                object[] loDataOut;
                Int32 lnResultado = com.ProgramLogin((object[])p_data_in, out loDataOut, out p_txtError);

                p_data_out = loDataOut;
                return lnResultado;
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A communication error or timeout is returned instead of thrown: the result is 0,
                // p_data_out holds the boxed integer 0 and p_txtError holds the exception message.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {

                throw new COMException(e.Message);
            }
        }


        /// <summary>
        /// Forwards pDataIN to the service's Generic operation without reconnecting; a
        /// communication failure or timeout becomes a COMException with the inactivity message. A
        /// COM Null is sent as { "" }. Any other value must be an object[], and because the cast is
        /// outside the try block a wrong type throws an unwrapped InvalidCastException.
        /// </summary>
        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataINEnviar;
            if (pDataIN is DBNull)
            {
                pDataINEnviar = new object[1];
                pDataINEnviar[0] = "";
            }
            else
            {
                pDataINEnviar = (object[])pDataIN;
            }
            try
            {
                object[] lDataOUTTemp;
                Int32 lnResultado = com.Generic(pDataINEnviar, out lDataOUTTemp);
                pDataOUT = lDataOUTTemp;
                return lnResultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }



        /// <summary>
        /// Returns the service's DateTime without reconnecting. This member and those below join
        /// the type name and message with two spaces, unlike the members above.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {

            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends pStCodProg to the service. Failures are wrapped as in BuscarFechaServidor, with no
        /// reconnect.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// The cast to object[] is inside the try block, so a pArrPrograma of the wrong type is
        /// reported as a COMException instead of an InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {

            try
            {
                object[] pDataOUTTemp;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTTemp);

                pDataOUT = pDataOUTTemp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result. pDataIN must be an object[], and failures are
        /// wrapped with no reconnect.
        /// </summary>
        public Int32 GenerarRMT(object pDataIN)
        {

            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Follows the same argument and failure rules as GenerarRMT but returns nothing.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {

            try
            {
                com.AsignaEmpresa((object[])pDataIN);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result and passes back output data and error text through
        /// the out parameters. A communication error or timeout triggers one reconnect and retry,
        /// which casts pDataIN again and resends it.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {

            object[] lDataOUTTemp;
            Int32 lnResultado;

            try
            {
                lnResultado = com.EjecutarSQL((object[])pDataIN, out lDataOUTTemp, out pStError);

                pDataOUT = lDataOUTTemp;
                return lnResultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                lnResultado = com.EjecutarSQL((object[])pDataIN, out lDataOUTTemp, out pStError);
                pDataOUT = lDataOUTTemp;
                return lnResultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                lnResultado = com.EjecutarSQL((object[])pDataIN, out lDataOUTTemp, out pStError);
                pDataOUT = lDataOUTTemp;
                return lnResultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        #endregion

        /// <summary>
        /// A faulted channel has to be aborted, because Close on a faulted WCF channel throws.
        /// Otherwise the channel is closed normally, and aborted when Close fails.
        /// </summary>
        public void Dispose()
        {
            // There is nothing to release when Set_Appserver was never called.
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    try
                    {
                        channel.Close();
                    }
                    catch (CommunicationException)
                    {
                        channel.Abort();
                        // The abort frees the channel, and the rethrow still reports the failed
                        // close to whoever called Dispose.
                        throw;
                    }
                    catch (TimeoutException)
                    {
                        channel.Abort();
                        throw;
                    }
                }
            }
        }
    }
}
