/*
 * Carries the outcome of one HttpRAPIClient call: the status code, the body text or error message,
 * any caught exception, and cookies flattened into a name-to-value map.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace GaldeNix.http
{
    public class HttpRAPIResponse
    {
        public int Code { get; private set; }
        public string Content { get; private set; }
        public Exception Exception { get; private set; }
        public IDictionary<string, string> Cookies { get; private set; }

        public HttpRAPIResponse(int code,string content, CookieCollection httpCookies, Exception exc)
        {
            Code = code;
            Content = content;
            Exception = exc;
            Cookies = ParseCookies(httpCookies);
        }

        private IDictionary<string,string> ParseCookies(CookieCollection cookies)
        {
            var ret = new Dictionary<string, string>();
            if (cookies == null)
            {
                return ret;
            }
            for (int i = 0; i < cookies.Count; i++)
            {
                // When two cookies share a name, the later one in the collection overwrites the
                // earlier value, so the map holds one value per name.
                if (ret.ContainsKey(cookies[i].Name))
                {
                    ret[cookies[i].Name] = cookies[i].Value;
                }
                else
                {
                    ret.Add(cookies[i].Name, cookies[i].Value);
                }
            }
            return ret;
        }
    }
}
