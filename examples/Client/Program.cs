// Does what a desktop client does with KnmRcaun, which it would create over COM by its ProgId.
// Usage: mono examples/Client/bin/Debug/net48/Client.exe SERVER PORT USER PASSWORD [SQL]
using System;
using KnmRcaunBD;

namespace Client
{
    /// <summary>
    /// Takes host and port as the first two arguments and user and password as the next two. An
    /// optional fifth argument is the SQL text.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KnmRcaun server = new KnmRcaun();
            // Set_Appserver must come before any other call. The tests show that a call made
            // without it ends in a COMException.
            server.Set_Appserver(args[0], args[1]);
            object data;
            string error;
            // The tests expect 1 and a message when user or password is refused. They expect 0
            // even when the server has gone, with the timeout text in error.
            int result = server.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
            Console.WriteLine("ProgramLogin: " + result + ", data " + Show(data) + ", error \"" + error + "\"");
            // Only a 1 stops the run, so a 0 from a lost server still goes on to the calls below.
            if (result == 1)
            {
                server.Dispose();
                return;
            }
            server.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("AsignaEmpresa: 01");
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            result = server.EjecutarSQL(new object[] { args.Length > 4 ? args[4] : "" }, out data, out error);
            Console.WriteLine("EjecutarSQL: " + result + ", data " + Show(data) + ", error \"" + error + "\"");

            object owner = null;
            int errors;
            object answer = server.AS_ApplyUpdates("Ejemplo", new object[] { "fila de " + args[2] }, 0, out errors, ref owner);
            Console.WriteLine("AS_ApplyUpdates: " + Show(answer) + ", errors " + errors);
            object parameters = DBNull.Value;
            int records;
            object rows = server.AS_GetRecords("Ejemplo", -1, out records, 0, "", ref parameters, ref owner);
            Console.WriteLine("AS_GetRecords: " + records + " rows " + Show(rows));
            server.Dispose();
        }

        /// <summary>
        /// string.Join prints each element by its ToString. DBNull is named explicitly because its
        /// ToString is empty.
        /// </summary>
        private static string Show(object value)
        {
            if (value is object[])
            {
                return "{ " + string.Join(", ", (object[])value) + " }";
            }
            return value is DBNull ? "DBNull" : value == null ? "null" : value.ToString();
        }
    }
}
