using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens a session channel of contract T to the Kactus application server
    // at net.tcp://host:port/KNmNovteWCF, with transport security (encrypted, signed, Windows credentials).
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            // The channel opens in the constructor, so a server that is not listening makes it
            // throw.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/KNmNovteWCF"));
            T channel = factory.CreateChannel();
            ((IClientChannel)channel).Open();
            // Callers only ever get the transparent proxy, so every call goes through
            // LostSessionProxy.Invoke.
            Channel = (T)new LostSessionProxy(channel).GetTransparentProxy();
        }

        public T Channel { get; private set; }

        // Mono's net.tcp channel reports a lost connection as IOException or SocketException;
        // its callers know a lost session as CommunicationException, as WCF reports it on .NET Framework.
        private class LostSessionProxy : RealProxy, IRemotingTypeInfo
        {
            private readonly T channel;

            public LostSessionProxy(T channel) : base(typeof(T))
            {
                this.channel = channel;
            }

            public string TypeName { get; set; }

            /// <summary>
            /// Lets the proxy be cast to IClientChannel and to any other type the channel
            /// implements.
            /// </summary>
            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.IsInstanceOfType(channel);
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                try
                {
                    // Out and ref values are written into args, and the ReturnMessage hands them
                    // back to the caller.
                    object result = call.MethodBase.Invoke(channel, args);
                    return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    // The reflection wrapper is dropped so callers catch the service's own
                    // exception type.
                    Exception error = ex.InnerException;
                    if (error is IOException || error is SocketException)
                        error = new CommunicationException(error.Message, error);
                    return new ReturnMessage(error, call);
                }
            }
        }
    }
}
