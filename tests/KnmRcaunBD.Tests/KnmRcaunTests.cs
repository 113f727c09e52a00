using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KnmRcaunBD;
using Xunit;

namespace KnmRcaunBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server on a free loopback port and drives it
    /// through KnmRcaun, as a desktop client does.
    /// </summary>
    public class KnmRcaunTests : IDisposable
    {
        /// <summary>
        /// Fixed in the constructor and reused by Cut, so the restarted host listens where the
        /// client already points.
        /// </summary>
        private readonly int port;
        /// <summary>
        /// Not readonly because Cut replaces it.
        /// </summary>
        private ServiceHost host;
        private readonly KnmRcaun client = new KnmRcaun();

        public KnmRcaunTests()
        {
            // Port 0 lets the system pick an unused port. The listener is stopped again so the
            // host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServerService.Open(port);
        }

        public void Dispose()
        {
            // Abort tears the host down without waiting for the client's open session to close.
            host.Abort();
        }

        private void Connect()
        {
            client.Set_Appserver("127.0.0.1", port.ToString());
        }

        private void LogIn()
        {
            Connect();
            object data;
            string error;
            client.ProgramLogin(new object[] { "ana", "clave" }, out data, out error);
        }

        /// <summary>
        /// Closes the host and opens it again on the same port, after the login.
        /// </summary>
        private void Cut()
        {
            // Closing the host ends the client's session, and the per-session user held on the
            // server with it.
            host.Close();
            host = AppServerService.Open(port);
        }

        [Fact]
        public void SetAppserverAgainReplacesTheChannel()
        {
            LogIn();
            Connect();
            object data;
            COMException e = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out data));
            Assert.Equal("No se ha iniciado sesión", e.Message);
        }

        [Fact]
        public void ProgramLoginPassesTheAnswerOn()
        {
            Connect();
            object data;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal("", error);
            Assert.Equal(1, client.ProgramLogin(new object[] { "", "clave" }, out data, out error));
            Assert.Null(data);
            Assert.Equal("Falta el usuario", error);
        }

        [Fact]
        public void ProgramLoginAfterTheServerWentAwayReturnsZero()
        {
            LogIn();
            host.Close();
            object data;
            string error;
            // With the host closed, the test expects 0 rather than 1, data 0, and the timeout
            // message in error.
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            Assert.Equal(0, data);
            Assert.Equal("The operation has timed out.", error);
        }

        [Fact]
        public void AsignaEmpresaAndEjecutarSQLRunOnTheSession()
        {
            LogIn();
            client.AsignaEmpresa(new object[] { "E01" });
            object data;
            string error;
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "ana", "E01", "SELECT 1" }, data);
            Assert.Equal("", error);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServerDate()
        {
            Connect();
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void GenericSendsDBNullAsAnEmptyString()
        {
            LogIn();
            object data;
            Assert.Equal(1, client.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsThePaths()
        {
            LogIn();
            object data;
            client.BuscarPathProgramaArreglo(new object[] { "nomina", "rrhh" }, "-a", "U", "ana", out data);
            Assert.Equal(new object[] { "nomina.exe -a", "rrhh.exe -a" }, data);
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            LogIn();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                client.ActualizarSalidas("NOM001");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ana: NOM001", output.ToString());
        }

        [Fact]
        public void GenerarRMTReturnsTheServerCount()
        {
            LogIn();
            Assert.Equal(3, client.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void ProviderWritesAndNames()
        {
            LogIn();
            object owner = null;
            int errors;
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Escrituras", new object[] { "fila" }, 0, out errors, ref owner));
            Assert.Equal(0, errors);
            // A delta that is not an array comes back unchanged with one error.
            Assert.Equal("sin filas", client.AS_ApplyUpdates("Escrituras", "sin filas", 0, out errors, ref owner));
            Assert.Equal(1, errors);
            // Only providers that hold rows are named. Rows from other tests share the static
            // dictionary, so this checks membership rather than equality.
            Assert.Contains("Escrituras", ((string)client.AS_GetProviderNames()).Split(','));
            object parameters = null;
            client.AS_Execute("Escrituras", "UPDATE t", ref parameters, ref owner);
            Assert.Equal("UPDATE t", owner);
        }

        [Fact]
        public void AS_GetRecordsSendsParamsAndReturnsEmptyParams()
        {
            LogIn();
            object owner = null;
            int errors;
            client.AS_ApplyUpdates("Lecturas", new object[] { "f1", "f2" }, 0, out errors, ref owner);
            int recs;
            object parameters = new object[] { "p1", 2 };
            Assert.Equal(new object[] { "f1" }, client.AS_GetRecords("Lecturas", 1, out recs, 0, null, ref parameters, ref owner));
            Assert.Equal(1, recs);
            Assert.Equal(new object[] { "p1", 2 }, owner);
            Assert.Equal("", parameters);
            parameters = DBNull.Value;
            // A Count below zero returns all rows, here 2. The DBNull parameters arrive in owner
            // as an array with one empty string.
            client.AS_GetRecords("Lecturas", -1, out recs, 0, "", ref parameters, ref owner);
            Assert.Equal(2, recs);
            Assert.Equal(new object[] { "" }, owner);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ProviderReadsPassRequestsOn()
        {
            LogIn();
            object owner = null;
            // Asking for an unknown provider creates it with no rows, so the count is 0. It still
            // stays out of AS_GetProviderNames.
            Assert.Equal(new object[] { "Vacio", 0 }, client.AS_GetParams("Vacio", ref owner));
            Assert.Equal(new object[] { "r", 1 }, client.AS_RowRequest("Vacio", new object[] { "r", 1 }, 0, ref owner));
            Assert.Equal(new object[] { "" }, client.AS_DataRequest("Vacio", DBNull.Value));
        }

        [Fact]
        public void CallsThatRetryReplayTheLoginAfterACut()
        {
            LogIn();
            Cut();
            object data;
            string error;
            // EjecutarSQL succeeds after the restart, so the test expects KnmRcaun to log in again
            // on the new session. The company is null because none was assigned there.
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            Assert.Equal(new object[] { "ana", null, "SELECT 1" }, data);
            Cut();
            int recs;
            object parameters = DBNull.Value, owner = null;
            client.AS_GetRecords("Cortes", -1, out recs, 0, "", ref parameters, ref owner);
            // "Cortes" never received rows, so the replayed AS_GetRecords finds 0.
            Assert.Equal(0, recs);
        }

        [Fact]
        public void GenericAfterACutReportsInactivity()
        {
            LogIn();
            Cut();
            object data;
            // Unlike EjecutarSQL and AS_GetRecords, Generic is expected not to log in again. It
            // fails with the inactivity text at the end of the message.
            COMException e = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out data));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
        }

        [Fact]
        public void ErrorsReachTheCallerAsCOMExceptions()
        {
            object data;
            string error;
            // With no Set_Appserver there is no channel. The NullReferenceException that results
            // is wrapped in the COMException's message.
            Assert.Contains("System.NullReferenceException", Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error)).Message);
            Connect();
            Assert.Equal("No se ha iniciado sesión", Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error)).Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            LogIn();
            client.Dispose();
            object data;
            // Calls after Dispose are expected to fail with a COMException that names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out data)).Message);
        }
    }
}
