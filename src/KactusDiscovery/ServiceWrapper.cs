using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the application server at host and TCP port, on
    /// the endpoint named after T without its leading I.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1)));
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The open channel; it is also an IClientChannel.
        /// </summary>
        public T Channel { get; private set; }
    }
}
