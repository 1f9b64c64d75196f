using SoapCore;
using SoapCore.Extensibility;
using SoapCore.ServiceModel;

using System.Linq;
using System.ServiceModel.Channels;
using System.Xml.Linq;

namespace SEFAUtilServer
{
    /// <summary>
    /// Drops the parameters that a WCF client sends as nil from a request, so that they stay null:
    /// SoapCore reads on past a nil array parameter and refuses the whole request.
    /// </summary>
    internal class NilParameterInspector : IMessageInspector2
    {
        static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public object AfterReceiveRequest(ref Message message, ServiceDescription serviceDescription)
        {
            (message as ParsedMessage)?.GetBodyAsXDocument().Root?.Elements().Elements().Where(e => (bool?)e.Attribute(xsi + "nil") == true).Remove();
            return null;
        }

        public void BeforeSendReply(ref Message reply, ServiceDescription serviceDescription, object correlationState)
        {
        }
    }
}
