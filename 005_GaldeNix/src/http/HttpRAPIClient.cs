/*
 * Sends one HTTP request per DoRequest call through HttpWebRequest and wraps the result in an
 * HttpRAPIResponse. DoRequest turns BaseUrl and Parameters into UrlInUse in path or query form,
 * then builds the request and applies the timeout, proxy, headers, cookies and an optional
 * form-encoded body. Settings on the client persist across calls. A failure with no HTTP response
 * is rethrown, other exceptions become a response carrying the message, and HTTP error statuses
 * come back with their body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Web;

namespace GaldeNix.http
{
    public class HttpRAPIClient
    {
        /// <summary>
        /// Values for ParameterType: SetupUrlParameterFormat checks only for QUERY_PARAMETERS, so
        /// any other non-null value gives the path form.
        /// </summary>
        public static string PATH_PARAMETERS = "REST";
        public static string QUERY_PARAMETERS = "HTTP";
        public static string REQUEST_METHOD_GET = "GET";
        public static string REQUEST_METHOD_POST = "POST";
        public static string REQUEST_METHOD_PUT = "PUT";
        public static string REQUEST_METHOD_DELETE = "DELETE";

        private string method = REQUEST_METHOD_GET;
        private string baseUrl = "http://releaseserver.example";
        private string parameterType = PATH_PARAMETERS; //path
        /// <summary>
        /// In milliseconds, used for both Timeout and ReadWriteTimeout; 3600000 ms is one hour.
        /// </summary>
        private int requestTimeout = 3600000;

        public HttpWebRequest HttpWebRequest { get; private set;}

        public String Method
        {
            get { return method; }
            set {
                method = value;
            }
        }

        public String BaseUrl
        {
            get { return baseUrl; }
            set {
                baseUrl = value;
            }
        }

        public Dictionary<string, string> Headers { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
        /// <summary>
        /// Sent form-encoded in the request body, not in the URL. Entries with null or empty values
        /// are skipped.
        /// </summary>
        public Dictionary<string, string> BodyParameters { get; set; }
        public IDictionary<string, string> Cookies { get; set; }

        public string ParameterType
        {
            get { return parameterType;}
            set {
                parameterType = value;
            }
        }

        public string UrlInUse { get; private set; }

        public string ProxyHost { get; set; }
        public int ProxyPort { get; set; }
        public int RequestTimeout
        {
            get { return requestTimeout; }
            set { requestTimeout = value; }
        }

        /// <summary>
        /// Each entry with a non-empty value becomes key, keyValueSeparator and URL-encoded value,
        /// and the entries are joined by paramSeparator. suffixSeparator goes in front only if at
        /// least one entry is kept. A null uri, or a null or empty map, returns uri unchanged, and
        /// keys are not encoded.
        /// </summary>
        public static string AppendParametersToUrl(string uri, Dictionary<string, string> parameters, String keyValueSeparator, String paramSeparator, string suffixSeparator)
        {
            if (uri == null || parameters == null || parameters.Count <= 0)
            {
                return uri;
            }
            var paramList = new List<String>();
            foreach(var key in parameters.Keys)
            {
               if(!string.IsNullOrEmpty(parameters[key]))
               {
                 paramList.Add(key + keyValueSeparator + HttpUtility.UrlEncode(parameters[key]));
               }
            }
            return uri + ( paramList.Count>0? suffixSeparator+ string.Join(paramSeparator, paramList.ToArray()):string.Empty);
        }

        public static string AppendParametersAsQuery(string uri, Dictionary<string, string> parameters)
        {
            return AppendParametersToUrl(uri, parameters, "=", "&", "?");
        }

        public static string AppendParametersAsPath(string uri, Dictionary<string, string> parameters)
        {
            return AppendParametersToUrl(uri, parameters, "/", "/", string.Empty);
        }

        private void SetupHttpWebRequest()
        {
            HttpWebRequest = WebRequest.Create(UrlInUse) as HttpWebRequest;
            HttpWebRequest.Timeout = requestTimeout;
            HttpWebRequest.ReadWriteTimeout = requestTimeout;
            HttpWebRequest.Method = method;
        }

        private void SetupHttpWebProxy()
        {
            // Without a ProxyHost, the request keeps the default proxy of HttpWebRequest, and
            // ProxyPort is used only together with a host.
            if (HttpWebRequest != null && !string.IsNullOrEmpty(ProxyHost))
            {
                HttpWebRequest.Proxy = new WebProxy(ProxyHost, ProxyPort);
            }
        }

        private void SetupHttpHeaders()
        {
            if (HttpWebRequest != null && Headers != null && Headers.Count > 0)
            {
                foreach (String headername in Headers.Keys)
                {
                    HttpWebRequest.Headers.Add(headername, Headers[headername]);
                }
            }
        }

        private string SetupUrlParameterFormat()
        {
            UrlInUse = baseUrl;
            if (Parameters != null)
            {
                UrlInUse = parameterType.Equals(QUERY_PARAMETERS) ? AppendParametersAsQuery(baseUrl, Parameters) : AppendParametersAsPath(baseUrl, Parameters);
            }
            return UrlInUse;
        }

        private void SetupHttpBody()
        {
            // Called just before GetResponse, after the request's other settings are made.
            if (HttpWebRequest != null && BodyParameters != null && BodyParameters.Count > 0)
            {
                // An empty uri makes AppendParametersToUrl return just the joined pairs, such as
                // "a=1&b=2", with no leading separator.
                byte[] body = Encoding.UTF8.GetBytes(AppendParametersToUrl(string.Empty, BodyParameters, "=", "&", string.Empty));
                HttpWebRequest.ContentType = "application/x-www-form-urlencoded";
                // Both headers are set before GetRequestStream, because HttpWebRequest does not
                // accept header changes once the request stream is open.
                HttpWebRequest.ContentLength = body.Length;
                using (Stream stream = HttpWebRequest.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
        }

        private CookieContainer SetupCookies()
        {
            // A new container is made on each call, so cookies the server sets are only copied
            // into the response; Cookies must be supplied again for the next call.
            var container = new CookieContainer();
            if (HttpWebRequest != null && Cookies != null && Cookies.Count > 0)
            {
                foreach (String cookiename in Cookies.Keys)
                {
                    container.Add(HttpWebRequest.RequestUri, new Cookie(cookiename, Cookies[cookiename]));
                }
            }
            return container;
        }

        public HttpRAPIResponse DoRequest(bool allowAutoRedirect=true)
        {
            // The URL is built first because the request is created from UrlInUse, and cookies
            // follow creation because they are bound to the request URI.
            SetupUrlParameterFormat();
            SetupHttpWebRequest();
            SetupHttpWebProxy();
            SetupHttpHeaders();
            HttpWebResponse httpWebResponse = null;
            CookieContainer container = SetupCookies();


            CookieCollection cookies;

            StreamReader reader;
            try
            {
                HttpWebRequest.CookieContainer = container;
                HttpWebRequest.AllowAutoRedirect = allowAutoRedirect;
                SetupHttpBody();
                // GetResponse throws WebException for HTTP error statuses as well as for network
                // failures, and the catch below tells them apart by whether a response is
                // attached.
                httpWebResponse = HttpWebRequest.GetResponse() as HttpWebResponse;

            }
            catch (System.Net.WebException wEx)
            {
                if (wEx.Response == null)
                {
                    // With no HTTP response, as on a connection failure or timeout, the
                    // WebException goes to the caller; the catch for Exception below does not
                    // receive a rethrow from this block.
                    throw;
                }
                else
                {
                    httpWebResponse = (HttpWebResponse)wEx.Response;
                    //Redirection?
                    if ((int)httpWebResponse.StatusCode >= 300 &&
                        (int)httpWebResponse.StatusCode <= 399 &&
                        httpWebResponse.Headers[HttpResponseHeader.Location] != null)
                    {
                        // On a 3xx with a Location, BaseUrl is replaced for good with the Location
                        // value, and the call is retried with auto-redirect off. Later calls on this
                        // client also use the new URL. The same Parameters are appended again to the
                        // new URL. A 3xx without a Location is returned like other error responses.
                        BaseUrl = httpWebResponse.Headers[HttpResponseHeader.Location];
                        httpWebResponse.Close();
                        return DoRequest(false);
                    }
                }
            }
            catch (Exception e)
            {
                // Other exceptions raised in the try, for example while writing the body, become a
                // response whose content is the exception message, with code 0 when no response
                // was received.
                return new HttpRAPIResponse(httpWebResponse != null ? (int)httpWebResponse.StatusCode : 0, e.Message, null, e);
            }

            // Reads the cookies that the server stored in this call's container for the URI the
            // request was sent to.
            cookies = httpWebResponse != null?container.GetCookies(HttpWebRequest.RequestUri) : null;
            reader = new StreamReader(httpWebResponse != null? httpWebResponse.GetResponseStream() : null,
                Encoding.UTF8);
            // Non-redirect HTTP error responses such as 4xx or 5xx fall through to here, so their
            // body is returned with the error status code and no exception. The response is closed
            // once read.
            using (httpWebResponse)
            using (reader)
            {
                return new HttpRAPIResponse((int)httpWebResponse.StatusCode, reader.ReadToEnd(), cookies, null);
            }
        }
    }
    
}
