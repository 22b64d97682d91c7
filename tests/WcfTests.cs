/*
 * Hosts a small REST service on a free loopback port with BehaviorAttribute on its endpoint. It
 * checks that each reply's Access-Control-Allow-Origin echoes the request's Origin, and that the
 * header is absent when no Origin is sent.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using Melraria.Webui.API.WcfHost;
using Xunit;

namespace Melraria.Tests
{
    [ServiceContract]
    public interface IPing
    {
        [OperationContract, WebGet(UriTemplate = "ping")]
        string Ping();
    }

    public class Ping : IPing
    {
        string IPing.Ping()
        {
            return "pong";
        }
    }

    public class WcfTests
    {
        /// <summary>
        /// Returns the reply's Access-Control-Allow-Origin header, or null when the reply carries
        /// none.
        /// </summary>
        static string Call(string url, string origin)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            if (origin != null)
                request.Headers["Origin"] = origin;
            using (var response = request.GetResponse())
                return response.Headers["Access-Control-Allow-Origin"];
        }

        [Fact]
        public void RepliesAllowTheRequestsOrigin()
        {
            var address = "http://127.0.0.1:" + LocalServer.FreePort() + "/api";
            var host = new ServiceHost(typeof(Ping), new Uri(address));
            // WebHttpBinding with WebHttpBehavior makes Ping answer a plain GET on /ping, as its
            // UriTemplate gives.
            var endpoint = host.AddServiceEndpoint(typeof(IPing), new WebHttpBinding(), "");
            endpoint.Behaviors.Add(new WebHttpBehavior());
            // The test expects this behavior to attach the inspector that copies the request's
            // Origin into the reply.
            endpoint.Behaviors.Add(new BehaviorAttribute());
            host.Open();
            try
            {
                Assert.Equal("http://pp.browserhelper.example", Call(address + "/ping", "http://pp.browserhelper.example"));
                Assert.Null(Call(address + "/ping", null));
            }
            finally
            {
                // Closed in finally so the port is released even when an assertion fails.
                host.Close();
            }
        }
    }
}
