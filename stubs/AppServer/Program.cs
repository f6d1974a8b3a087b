// Stand-in for the Kactus application server: it hosts contract IKAcMruicWCF over net.tcp
// and answers each call from that call's own input. It is no real application server.
using System;
using System.ServiceModel;

namespace AppServer {
    public static class Program {
        public static ServiceHost Iniciar(int puerto) {
            var host = new ServiceHost(typeof(KAcMruicWCF));
            host.AddServiceEndpoint(typeof(KAcMruicBD.ServiceReference.IKAcMruicWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KAcMruicWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args) {
            var puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            var host = Iniciar(puerto);
            Console.WriteLine("Servidor de aplicaciones (stand-in) en net.tcp://localhost:" + puerto + "/KAcMruicWCF; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }
    }
}
