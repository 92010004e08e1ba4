/*
 * Runs KNmPcerd, the COM-facing client, against the in-memory stub server hosted in this test
 * process, both through its own methods and through Midas.IAppServer. A class fixture opens one
 * host on port 8091 for all tests, and each test logs in its own KNmPcerd through Login, so every
 * call goes over net.tcp to a new server session. The stub's provider table is static, so all
 * sessions share it and it outlives a host being closed and reopened; each test therefore writes
 * only provider names that no other test uses. The server's Console output also lands in this
 * process, and one test captures it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPcerdBD;
using Xunit;

namespace KNmPcerdBD.Tests
{
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Kept apart from the 8092 used by ALostSessionLogsInAgainAndRetries, so closing that host
        /// leaves this one running.
        /// </summary>
        public const string Port = "8091";
        /// <summary>
        /// Opened when xUnit builds the fixture, before the first test of the class, and closed
        /// once in Dispose after the last.
        /// </summary>
        readonly ServiceHost host = KactusServer.Program.Open(Port);

        public void Dispose()
        {
            host.Close();
        }
    }

    public class KNmPcerdTests : IClassFixture<ServerFixture>
    {
        static KNmPcerd Login(string port, string user)
        {
            KNmPcerd kactus = new KNmPcerd();
            kactus.Set_Appserver("localhost", port);
            object dataOut;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error));
            return kactus;
        }

        [Fact]
        public void ProgramLoginAcceptsAUserAndRefusesAnEmptyOne()
        {
            KNmPcerd kactus = new KNmPcerd();
            kactus.Set_Appserver("localhost", ServerFixture.Port);
            object dataOut;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            // An empty user name makes the stub answer 1 with an error naming the user, and the
            // test expects KNmPcerd to pass both through.
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Contains("Usuario", error);
            kactus.Dispose();
        }

        [Fact]
        public void ProviderDataIsWrittenAndReadBack()
        {
            Midas.IAppServer appServer = Login(ServerFixture.Port, "ana");
            int errorCount, recsOut;
            // ownerData and param are ref arguments reused by the calls below, so param is reset
            // before a read whose effect on it is checked.
            object ownerData = null, param = DBNull.Value;
            // The stub returns null from AS_ApplyUpdates, and the test expects KNmPcerd to hand it
            // back as DBNull.Value.
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Cargos", "1;Gerente", 0, out errorCount, ref ownerData));
            appServer.AS_ApplyUpdates("Cargos", "2;Auxiliar", 0, out errorCount, ref ownerData);
            // Count 1 makes the stub Take(1) of the two stored records, giving only the first one
            // and recsOut 1.
            Assert.Equal("1;Gerente", appServer.AS_GetRecords("Cargos", 1, out recsOut, 0, "", ref param, ref ownerData));
            Assert.Equal(1, recsOut);
            // Reset because the previous call may have changed param, which the next assertion
            // expects to come back as an empty string.
            param = DBNull.Value;
            // Count -1 takes every record, joined with newlines in insertion order.
            Assert.Equal("1;Gerente\n2;Auxiliar", appServer.AS_GetRecords("Cargos", -1, out recsOut, 0, null, ref param, ref ownerData));
            Assert.Equal("", param);
            // Contains rather than equality, since the static provider table can also hold
            // providers written by other tests.
            Assert.Contains("Cargos", ((string)appServer.AS_GetProviderNames()).Split(','));
            // Row 1 is a zero-based index into the stored records, so it picks the second one.
            Assert.Equal("2;Auxiliar", appServer.AS_RowRequest("Cargos", 1, 0, ref ownerData));
            param = "fecha=2026";
            // AS_Execute stores param as the provider's Params, which AS_GetParams then returns;
            // the stub ignores the command text.
            appServer.AS_Execute("Cargos", "UPDATE", ref param, ref ownerData);
            Assert.Equal("fecha=2026", appServer.AS_GetParams("Cargos", ref ownerData));
            // The stub answers with the length of the array it receives, so 1 means the lone
            // DBNull reached it as a one-element array.
            Assert.Equal(1, appServer.AS_DataRequest("Cargos", DBNull.Value));
        }

        [Fact]
        public void AServerFaultReachesTheCallerAsCOMException()
        {
            Midas.IAppServer appServer = Login(ServerFixture.Port, "ana");
            int recsOut;
            object ownerData = null, param = DBNull.Value;
            // NoExiste is never written, so the stub throws a FaultException naming it, which the
            // test expects to surface as a COMException carrying that text.
            COMException ex = Assert.Throws<COMException>(() => appServer.AS_GetRecords("NoExiste", -1, out recsOut, 0, "", ref param, ref ownerData));
            Assert.Contains("No existe el proveedor NoExiste", ex.Message);
        }

        [Fact]
        public void GenericReversesItsInputAndTakesDBNull()
        {
            KNmPcerd kactus = Login(ServerFixture.Port, "ana");
            object dataOut;
            // The stub returns the input's length and the same items in reverse order.
            Assert.Equal(3, kactus.Generic(new object[] { "a", 2, "c" }, out dataOut));
            Assert.Equal(new object[] { "c", 2, "a" }, (object[])dataOut);
            // As with AS_DataRequest, a lone DBNull is expected to arrive as a one-element array,
            // so the length is 1.
            Assert.Equal(1, kactus.Generic(DBNull.Value, out dataOut));
        }

        [Fact]
        public void EjecutarSQLRunsForTheAssignedCompany()
        {
            KNmPcerd kactus = Login(ServerFixture.Port, "ana");
            // The company is kept on this session only, so it must be set after login on the same
            // KNmPcerd for EjecutarSQL to see it.
            kactus.AsignaEmpresa(new object[] { "EMP01" });
            object dataOut;
            string error;
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // The stub echoes user, company and statement, which shows the session kept both
            // values.
            Assert.Equal(new object[] { "ana", "EMP01", "SELECT 1" }, (object[])dataOut);
            // An empty statement makes the stub return 1 with a non-empty error.
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ServerCallsAnswerFromWhatWasSent()
        {
            KNmPcerd kactus = Login(ServerFixture.Port, "luis");
            // Server and test read the same clock, so the one-minute margin on each side only
            // allows for call time.
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            object dataOut;
            kactus.BuscarPathProgramaArreglo(new object[] { "NmNomina", "NmPagos" }, "/p", "U", "luis", out dataOut);
            // The stub appends ".exe " and the parameters to each program name and ignores the
            // user type and code.
            Assert.Equal(new object[] { "NmNomina.exe /p", "NmPagos.exe /p" }, (object[])dataOut);
            Assert.Equal(2, kactus.GenerarRMT(new object[] { "a", "b" }));
            // The stub writes ActualizarSalidas to Console, and since the server runs in this
            // process, redirecting Console.Out captures it; finally restores the console even if
            // the call throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                kactus.ActualizarSalidas("NmNomina");
            }
            finally
            {
                Console.SetOut(console);
            }
            // luis appears because the session stored that name at login.
            Assert.Contains("ActualizarSalidas luis NmNomina", output.ToString());
        }

        [Fact]
        public void ALostSessionLogsInAgainAndRetries()
        {
            // Its own host on its own port, since this test closes and reopens it.
            const string port = "8092";
            ServiceHost host = KactusServer.Program.Open(port);
            Midas.IAppServer appServer = Login(port, "pedro");
            KNmPcerd kactus = (KNmPcerd)appServer;
            int errorCount, recsOut;
            object ownerData = null, param = DBNull.Value, dataOut;
            string error;
            appServer.AS_ApplyUpdates("Turnos", "1;Noche", 0, out errorCount, ref ownerData);

            // Restarting the host drops the server session and its logged-in user but not the
            // static records, so the read below passes only if KNmPcerd reconnects and the row is
            // still there.
            host.Close();
            host = KactusServer.Program.Open(port);
            Assert.Equal("1;Noche", appServer.AS_GetRecords("Turnos", -1, out recsOut, 0, "", ref param, ref ownerData));

            // A second restart before a session-bound call: EjecutarSQL echoes the user, so pedro
            // at index 0 shows KNmPcerd logged in again with the saved credentials.
            host.Close();
            host = KactusServer.Program.Open(port);
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("pedro", ((object[])dataOut)[0]);
            // With no host listening, a new login is expected to return 1 with an error instead of
            // throwing.
            host.Close();
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "pedro", "clave" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ACallAfterDisposeThrowsCOMException()
        {
            KNmPcerd kactus = Login(ServerFixture.Port, "ana");
            kactus.Dispose();
            // Any call after Dispose is expected to throw a COMException.
            Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
        }
    }
}
