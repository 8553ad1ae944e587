using System;
using System.ServiceModel;
using System.Threading;
using KactusServer;
using KNmPhoprBD;
using Xunit;

namespace KNmPhoprBD.Tests
{
    public class KNmPhoprTests : IDisposable
    {
        private static int lastPort = 18090;
        private readonly string address = "net.tcp://127.0.0.1:" + Interlocked.Increment(ref lastPort) + "/";
        private ServiceHost host;
        private readonly KNmPhopr server = new KNmPhopr();

        public KNmPhoprTests()
        {
            host = KNmPhoprWCF.Open(address, "KNmPhoprWCF");
            server.Set_Appserver(address, "KNmPhoprWCF");
        }

        public void Dispose()
        {
            server.Dispose();
            host.Close();
        }

        private int Login(string user)
        {
            object dataOut;
            string error;
            return server.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        [Fact]
        public void LoginThenServerDate()
        {
            Assert.Equal(0, Login("admin"));
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }
    }
}
