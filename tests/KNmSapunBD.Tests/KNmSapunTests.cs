using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.ServiceModel.Channels;
using AppServer;
using KNmSapunBD;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmSapunBD.Tests
{
    /// <summary>
    /// Drives KNmSapun as a COM program would, against the application server's stand-in hosted
    /// in-process on a loopback port, after Set_Appserver and ProgramLogin.
    /// </summary>
    public class KNmSapunTests : IDisposable
    {
        const int Port = 18523;
        /// <summary>
        /// This initializer runs before the constructor body, so the server is already listening
        /// when Connect logs in.
        /// </summary>
        ServiceHost host = KNmSapunWCFService.Open(Port);
        readonly KNmSapun sapun = new KNmSapun();
        readonly IKNmSapun session;
        readonly Midas.IAppServer appServer;
        readonly int login;
        object loginOut;
        string loginError;

        public KNmSapunTests()
        {
            session = sapun;
            appServer = sapun;
            login = Connect();
        }

        /// <summary>
        /// Returns ProgramLogin's result, with 0 for success and 1 for refusal. Tests also call it
        /// after a Restart to log the component in on the new host.
        /// </summary>
        int Connect()
        {
            session.Set_Appserver("localhost", Port.ToString());
            return session.ProgramLogin(new object[] { "ana", "clave" }, out loginOut, out loginError);
        }

        public void Dispose()
        {
            // The finally block aborts the host even if disposing the component throws, so a
            // failure here cannot keep the port bound for later tests.
            try
            {
                sapun.Dispose();
            }
            finally
            {
                host.Abort();
            }
        }

        /// <summary>
        /// Aborting drops every open session and the login each session held. The component keeps
        /// its old channel, so its next call has to cope with a server that no longer knows it.
        /// </summary>
        void Restart()
        {
            host.Abort();
            host = KNmSapunWCFService.Open(Port);
        }

        object Apply(string provider)
        {
            int errorCount;
            object ownerData = null;
            object result = appServer.AS_ApplyUpdates(provider, new byte[] { 1, 2, 3 }, 0, out errorCount, ref ownerData);
            Assert.Equal(0, errorCount);
            return result;
        }

        /// <summary>
        /// Reads KNmSapun's private field "com" by reflection, so renaming that field breaks every
        /// test that checks the channel state.
        /// </summary>
        IClientChannel Channel()
        {
            return (IClientChannel)typeof(KNmSapun).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sapun);
        }

        [Fact]
        public void ProgramLogin_ReturnsZeroAndTheDataOrOneAndTheError()
        {
            Assert.Equal(0, login);
            Assert.Equal(new object[] { "ana", "clave" }, (object[])loginOut);
            object dataOut;
            string error;
            Assert.Equal(1, session.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Login failed: no user given", error);
        }

        [Fact]
        public void AsignaEmpresa_SetsTheCompanyThatEjecutarSQLReturns()
        {
            session.AsignaEmpresa(new object[] { "07" });
            object dataOut;
            string error;
            session.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Assert.Equal("07", ((object[])dataOut)[0]);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerClock()
        {
            Assert.InRange(session.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Generic_SendsDBNullAsEmptyString()
        {
            object dataOut;
            Assert.Equal(1, session.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsTheServersArray()
        {
            object dataOut;
            session.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "NM001", "NM002" }, (object[])dataOut);
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                session.ActualizarSalidas("NM001");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("ActualizarSalidas: NM001", output.ToString());
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersResult()
        {
            Assert.Equal(3, session.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersRowsAndError()
        {
            object dataOut;
            string error;
            Assert.Equal(0, session.EjecutarSQL(new object[] { "SELECT ?", 5 }, out dataOut, out error));
            Assert.Equal(new object[] { null, "SELECT ?", 5 }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_ApplyUpdates_TurnsNullIntoDBNull()
        {
            Assert.Same(DBNull.Value, Apply("Empleados"));
        }

        [Fact]
        public void AS_GetRecords_SendsEmptyCommandAndScalarParamsAsArray()
        {
            Apply("Empleados");
            int recsOut;
            object parameters = 5;
            object ownerData = "x";
            object packet = appServer.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])packet);
            Assert.Equal(1, recsOut);
            Assert.Equal("", ownerData);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_GetProviderNames_ListsTheProviders()
        {
            Apply("Cargos");
            // The provider table is shared by every test in the run, so the list can hold other
            // names, and only membership is checked.
            Assert.Contains("Cargos", ((string)appServer.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetParams_ReturnsTheServersResult()
        {
            Apply("Empleados");
            object ownerData = "datos";
            Assert.Equal("datos", appServer.AS_GetParams("Empleados", ref ownerData));
        }

        [Fact]
        public void AS_DataRequest_SendsDBNullAsEmptyString()
        {
            Apply("Empleados");
            Assert.Equal("", appServer.AS_DataRequest("Empleados", DBNull.Value));
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheServersResult()
        {
            Apply("Empleados");
            object ownerData = null;
            Assert.Equal("fila", appServer.AS_RowRequest("Empleados", "fila", 0, ref ownerData));
        }

        [Fact]
        public void AS_Execute_ReturnsOwnerData()
        {
            Apply("Empleados");
            object parameters = null;
            object ownerData = null;
            appServer.AS_Execute("Empleados", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("DELETE", ownerData);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            sapun.Dispose();
            Assert.Equal(CommunicationState.Closed, Channel().State);
        }

        [Fact]
        public void ServerErrors_ReachTheCallerAsCOMException()
        {
            object ownerData = null;
            Assert.Equal("Unknown provider Nadie", Assert.Throws<COMException>(() => appServer.AS_GetParams("Nadie", ref ownerData)).Message);
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => session.GenerarRMT("a")).Message);
        }

        [Fact]
        public void RetryingMembers_LogInAgainAfterARestart()
        {
            // The packet is stored before the restart, and the static table keeps it for the new
            // host.
            Apply("Empleados");
            Restart();
            int recsOut;
            object parameters = DBNull.Value;
            object ownerData = null;
            // The old session's login is gone after the restart, yet the call returns the packet.
            // ownerData equal to "SELECT 2" shows that the command reached the new server.
            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])appServer.AS_GetRecords("Empleados", -1, out recsOut, 0, "SELECT 2", ref parameters, ref ownerData));
            Assert.Equal("SELECT 2", ownerData);
        }

        /// <summary>
        /// Under Mono only the first call after the server is lost fails with a timeout or
        /// communication error, so each member gets a channel of its own.
        /// </summary>
        [Fact]
        public void OtherMembers_FailAfterARestart()
        {
            Restart();
            // The assertion matches fixed text of the expected timeout message.
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => session.BuscarFechaServidor()).Message);
            // Each member gets its own Restart, preceded by a fresh Connect, because only the
            // first call after the server is lost shows the failure.
            Connect();
            Restart();
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => Apply("Empleados")).Message);
            Connect();
            Restart();
            object dataOut;
            string error;
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => session.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
            Connect();
            Restart();
            object parameters = null;
            object ownerData = null;
            // For AS_Execute only the exception type is checked, not its message.
            Assert.Throws<COMException>(() => appServer.AS_Execute("Empleados", "DELETE", ref parameters, ref ownerData));
            Connect();
            Restart();
            // ProgramLogin does not throw after a restart. It returns 1, sets dataOut to 0 and
            // gives a non-empty error.
            Assert.Equal(1, session.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.False(string.IsNullOrEmpty(error));
        }

        /// <summary>
        /// Mono's channels never fault by themselves, so the test faults the channel behind the
        /// proxy as a lost connection would.
        /// </summary>
        [Fact]
        public void Dispose_AbortsAFaultedChannel()
        {
            // The component's channel is a transparent proxy. The real channel is read from the
            // proxy's non-public "channel" field, and CommunicationObject's non-public Fault
            // method is invoked on it. This relies on Mono's internal members.
            RealProxy proxy = RemotingServices.GetRealProxy(Channel());
            object channel = proxy.GetType().GetField("channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy);
            typeof(CommunicationObject).GetMethod("Fault", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(channel, null);
            Assert.Equal(CommunicationState.Faulted, Channel().State);
            sapun.Dispose();
            Assert.Equal(CommunicationState.Closed, Channel().State);
        }

        [Fact]
        public void FailedReLogin_ThrowsTheServersError()
        {
            object dataOut;
            string error;
            session.ProgramLogin(new object[] { "" }, out dataOut, out error);
            Restart();
            int recsOut;
            object parameters = null;
            object ownerData = null;
            Assert.Equal("Login failed: no user given", Assert.Throws<COMException>(() => appServer.AS_GetRecords("Empleados", -1, out recsOut, 0, "", ref parameters, ref ownerData)).Message);
        }
    }
}
