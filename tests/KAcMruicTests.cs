/*
 * Runs the KAcMruic client against the AppServer host opened in this process over net.tcp. The
 * Servidor fixture picks a free loopback port, opens one host for the whole class and closes it at
 * the end. Each test makes its own client with Cliente, or with Conectar when it needs a logged-in
 * session. Values are checked against what the server derives from each call's input. Void calls
 * are checked through the static log KAcMruicWCF.Llamadas, which every host in the process shares
 * and which only grows.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KAcMruicBD;
using Xunit;

namespace KAcMruicBD.Tests {
    /// <summary>
    /// xUnit creates one of these for the whole KAcMruicTests class and disposes it at the end, so
    /// tests share one host unless they build their own Servidor.
    /// </summary>
    public class Servidor : IDisposable {
        /// <summary>
        /// The initializer runs before the constructor body, so Iniciar gets the chosen port;
        /// Reiniciar reuses it, so existing clients keep their address.
        /// </summary>
        public readonly int Puerto = PuertoLibre();
        /// <summary>
        /// Not readonly, because Reiniciar swaps in a freshly opened host.
        /// </summary>
        public ServiceHost Host;

        public Servidor() {
            Host = AppServer.Program.Iniciar(Puerto);
        }

        /// <summary>
        /// Binding to port 0 lets the system assign a free loopback port; the listener is stopped
        /// at once so the host can bind that number.
        /// </summary>
        public static int PuertoLibre() {
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            var puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto;
        }

        /// <summary>
        /// Points a new client at this host without logging in, for tests that check login itself
        /// or calls made before it.
        /// </summary>
        public KAcMruic Cliente() {
            var cliente = new KAcMruic();
            cliente.Set_Appserver("localhost", Puerto.ToString());
            return cliente;
        }

        /// <summary>
        /// Asserts login code 0, so a failed login stops the test here. Reconexion passes its own
        /// user so that its ProgramLogin entries in the shared log can be counted apart.
        /// </summary>
        public KAcMruic Conectar(string usuario = "usuario") {
            var cliente = Cliente();
            object salida;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { usuario, "clave" }, out salida, out error));
            return cliente;
        }

        /// <summary>
        /// The new host on the same port starts with new per-session service objects, so no earlier
        /// session is logged in there.
        /// </summary>
        public void Reiniciar() {
            Host.Close();
            Host = AppServer.Program.Iniciar(Puerto);
        }

        public void Dispose() {
            Host.Close();
        }
    }

    public class KAcMruicTests : IClassFixture<Servidor> {
        private readonly Servidor servidor;

        public KAcMruicTests(Servidor servidor) {
            this.servidor = servidor;
        }

        /// <summary>
        /// Matches an exact rendered call under the same lock the server takes while adding, since
        /// calls may be logged from other threads; arrays render in brackets, as in Generic([g1,
        /// g2]).
        /// </summary>
        private static bool Recibida(string llamada) {
            lock (AppServer.KAcMruicWCF.Llamadas) {
                return AppServer.KAcMruicWCF.Llamadas.Contains(llamada);
            }
        }

        /// <summary>
        /// Uses a client that is not logged in, because login is the call under test; an empty
        /// first element makes the server answer 1 with Usuario requerido.
        /// </summary>
        [Fact]
        public void ProgramLogin_DevuelveLosDatosOElError() {
            using (var cliente = servidor.Cliente()) {
                object salida;
                string error;
                Assert.Equal(0, cliente.ProgramLogin(new object[] { "usuario", "clave" }, out salida, out error));
                Assert.Equal(new object[] { "usuario", "clave" }, (object[])salida);
                Assert.Equal(1, cliente.ProgramLogin(new object[] { "", "clave" }, out salida, out error));
                Assert.Equal("Usuario requerido", error);
            }
        }

        /// <summary>
        /// The server joins provider, command and parameters with | and sets RecsOut to Count, so 5
        /// comes back; Params is expected back as an empty string, not the array sent.
        /// </summary>
        [Fact]
        public void AS_GetRecords_EnviaLaConsultaYDevuelveLosDatos() {
            using (var cliente = servidor.Conectar()) {
                object parametros = new object[] { "a", "b" };
                object dueno = "dueño";
                int registros;
                var datos = cliente.AS_GetRecords("Empleados", 5, out registros, 0, "SELECT *", ref parametros, ref dueno);
                Assert.Equal("Empleados|SELECT *|a,b", datos);
                Assert.Equal(5, registros);
                Assert.Equal("", parametros);
            }
        }

        /// <summary>
        /// The server returns null and copies Delta into OwnerData; the test expects that null to
        /// reach the caller as DBNull.Value.
        /// </summary>
        [Fact]
        public void AS_ApplyUpdates_EnviaElDelta() {
            using (var cliente = servidor.Conectar()) {
                var delta = new byte[] { 1, 2, 3 };
                object dueno = null;
                int errores;
                Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Empleados", delta, -1, out errores, ref dueno));
                Assert.Equal(0, errores);
                Assert.Equal(delta, dueno);
            }
        }

        [Fact]
        public void AS_DataRequest_EnviaLosDatos() {
            using (var cliente = servidor.Conectar()) {
                Assert.Equal("Empleados|x,y", cliente.AS_DataRequest("Empleados", new object[] { "x", "y" }));
            }
        }

        /// <summary>
        /// Providers are kept per service object, one per session, in first-use order without
        /// repeats, so only this client's Cargos and Empleados appear on the shared host.
        /// </summary>
        [Fact]
        public void AS_GetProviderNames_DevuelveLosProveedoresDeLaSesion() {
            using (var cliente = servidor.Conectar()) {
                object dueno = null;
                cliente.AS_GetParams("Cargos", ref dueno);
                cliente.AS_DataRequest("Empleados", new object[] { "x" });
                Assert.Equal("Cargos,Empleados", cliente.AS_GetProviderNames());
            }
        }

        [Fact]
        public void AS_GetParams_EnviaOwnerData() {
            using (var cliente = servidor.Conectar()) {
                object dueno = "dueño";
                Assert.Equal("Empleados|dueño", cliente.AS_GetParams("Empleados", ref dueno));
            }
        }

        /// <summary>
        /// The server returns Row unchanged and puts RequestType into OwnerData, so 7 comes back by
        /// reference.
        /// </summary>
        [Fact]
        public void AS_RowRequest_DevuelveLaFila() {
            using (var cliente = servidor.Conectar()) {
                var fila = new byte[] { 4, 5 };
                object dueno = null;
                Assert.Equal(fila, cliente.AS_RowRequest("Empleados", fila, 7, ref dueno));
                Assert.Equal(7, dueno);
            }
        }

        /// <summary>
        /// AS_Execute is void, so its result returns only through the ref Params, rewritten as
        /// provider|command|params.
        /// </summary>
        [Fact]
        public void AS_Execute_DevuelveLosParametros() {
            using (var cliente = servidor.Conectar()) {
                object parametros = "p";
                object dueno = null;
                cliente.AS_Execute("Empleados", "UPDATE", ref parametros, ref dueno);
                Assert.Equal("Empleados|UPDATE|p", parametros);
            }
        }

        /// <summary>
        /// Generic answers with the element count and echoes the input; the log check shows both
        /// elements arrived.
        /// </summary>
        [Fact]
        public void Generic_DevuelveLosDatos() {
            using (var cliente = servidor.Conectar()) {
                object salida;
                Assert.Equal(2, cliente.Generic(new object[] { "g1", "g2" }, out salida));
                Assert.Equal(new object[] { "g1", "g2" }, (object[])salida);
                Assert.True(Recibida("Generic([g1, g2])"));
            }
        }

        /// <summary>
        /// Server and test share one clock, so the minute either way only absorbs call delay.
        /// </summary>
        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor() {
            using (var cliente = servidor.Conectar()) {
                Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        /// <summary>
        /// This call is void, so its log entry is the only proof it arrived.
        /// </summary>
        [Fact]
        public void ActualizarSalidas_LlegaAlServidor() {
            using (var cliente = servidor.Conectar()) {
                cliente.ActualizarSalidas("P001");
                Assert.True(Recibida("ActualizarSalidas(P001)"));
            }
        }

        /// <summary>
        /// Each program name maps to name.exe followed by the parameter text, in input order.
        /// </summary>
        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnPathPorPrograma() {
            using (var cliente = servidor.Conectar()) {
                object salida;
                cliente.BuscarPathProgramaArreglo(new object[] { "nomina", "contab" }, "-x", "A", "U1", out salida);
                Assert.Equal(new object[] { "nomina.exe -x", "contab.exe -x" }, (object[])salida);
            }
        }

        [Fact]
        public void GenerarRMT_DevuelveElResultado() {
            using (var cliente = servidor.Conectar()) {
                Assert.Equal(3, cliente.GenerarRMT(new object[] { "r1", "r2", "r3" }));
                Assert.True(Recibida("GenerarRMT([r1, r2, r3])"));
            }
        }

        [Fact]
        public void AsignaEmpresa_LlegaAlServidor() {
            using (var cliente = servidor.Conectar()) {
                cliente.AsignaEmpresa(new object[] { "EMP01" });
                Assert.True(Recibida("AsignaEmpresa([EMP01])"));
            }
        }

        /// <summary>
        /// The input is echoed on success; an empty first element gives code 1 and Sentencia vacía.
        /// </summary>
        [Fact]
        public void EjecutarSQL_DevuelveLosDatosOElError() {
            using (var cliente = servidor.Conectar()) {
                object salida;
                string error;
                Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1", "x" }, out salida, out error));
                Assert.Equal(new object[] { "SELECT 1", "x" }, (object[])salida);
                Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out salida, out error));
                Assert.Equal("Sentencia vacía", error);
            }
        }

        /// <summary>
        /// There is no using block because the client is disposed by hand before the call that must
        /// fail.
        /// </summary>
        [Fact]
        public void Dispose_CierraElCanal() {
            var cliente = servidor.Conectar();
            cliente.Dispose();
            object salida;
            Assert.Throws<COMException>(() => cliente.Generic(new object[] { "a" }, out salida));
        }

        /// <summary>
        /// Before ProgramLogin, the server logs the call and then throws a FaultException saying
        /// Sesión no iniciada; the test expects it as a COMException with that text.
        /// </summary>
        [Fact]
        public void SinProgramLogin_LaFallaLlegaComoCOMException() {
            using (var cliente = servidor.Cliente()) {
                object salida;
                string error;
                var e = Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
                Assert.Contains("Sesión no iniciada", e.Message);
            }
        }

        /// <summary>
        /// The log entry shows that the null CommandText arrived as empty text, the DBNull Params
        /// as an empty array and OwnerData still null, so the server returns Nulos||. Generic
        /// answering 1 with { "" } shows that a DBNull input arrived as a one-element array holding
        /// empty text.
        /// </summary>
        [Fact]
        public void DBNullYCommandTextNulo_LleganComoTextoVacio() {
            using (var cliente = servidor.Conectar()) {
                object parametros = DBNull.Value;
                object dueno = null;
                int registros;
                Assert.Equal("Nulos||", cliente.AS_GetRecords("Nulos", 1, out registros, 0, null, ref parametros, ref dueno));
                Assert.True(Recibida("AS_GetRecords(Nulos, 1, 0, , [], null)"));
                Assert.Equal("Empleados|", cliente.AS_DataRequest("Empleados", DBNull.Value));
                object salida;
                Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
                Assert.Equal(new object[] { "" }, (object[])salida);
            }
        }

        /// <summary>
        /// A private Servidor keeps the restart away from the shared host. A count of 2 means the
        /// first login plus one that the client made on its own before AS_GetRecords succeeded.
        /// </summary>
        [Fact]
        public void Reconexion_VuelveAIniciarSesionYResponde() {
            using (var propio = new Servidor())
            using (var cliente = propio.Conectar("reconecta")) {
                propio.Reiniciar();
                object parametros = new object[] { "a" };
                object dueno = null;
                int registros;
                Assert.Equal("Empleados|SELECT *|a", cliente.AS_GetRecords("Empleados", 1, out registros, 0, "SELECT *", ref parametros, ref dueno));
                lock (AppServer.KAcMruicWCF.Llamadas) {
                    Assert.Equal(2, AppServer.KAcMruicWCF.Llamadas.Count(llamada => llamada == "ProgramLogin([reconecta, clave])"));
                }
            }
        }

        /// <summary>
        /// After the same restart, Generic is expected to fail with the inactivity-timeout text
        /// instead of logging in again.
        /// </summary>
        [Fact]
        public void TrasReiniciarElServidor_GenericSinReconexionFalla() {
            using (var propio = new Servidor())
            using (var cliente = propio.Conectar()) {
                propio.Reiniciar();
                object salida;
                var e = Assert.Throws<COMException>(() => cliente.Generic(new object[] { "a" }, out salida));
                Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            }
        }
    }
}
