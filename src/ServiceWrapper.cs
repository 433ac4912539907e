using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the session channel of contract T to the application server at
    /// net.tcp://host:port/T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            Channel = factory.CreateChannel();
        }
    }
}
