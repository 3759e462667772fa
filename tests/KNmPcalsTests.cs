using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmPcalsBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in's host in this process on its own port and calls it through
    /// KNmPcals as the MIDAS client does.
    /// </summary>
    public class KNmPcalsTests : IDisposable
    {
        const string Service = "KNmPcalsWCF";
        ServiceHost host;
        /// <summary>
        /// Kept so that OpenHost, DropSessions and the reconnect in the inactivity test reopen the
        /// same address.
        /// </summary>
        int port;

        void OpenHost()
        {
            host = AppServer.Program.Open("localhost:" + port, Service, new[] { "dspEmpleados", "dspCargos" });
        }

        KNmPcals Connect(int port)
        {
            // The port must be set before OpenHost, which builds the address from it.
            this.port = port;
            OpenHost();
            KNmPcals app = new KNmPcals();
            app.Set_Appserver("localhost:" + port, Service);
            return app;
        }

        KNmPcals Login(int port)
        {
            KNmPcals app = Connect(port);
            object data;
            string error;
            Assert.Equal(0, app.ProgramLogin(new object[] { "ana" }, out data, out error));
            return app;
        }

        // Drops every session: the host is aborted and opened again at the same address.
        void DropSessions()
        {
            // Abort ends the host's sessions at once, so the client's open channel stops working
            // while the reopened host accepts new sessions.
            host.Abort();
            OpenHost();
        }

        public void Dispose()
        {
            // Every test calls Connect, so host is set by the time the test's Dispose closes it.
            host.Abort();
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            KNmPcals app = Connect(8611);
            object data;
            string error;
            Assert.Equal(0, app.ProgramLogin(new object[] { "ana" }, out data, out error));
            Assert.Equal(new object[] { "ana" }, data);
            Assert.Equal(1, app.ProgramLogin(new object[] { "" }, out data, out error));
            Assert.Equal("Falta el usuario", error);

            // A login that fails on the way is a failed login.
            DropSessions();
            // The reopened host would accept "ana", so this 1 comes from the dropped channel, not
            // from the server's check.
            Assert.Equal(1, app.ProgramLogin(new object[] { "ana" }, out data, out error));
        }

        [Fact]
        public void MidasDataCallsReachTheServer()
        {
            KNmPcals app = Login(8612);
            int recsOut, errorCount;
            object parameters = DBNull.Value, owner = "o";
            // CommandText null yields the empty middle field. The parameters go out as DBNull and
            // come back as "", while owner "o" comes back unchanged.
            Assert.Equal("dspEmpleados||", app.AS_GetRecords("dspEmpleados", 5, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(5, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal("o", owner);

            byte[] delta = { 1, 2, 3 };
            owner = null;
            Assert.Equal(DBNull.Value, app.AS_ApplyUpdates("dspEmpleados", delta, -1, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
            Assert.Equal(delta, owner);

            Assert.Equal("dspCargos:", app.AS_DataRequest("dspCargos", DBNull.Value));
            Assert.Equal("dspEmpleados,dspCargos", app.AS_GetProviderNames());
            Assert.Equal("dspCargos", app.AS_GetParams("dspCargos", ref owner));
            Assert.Equal(7, app.AS_RowRequest("dspCargos", 7, 1, ref owner));
            app.AS_Execute("dspCargos", "DELETE", ref parameters, ref owner);
            Assert.Equal("DELETE", owner);
        }

        [Fact]
        public void ServerCallsReachTheServer()
        {
            KNmPcals app = Login(8613);
            object data;
            string error;
            Assert.Equal(2, app.Generic(new object[] { "a", 1 }, out data));
            Assert.Equal(new object[] { "a", 1 }, data);
            Assert.Equal(3, app.GenerarRMT(new object[] { 1, 2, 3 }));
            app.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "p", "t", "u", out data);
            Assert.Equal(new object[] { "NM01|p|t|u", "NM02|p|t|u" }, data);
            // Host and client run in one process on one clock, so a minute's margin covers the
            // call's delay.
            Assert.InRange(app.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            TextWriter console = Console.Out;
            StringWriter written = new StringWriter();
            Console.SetOut(written);
            try
            {
                app.ActualizarSalidas("NM0301");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("NM0301", written.ToString());

            app.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(0, app.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            // Shows that the session kept the user from Login and the company just assigned.
            Assert.Equal(new object[] { "ana", "EMP01", "SELECT 1" }, data);
        }

        [Fact]
        public void RetryingCallsLogInAgainAfterTheSessionDrops()
        {
            KNmPcals app = Login(8614);
            app.AsignaEmpresa(new object[] { "EMP01" });
            DropSessions();
            int recsOut;
            object parameters = DBNull.Value, owner = null;
            // The call is expected to succeed after the drop, with "c" as the command text.
            Assert.Equal("dspEmpleados|c|", app.AS_GetRecords("dspEmpleados", 2, out recsOut, 0, "c", ref parameters, ref owner));
            object data;
            string error;
            Assert.Equal(0, app.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
            // The new session knows "ana" again but has an empty company: the user was sent again,
            // but AsignaEmpresa was not.
            Assert.Equal(new object[] { "ana", "", "SELECT 1" }, data);
        }

        [Fact]
        public void CallsAfterDisposeFail()
        {
            KNmPcals app = Login(8615);
            app.Dispose();
            object data;
            COMException e = Assert.Throws<COMException>(() => app.Generic(new object[] { "a" }, out data));
            // After Dispose the call is expected to fail, with a message naming
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", e.Message);
        }

        [Fact]
        public void ServerFaultReachesTheCallerWithItsMessage()
        {
            KNmPcals app = Login(8616);
            object parameters = null, owner = null;
            COMException e = Assert.Throws<COMException>(() => app.AS_Execute("dspCargos", "", ref parameters, ref owner));
            Assert.Equal("Falta el comando", e.Message);
        }

        [Fact]
        public void CallsThatDoNotRetryReportInactivityAfterTheSessionDrops()
        {
            KNmPcals app = Login(8617);
            DropSessions();
            object data;
            COMException e = Assert.Throws<COMException>(() => app.Generic(new object[] { "a" }, out data));
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);

            // The client logs in again, as the message asks. After a timeout the server may
            // already have run a write, so it is not sent again.
            string error;
            int errorCount;
            object owner = null;
            Action[] writes =
            {
                () => app.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error),
                () => app.AS_ApplyUpdates("dspEmpleados", "d", -1, out errorCount, ref owner)
            };
            // Each write gets its own login and drop, so one write's failure cannot decide the
            // next one's check.
            foreach (Action write in writes)
            {
                app.Set_Appserver("localhost:" + port, Service);
                Assert.Equal(0, app.ProgramLogin(new object[] { "ana" }, out data, out error));
                DropSessions();
                e = Assert.Throws<COMException>(write);
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            }
        }

        [Fact]
        public void ReconnectWithoutLoginFailsWithTheServersError()
        {
            KNmPcals app = Connect(8618);
            app.BuscarFechaServidor();
            DropSessions();
            int recsOut;
            object parameters = null, owner = null;
            COMException e = Assert.Throws<COMException>(() => app.AS_GetRecords("dspEmpleados", 2, out recsOut, 0, "c", ref parameters, ref owner));
            Assert.Equal("Falta el usuario", e.Message);
        }

        [Fact]
        public void InputThatIsNotAnArrayFailsTheCast()
        {
            KNmPcals app = Login(8619);
            // GenerarRMT reports the failed cast as a COMException. AS_DataRequest lets the
            // InvalidCastException through as it is.
            COMException e = Assert.Throws<COMException>(() => app.GenerarRMT("a"));
            Assert.Contains("System.InvalidCastException", e.Message);
            Assert.Throws<InvalidCastException>(() => app.AS_DataRequest("dspCargos", "a"));
        }
    }
}
