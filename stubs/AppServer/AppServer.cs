// Plain stand-in for the application server behind IAppServerService, which can't be had here and
// is not rebuilt. It answers each call from what it received and from its session, so that
// KnmRcaun runs end to end: no database, no users list, no settings.
// Start it with: mono stubs/AppServer/bin/Debug/net48/AppServer.exe [port]
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using KnmRcaunBD.ServiceReference;

namespace AppServer
{
    // Mono sends a FaultException's own text only when exception details are included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        /// <summary>
        /// Each provider's rows, shared by all sessions for as long as the process lives.
        /// </summary>
        private static readonly SortedDictionary<string, List<object>> providerRows = new SortedDictionary<string, List<object>>();

        private string user;
        private object company;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = Open(port);
            Console.WriteLine("Listening on " + host.Description.Endpoints[0].Address);
            Console.ReadLine();
            host.Close();
        }

        /// <summary>
        /// Opens the host on net.tcp://127.0.0.1:{port}/, as Main and the tests do.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/");
            KnownTypesOperationBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        private void RequireLogin()
        {
            if (user == null)
            {
                throw new FaultException("No se ha iniciado sesión");
            }
        }

        private static bool IsEmpty(object[] data, int index)
        {
            return data == null || data.Length <= index || string.IsNullOrEmpty(Convert.ToString(data[index]));
        }

        private static List<object> Rows(string providerName)
        {
            List<object> rows;
            if (!providerRows.TryGetValue(providerName, out rows))
            {
                rows = new List<object>();
                providerRows[providerName] = rows;
            }
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (IsEmpty(pDataIN, 0) || IsEmpty(pDataIN, 1))
            {
                pStError = IsEmpty(pDataIN, 0) ? "Falta el usuario" : "Falta la contraseña";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = pDataIN[0];
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            Console.WriteLine("Salida de " + user + ": " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            string suffix = string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams;
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe" + suffix)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin();
            pDataOUT = null;
            if (IsEmpty(pDataIN, 0))
            {
                pStError = "Falta el texto SQL";
                return 1;
            }
            pDataOUT = new object[] { user, company, pDataIN[0] };
            pStError = "";
            return 0;
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            lock (providerRows)
            {
                return string.Join(",", providerRows.Where(provider => provider.Value.Count > 0).Select(provider => provider.Key));
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            object[] delta = Delta as object[];
            if (delta == null)
            {
                ErrorCount = 1;
                return Delta;
            }
            lock (providerRows)
            {
                Rows(ProviderName).AddRange(delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireLogin();
            object[] records;
            lock (providerRows)
            {
                List<object> rows = Rows(ProviderName);
                records = (Count < 0 ? rows : rows.Take(Count)).ToArray();
            }
            RecsOut = records.Length;
            OwnerData = Params;
            return records;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireLogin();
            lock (providerRows)
            {
                return new object[] { ProviderName, Rows(ProviderName).Count };
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireLogin();
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireLogin();
            return Data;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireLogin();
            OwnerData = CommandText;
        }
    }
}
