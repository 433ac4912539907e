using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the session channel of contract T to the application server at
    /// net.tcp://valueA:valueB/T, where valueA is the host and valueB the port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            Channel = factory.CreateChannel();
        }
    }
}
