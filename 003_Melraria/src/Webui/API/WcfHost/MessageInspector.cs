using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Melraria.Webui.API.WcfHost
{
    /// <summary>
    /// The web UI's pages come from another origin and call the endpoint from the browser, so each
    /// reply names the request's Origin in Access-Control-Allow-Origin.
    /// </summary>
    public class MessageInspector : IDispatchMessageInspector
    {
        public MessageInspector(ServiceEndpoint endpoint)
        { }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            object property;
            if (!request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out property))
                return null;

            // The origin travels to BeforeSendReply as the correlation state.
            return ((HttpRequestMessageProperty)property).Headers["Origin"];
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            var origin = correlationState as string;
            if (string.IsNullOrEmpty(origin))
                return;

            object property;
            if (!reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out property))
            {
                property = new HttpResponseMessageProperty();
                reply.Properties.Add(HttpResponseMessageProperty.Name, property);
            }
            ((HttpResponseMessageProperty)property).Headers["Access-Control-Allow-Origin"] = origin;
        }
    }
}
