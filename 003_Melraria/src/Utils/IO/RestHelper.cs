using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Melraria.Utils.IO
{
  public static class RestHelper
  {
    public static string SendGetRequest(string url, IList<KeyValuePair<string, string>> parameters = null)
    {
      var uri = BuildUri(url, parameters);

      // Send the request.
      var request = (HttpWebRequest)WebRequest.Create(uri);
      request.Method = "GET";
      return ReadResponse(request);
    }

    public static string SendPostRequest(string url, string body)
    {
      var request = (HttpWebRequest)WebRequest.Create(BuildUri(url));
      request.Method = "POST";
      request.ContentType = "application/json";

      // Send the JSON body.
      var data = Encoding.UTF8.GetBytes(body);
      using (var requestStream = request.GetRequestStream())
      {
        requestStream.Write(data, 0, data.Length);
      }
      return ReadResponse(request);
    }

    private static string ReadResponse(HttpWebRequest request)
    {
      // GetResponse throws WebException for most error status codes before the check below is
      // reached.
      using (var response = (HttpWebResponse)request.GetResponse())
      {
        var result = string.Empty;
        // Make sure we received a response.
        if (response.StatusCode != HttpStatusCode.OK)
        {
          var message = string.Format("Request failed. Received HTTP {0}", response.StatusCode);
          throw new ApplicationException(message);
        }

        // Grab the response.
        using (var dataStream = response.GetResponseStream())
        {
          if (dataStream != null)
            using (var reader = new StreamReader(dataStream))
            {
              result = reader.ReadToEnd();
            }
        }

        return result;
      }
    }

    private static Uri BuildUri(string url, IList<KeyValuePair<string, string>> parameters = null)
    {
      // Must be an absolute URI, or the Uri constructor throws.
      var sb = new StringBuilder(url);

      if (parameters != null)
      {
        // A non-null empty list still adds a bare "?".
        sb.Append("?");

        var addDelimeter = false;

        foreach (var param in parameters)
        {
          if (addDelimeter)
          {
            sb.Append("&");
          }
          else
          {
            addDelimeter = true;
          }

          sb.AppendFormat("{0}={1}", Uri.EscapeDataString(param.Key), Uri.EscapeDataString(param.Value ?? string.Empty));
        }
      }

      return new Uri(sb.ToString());
    }
  }
}
