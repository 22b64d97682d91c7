/*
 * Checks RestHelper against LocalServer. A GET carries its parameters percent-encoded in the query
 * and returns the reply body. A POST answered with status 500 throws WebException.
 */
using System.Collections.Generic;
using System.Net;
using Melraria.Utils.IO;
using Xunit;

namespace Melraria.Tests
{
    public class RestTests
    {
        [Fact]
        public void GetSendsTheParametersAndReturnsTheReply()
        {
            string result;
            using (var server = new LocalServer(reply: "pong"))
            {
                result = RestHelper.SendGetRequest(server.Url + "ping", new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("a", "1 & c=3#"),
                    new KeyValuePair<string, string>("b", "2")
                });
                Assert.Equal("GET", server.Method);
                // Space, &, = and # are escaped, so "1 & c=3#" stays the single value of a instead
                // of adding a parameter c or starting a fragment.
                Assert.Equal("?a=1%20%26%20c%3D3%23&b=2", server.Query);
            }
            Assert.Equal("pong", result);
        }

        [Fact]
        public void AnErrorStatusThrows()
        {
            using (var server = new LocalServer(HttpStatusCode.InternalServerError))
                Assert.Throws<WebException>(() => RestHelper.SendPostRequest(server.Url, "{}"));
        }
    }
}
