// Part of the stand-in for the VMS SDK: configuration API items and the server command service proxy.
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace VideoOS.ConfigurationAPI
{
    public class Property
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    public class ConfigurationItem
    {
        public Property[] Properties { get; set; }

        public string Path { get; set; }

        public string ParentPath { get; set; }

        public string ItemType { get; set; }
    }
}

namespace VideoOS.Common.Proxy.Server.WCF
{
    [ServiceContract]
    public interface IServerCommandService
    {
        [OperationContract]
        string GetVersion();
    }

    /// <summary>A proxy over the stand-in's own minimal contract; nothing is ever sent.</summary>
    public class ServerCommandServiceClient : ClientBase<IServerCommandService>
    {
        public ServerCommandServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
    }
}
