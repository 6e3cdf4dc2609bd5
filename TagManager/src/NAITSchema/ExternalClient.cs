namespace NAITSchema {
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    
    
    /// <summary>
    /// Client of IExternal. There is no configuration file, so the binding is made here: SOAP 1.1
    /// over HTTP, with transport security for an https address and none for an http one.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ExternalClient : System.ServiceModel.ClientBase<IExternal>, IExternal {
        
        public ExternalClient(string remoteAddress) : 
                base(CreateBinding(new System.Uri(remoteAddress)), new EndpointAddress(remoteAddress)) {
        }
        
        private static BasicHttpBinding CreateBinding(System.Uri address) {
            BasicHttpBinding binding = new BasicHttpBinding(
                address.Scheme == System.Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            return binding;
        }
        
        public Message Operation(Message request) {
            return base.Channel.Operation(request);
        }
    }
}
