using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KAcMruicBD;
using Xunit;

namespace KAcMruicBD.Tests {
    public class Servidor : IDisposable {
        public readonly int Puerto = PuertoLibre();
        public ServiceHost Host;

        public Servidor() {
            Host = AppServer.Program.Iniciar(Puerto);
        }

        public static int PuertoLibre() {
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            var puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto;
        }

        public KAcMruic Conectar(string usuario = "usuario") {
            var cliente = new KAcMruic();
            cliente.Set_Appserver("localhost", Puerto.ToString());
            object salida;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { usuario, "clave" }, out salida, out error));
            return cliente;
        }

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

        private static bool Recibida(string llamada) {
            lock (AppServer.KAcMruicWCF.Llamadas) {
                return AppServer.KAcMruicWCF.Llamadas.Contains(llamada);
            }
        }

        [Fact]
        public void ProgramLogin_DevuelveLosDatosOElError() {
            using (var cliente = new KAcMruic()) {
                cliente.Set_Appserver("localhost", servidor.Puerto.ToString());
                object salida;
                string error;
                Assert.Equal(0, cliente.ProgramLogin(new object[] { "usuario", "clave" }, out salida, out error));
                Assert.Equal(new object[] { "usuario", "clave" }, (object[])salida);
                Assert.Equal(1, cliente.ProgramLogin(new object[] { "", "clave" }, out salida, out error));
                Assert.Equal("Usuario requerido", error);
            }
        }
    }
}
