/*
 * Command-line check that logs in to an application server through KNmPhopr and reads records; the
 * arguments are address, service name, user, provider name and command text, in that order. A
 * refused login ends with exit code 1; otherwise the server date and one AS_GetRecords result are
 * printed.
 */
using System;
using KNmPhoprBD;

namespace KNmPhoprExample
{
    // Does the Delphi host's part: creates KNmPhopr, points it at the application server, logs in and reads records.
    public static class Program
    {
        public static int Main(string[] args)
        {
            KNmPhopr server = new KNmPhopr();
            try
            {
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int result = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
                // A non-array dataOut, null included, is wrapped in a one-element array so
                // string.Join can print it.
                Console.WriteLine("ProgramLogin: " + result + " " + string.Join(",", dataOut as object[] ?? new[] { dataOut }) + " " + error);
                if (result != 0)
                {
                    return 1;
                }
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                int records;
                object parameters = DBNull.Value;
                object ownerData = null;
                Console.WriteLine("AS_GetRecords: " + server.AS_GetRecords(args[3], -1, out records, 0, args[4], ref parameters, ref ownerData));
                return 0;
            }
            finally
            {
                server.Dispose();
            }
        }
    }
}
