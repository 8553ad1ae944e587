/*
 * Each test starts the KNmPhoprWCF stub on its own port, points a fresh KNmPhopr at it and checks
 * what comes back through KNmPhopr, including how null and DBNull arguments arrive at the stub.
 * The stub's shared Log records every call as user, operation and arguments, so LastCall shows
 * what actually reached the server. Restart replaces the host at the same address, which drops the
 * session the client holds. The tests expect KNmPhopr to log in again with the remembered user for
 * AS_GetRecords, but to fail with a timeout for EjecutarSQL and AS_ApplyUpdates.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KactusServer;
using Xunit;

namespace KNmPhoprBD.Tests
{
    public class KNmPhoprTests : IDisposable
    {
        private static int lastPort = 18090;
        /// <summary>
        /// xUnit builds a new instance for every test, so each gets the next port (18091, 18092,
        /// ...); Interlocked keeps the counter correct if instances are created on several threads.
        /// </summary>
        private readonly string address = "net.tcp://127.0.0.1:" + Interlocked.Increment(ref lastPort) + "/";
        private ServiceHost host;
        private readonly KNmPhopr server = new KNmPhopr();

        public KNmPhoprTests()
        {
            // The service name must match the endpoint path the host adds under the base address,
            // or the client reaches no endpoint.
            host = KNmPhoprWCF.Open(address, "KNmPhoprWCF");
            server.Set_Appserver(address, "KNmPhoprWCF");
        }

        public void Dispose()
        {
            // The client is released before the host closes.
            server.Dispose();
            host.Close();
        }

        private int Login(string user)
        {
            object dataOut;
            string error;
            return server.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        private string LastCall()
        {
            // The lock is needed because the stub appends to Log on WCF threads. Tests within this
            // class run one at a time, so the last entry belongs to the current test. Last throws
            // if nothing was logged.
            lock (KNmPhoprWCF.Log) return KNmPhoprWCF.Log.Last();
        }

        private void Restart()
        {
            // The new host has no session for the client's existing channel, and its first
            // KNmPhoprWCF instance starts with no user logged in.
            host.Close();
            host = KNmPhoprWCF.Open(address, "KNmPhoprWCF");
        }

        [Fact]
        public void LoginThenServerDate()
        {
            Assert.Equal(0, Login("admin"));
            // The stub returns DateTime.Now on the same machine, so a one-minute window allows for
            // call time.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void LoginReturnsDataOutOrTheRefusal()
        {
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "admin", 7 }, out dataOut, out error));
            // The stub echoes pDataIN, so the full input array comes back, not just the user.
            Assert.Equal(new object[] { "admin", 7 }, dataOut);
            // An empty user name is refused with code 1, and the reason is returned in error.
            Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no válido", error);
        }

        [Fact]
        public void Generic()
        {
            Login("admin");
            object dataOut;
            Assert.Equal(2, server.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
            // DBNull is expected to reach the stub as a one-element array holding an empty string,
            // so the stub counts 1 and echoes that array.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresaReachTheServer()
        {
            Login("admin");
            server.ActualizarSalidas("NM001");
            // The log format is user, operation and arguments separated by spaces, with arrays
            // bracketed and comma-joined.
            Assert.Equal("admin ActualizarSalidas NM001", LastCall());
            server.AsignaEmpresa(new object[] { "420", "Kactus" });
            Assert.Equal("admin AsignaEmpresa [420,Kactus]", LastCall());
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Login("admin");
            object dataOut;
            server.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p", "A", "admin", out dataOut);
            Assert.Equal(new object[] { "NM001", "NM002" }, dataOut);
            Assert.Equal("admin BuscarPathProgramaArreglo [NM001,NM002] p A admin", LastCall());
        }

        [Fact]
        public void GenerarRMTAndEjecutarSQL()
        {
            Login("admin");
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
            object dataOut;
            string error;
            Assert.Equal(0, server.EjecutarSQL(new object[] { "update nmempl" }, out dataOut, out error));
            Assert.Equal(new object[] { "update nmempl" }, dataOut);
            Assert.Equal("", error);
            Restart();
            // After the restart, EjecutarSQL is expected to give up with a timeout wrapped in a
            // COMException instead of logging in again, and the next line checks that the call
            // never reached the server.
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "update nmcarg" }, out dataOut, out error)).Message);
            Assert.DoesNotContain("nmcarg", LastCall());
        }

        [Fact]
        public void GetRecords()
        {
            Login("admin");
            int recs;
            object ownerData = null;
            object parameters = DBNull.Value;
            // A null CommandText prints as empty, which leaves two spaces after the colon. A
            // record count of 1 shows the stub received one parameter, and both the joined text
            // and the returned parameters show it was an empty string.
            Assert.Equal("Nomina:  ()", server.AS_GetRecords("Nomina", -1, out recs, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recs);
            Assert.Equal("", parameters);
            parameters = "420";
            // A single value travels as a one-element parameter array.
            Assert.Equal("Nomina: select (420)", server.AS_GetRecords("Nomina", -1, out recs, 0, "select", ref parameters, ref ownerData));
            parameters = new object[] { "420", 7 };
            Assert.Equal("Nomina: select (420,7)", server.AS_GetRecords("Nomina", -1, out recs, 0, "select", ref parameters, ref ownerData));
            // Two array elements give RecsOut 2, because the stub counts Params.
            Assert.Equal(2, recs);
        }

        [Fact]
        public void ApplyUpdates()
        {
            Login("admin");
            int errors;
            object ownerData = null;
            Assert.Equal(new byte[] { 1, 2, 3 }, server.AS_ApplyUpdates("Nomina", new byte[] { 1, 2, 3 }, 0, out errors, ref ownerData));
            Assert.Equal(0, errors);
            // A null delta is expected to come back as DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Nomina", null, 0, out errors, ref ownerData));
            Restart();
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => server.AS_ApplyUpdates("Cargos", new byte[] { 4 }, 0, out errors, ref ownerData)).Message);
            // The log still ends with an earlier call, so the failed update never reached the new
            // host.
            Assert.DoesNotContain("Cargos", LastCall());
        }

        [Fact]
        public void DataRequest()
        {
            Login("admin");
            Assert.Equal("a,1", server.AS_DataRequest("Nomina", new object[] { "a", 1 }));
            // Here DBNull arrives as an empty array, not as one empty string as in Generic, so the
            // log shows [] and the join gives "".
            Assert.Equal("", server.AS_DataRequest("Nomina", DBNull.Value));
            Assert.Equal("admin AS_DataRequest Nomina []", LastCall());
        }

        [Fact]
        public void ProviderOperations()
        {
            Login("admin");
            object ownerData = null;
            Assert.Equal("Nomina", server.AS_GetParams("Nomina", ref ownerData));
            Assert.Equal(new byte[] { 9 }, server.AS_RowRequest("Empleados", new byte[] { 9 }, 1, ref ownerData));
            object parameters = "420";
            server.AS_Execute("Cargos", "delete", ref parameters, ref ownerData);
            Assert.Equal("admin AS_Execute Cargos delete 420", LastCall());
            // Names are listed in the order they were first used in this session, each once.
            Assert.Equal("Nomina,Empleados,Cargos", server.AS_GetProviderNames());
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login("admin");
            server.Dispose();
            // After Dispose, any further call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }

        [Fact]
        public void ServerFaultComesBackAsCOMException()
        {
            object dataOut;
            // Without a login, the stub raises a FaultException, which the test expects to reach
            // the caller as a COMException carrying the fault text.
            Assert.Contains("no ha ingresado", Assert.Throws<COMException>(() => server.Generic(new object[] { "a" }, out dataOut)).Message);
        }

        [Fact]
        public void ReconnectsAndLogsInAgain()
        {
            Login("admin");
            Restart();
            int recs;
            object ownerData = null;
            object parameters = "420";
            Assert.Equal("Nomina: select (420)", server.AS_GetRecords("Nomina", -1, out recs, 0, "select", ref parameters, ref ownerData));
            // The new session has no user yet, so the automatic re-login is logged with an empty
            // user (hence the leading space) just before the retried AS_GetRecords.
            lock (KNmPhoprWCF.Log) Assert.Equal(" ProgramLogin [admin]", KNmPhoprWCF.Log[KNmPhoprWCF.Log.Count - 2]);
        }

        [Fact]
        public void ReconnectRefusedThrowsTheLoginError()
        {
            Login("");
            Restart();
            int recs;
            object ownerData = null;
            object parameters = "420";
            // The remembered empty user is refused again on reconnect, and the COMException
            // carries exactly the stub's refusal text.
            Assert.Equal("Usuario no válido", Assert.Throws<COMException>(() => server.AS_GetRecords("Nomina", -1, out recs, 0, "select", ref parameters, ref ownerData)).Message);
        }
    }
}
