using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace AppServerBridge.Tests
{
    // Runs the stand-in application server as its own process, as a real one runs.
    public sealed class StandIn : IDisposable
    {
        public readonly int Port;
        private Process process;

        public StandIn()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Start();
        }

        public void Start()
        {
            // AppServer.exe is looked up next to the test assembly and gets the port as its only
            // argument, and its output is redirected so that readiness can be seen.
            process = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe"), Port.ToString())
                { UseShellExecute = false, RedirectStandardOutput = true });
            ManualResetEvent listening = new ManualResetEvent(false);
            process.OutputDataReceived += (sender, e) => listening.Set();
            // Reading begins only here, after the handler is attached, so the first line can't be
            // missed.
            process.BeginOutputReadLine();
            Assert.True(listening.WaitOne(30000));
        }

        public void Stop()
        {
            process.Kill();
            // Waits until the killed process has exited before a later Start launches another one
            // on the same port.
            process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
        }
    }

    public class KNmNovteTests : IClassFixture<StandIn>
    {
        private readonly StandIn standIn;

        public KNmNovteTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        private static KNmNovte Connect(StandIn standIn)
        {
            KNmNovte server = new KNmNovte();
            server.Set_Appserver("localhost", standIn.Port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            return server;
        }

        [Fact]
        public void LogsInAndRefusesAnEmptyUser()
        {
            KNmNovte server = new KNmNovte();
            server.Set_Appserver("localhost", standIn.Port.ToString());
            object dataOut;
            string error;
            Assert.Equal(1, server.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("Usuario o clave no validos", error);
            // The same object can log in after a refused attempt, and dataOut carries the user
            // name back as its first element.
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal("ana", ((object[])dataOut)[0]);
        }

        [Fact]
        public void CallsBeforeLoginReachTheHostAsComException()
        {
            KNmNovte server = new KNmNovte();
            server.Set_Appserver("localhost", standIn.Port.ToString());
            Assert.Contains("Sesion sin ingreso: ActualizarSalidas", Assert.Throws<COMException>(() => server.ActualizarSalidas("P01")).Message);
            Assert.Contains("Sesion sin ingreso: AsignaEmpresa", Assert.Throws<COMException>(() => server.AsignaEmpresa(new object[] { 1 })).Message);
        }

        [Fact]
        public void AppliesUpdatesThenListsAndFetchesThem()
        {
            KNmNovte server = Connect(standIn);
            int errorCount, recsOut;
            object ownerData = null;
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("EMPLEADOS", new byte[] { 1, 2, 3 }, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("EMPLEADOS", ownerData);
            Assert.Contains("EMPLEADOS", (string)server.AS_GetProviderNames());
            // Fetches once with DBNull.Value and once with the single value 7 as parameters, and
            // each time expects the stored bytes back and parameters turned into an empty string.
            foreach (object single in new object[] { DBNull.Value, 7 })
            {
                object parameters = single;
                Assert.Equal(new byte[] { 1, 2, 3 }, server.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal("", parameters);
            }
        }

        [Fact]
        public void UnknownProviderReachesTheHostAsComException()
        {
            KNmNovte server = Connect(standIn);
            int recsOut;
            object parameters = new object[] { 1 }, ownerData = null;
            COMException ex = Assert.Throws<COMException>(() => server.AS_GetRecords("NINGUNO", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Contains("Proveedor sin datos: NINGUNO", ex.Message);
        }

        [Fact]
        public void ForwardsProviderRequests()
        {
            KNmNovte server = Connect(standIn);
            object ownerData = null, parameters = null;
            Assert.Equal("CARGOS", server.AS_GetParams("CARGOS", ref ownerData));
            Assert.Equal(1, server.AS_DataRequest("CARGOS", DBNull.Value));
            Assert.Equal(2, server.AS_DataRequest("CARGOS", new object[] { "a", 5 }));
            Assert.Equal("fila", server.AS_RowRequest("CARGOS", "fila", 3, ref ownerData));
            Assert.Equal(3, ownerData);
            server.AS_Execute("CARGOS", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("DELETE", parameters);
        }

        [Fact]
        public void ForwardsKactusCalls()
        {
            KNmNovte server = Connect(standIn);
            object dataOut;
            string error;
            // Generic echoes its input and returns its length, so DBNull.Value is expected to
            // count as one element and to come back as {""}.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.True((DateTime.Now - server.BuscarFechaServidor()).Duration() < TimeSpan.FromMinutes(1));
            server.ActualizarSalidas("P01");
            server.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "P01", "P02" }, dataOut);
            Assert.Equal(2, server.GenerarRMT(new object[] { 2026, 12 }));
            server.AsignaEmpresa(new object[] { 1 });
            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, dataOut);
            Assert.Equal(1, server.ValidarNivelEndeudamiento(new object[] { 1500.5 }, out dataOut));
            Assert.Equal(new object[] { 1500.5 }, dataOut);
        }

        [Fact]
        public void ReconnectsAndLogsInAgainAfterTheSessionIsLost()
        {
            // Its own stand-in: Mono's service host can drop a connection that comes right after two sessions close.
            using (StandIn ownStandIn = new StandIn())
            {
                KNmNovte server = Connect(ownStandIn);
                KNmNovte other = Connect(ownStandIn);
                ownStandIn.Stop();
                object dataOut;
                string error;
                Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
                Assert.NotEmpty(error);
                ownStandIn.Start();

                Assert.Throws<COMException>(() => other.Generic(new object[] { 1 }, out dataOut));
                Assert.IsType<string>(server.AS_GetProviderNames());
                Assert.Equal(1, other.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                other.Dispose();
                server.Dispose();
                // Once disposed, the client is expected to fail with COMException rather than
                // reconnect.
                Assert.Throws<COMException>(() => server.Generic(new object[] { 1 }, out dataOut));
            }
        }
    }
}
