using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel of contract T over net.tcp to net.tcp://{valueA}/{valueB}, where valueA is
    /// the server as host:port and valueB the service's name. Each channel is a new server session.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
            // The factory serves only this channel, so closing or aborting the channel releases it.
            ((ICommunicationObject)Channel).Closed += delegate { factory.Abort(); };
        }
    }
}
