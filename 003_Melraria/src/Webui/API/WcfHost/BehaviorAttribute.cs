/*
 * A WCF behavior that can be used as an attribute. When applied to a service endpoint, it adds a
 * MessageInspector built from that endpoint to the dispatch runtime, so each request received and
 * each reply sent on that endpoint is handed to it. The other endpoint and operation hooks,
 * including the client-side ones, do nothing.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Melraria.Webui.API.WcfHost
{
    public class BehaviorAttribute : Attribute, IEndpointBehavior, IOperationBehavior
    {
        public void Validate(ServiceEndpoint endpoint)
        {}    
            
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // WCF calls this for each endpoint the behavior is attached to while the host opens,
            // so each endpoint gets its own inspector instance.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new MessageInspector(endpoint));
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        { }

        public void Validate(OperationDescription operationDescription)
        { }

        /// <summary>
        /// The operation-level hooks are empty, so putting this attribute on an operation adds
        /// nothing; the inspector comes only through the endpoint behavior.
        /// </summary>
        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        { }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        { }
    }
}
