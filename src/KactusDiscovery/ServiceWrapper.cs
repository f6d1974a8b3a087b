using System.ServiceModel;

namespace KactusDiscovery {
    public class ServiceWrapper<T> {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB) {
            var servicio = typeof(T).Name.Substring(1);
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + servicio));
            Channel = factory.CreateChannel();
        }
    }
}
