/*
 * Creates a WCF client channel for contract T at the address with the service name appended
 * directly, over net.tcp with transport security.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string address, string service)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress(address + service));
            Channel = factory.CreateChannel();
        }
    }
}
