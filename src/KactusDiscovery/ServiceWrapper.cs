/*
 * Opens a net.tcp WCF channel for contract T with transport security; the service path is T's name
 * minus its first letter, so IKAcMruicWCF gives /KAcMruicWCF.
 */
using System.ServiceModel;

namespace KactusDiscovery {
    public class ServiceWrapper<T> {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto) {
            var servicio = typeof(T).Name.Substring(1);
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + servicio));
            Channel = factory.CreateChannel();
        }
    }
}
