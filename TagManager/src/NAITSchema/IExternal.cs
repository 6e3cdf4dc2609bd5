using System.CodeDom.Compiler;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace NAITSchema
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace="http://AnimalTraceCSI.nait.co.nz/", ConfigurationName="IExternal")]
    public interface IExternal
    {
        [OperationContract(Action="*", ReplyAction="*")]
        Message Operation(Message request);
    }
}
