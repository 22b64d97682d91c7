using System;
using System.Net.Mail;

namespace Melraria.Utils
{
  /// <summary>
  /// Contains helper methods for URL processing.
  /// </summary>
  public static class UrlHelper
  {
    /// <summary>
    /// Checks whether the two URLs are equal, treating missing "http://" or "https://" and "www." as equal.
    /// </summary>
    public static bool FuzzyEqual(string url1, string url2)
    {
      // Stays 1 when url1 is null or empty or url2 is null, so such a call returns false.
      int result = 1;
      if (!String.IsNullOrEmpty(url1) && url2 != null)
      {
        // Special case: about:blank
        if (url1.Trim() == "about:blank" || url2.Trim() == "about:blank")
        {
          // Compared exactly, untrimmed, so " about:blank" and "about:blank" are not equal here.
          return url1 == url2;
        }
        Uri one = new Uri(EnsureProtocol(url1));
        Uri two = new Uri(EnsureProtocol(url2));
        result = Uri.Compare(one, two, UriComponents.AbsoluteUri, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase);
      }
      return result == 0;
    }

    public static string EnsureProtocol(string url)
    {
      string urlToReturn = url.Trim().ToLower();
      if (!urlToReturn.StartsWith("http://") && !urlToReturn.StartsWith("https://"))
      {
        return "http://" + urlToReturn;
      }
      return urlToReturn;
    }

    public static string GetOnlyDomain(string url)
    {
      // The host's second label after a subdomain, else its first: "example" for "example.com" and "http://www.example.com".
      var validDomains = new Uri(EnsureProtocol(url)).Host.Split('.');
      if (validDomains.Length > 1 && !string.IsNullOrEmpty(validDomains[1]))
      {
        return validDomains[validDomains.Length > 2 ? 1 : 0];
      }

      return UrlTrimmer(url);
    }

    public static string UrlTrimmer(string url)
    {
      string trimmedUrl = url.Trim().ToLower();
      Uri uri = new Uri(EnsureProtocol(trimmedUrl));
      string returnUrl = uri.Authority;
      if (returnUrl.StartsWith("www."))
      {
        returnUrl = returnUrl.Substring(4);
      }



      return returnUrl.ToLower();
    }
  }
}
