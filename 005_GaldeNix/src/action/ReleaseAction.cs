using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using GaldeNix.http;
using GaldeNix.data;
using System.Web;

namespace GaldeNix.action
{
    /// <summary>
    /// Base of every request. DoAction runs the steps in a fixed order: headers, SetupParameters,
    /// building the client, sending, parsing, decoding, cookies, EvaluateResponse. Errors are
    /// caught and stored in the status fields; DoAction never throws them.
    /// </summary>
    public abstract class ReleaseAction : IReleaseApiAction
    {

        #region "request headers, query parameters"
        // Request Headers
        public const String REQUESTHEADER_METHOD = "request.method";

        public const String REQUESTHEADER_STATIONAPPID  = "X-ePrint-StationAppID";
        public const String REQUESTHEADER_DEVICEID      = "X-ePrint-DeviceID";
        public const String REQUESTHEADER_STATIONTAG    = "X-ePrint-StationTag";
        public const String REQUESTHEADER_LANGUAGE      = "Accept-Language";
        public const String REQUESTHEADER_VERSION       = "X-ePrint-StationVersion";
        public const String REQUESTHEADER_COOKIE        = "Cookie";
        public const String REQUESTHEADER_RESPONSE_FORMAT = "X-ePrint-Response";

        // Cookies
        public const String COOKIE_DEVICEID     = "ePrintDeviceId";
        public const String COOKIE_STATIONTAG   = "ePrintStationTag";
        public const String COOKIE_OPSESSION    = "ePrintOperatorSession";
        public const String COOKIE_CERTSESSION  = "ePrintCertSession";
        public const String COOKIE_JSESSION     = "JSESSION";
        #endregion

        #region "REQUIRED constant values for this version of the SDK"
        // This version of the SDK supports:
        // - the current base Url
        public const String BASEURL = "https://service-test.release-host.example/release";
        // - three HTTP REST operations
        public const String GETMETHOD = "GET";
        public const String POSTMETHOD = "POST";
        public const String PUTMETHOD = "PUT";
        // - url scoping through the path with 3 token identifiers
        public const String URLSUFFIX_SCOPING = "/appid/{0}/deviceid/{1}/family/{2}";
        #endregion

        #region "optional constant values"

        /* XML response format only option, is the default one anyway */
        public const String RESPONSE_FORMAT_XML = "XML";

        /* JSON response format, optional */
        public const String RESPONSE_FORMAT_JSON = "JSON";
        #endregion

        #region "optional constant parameters"
        public const String PARAM_FAMILY = "family";
        #endregion

        #region "configuration settings"
        /* REST API base url */
        public String BaseUrl { get; set; }

        /* If not empty or null, the web proxy of your LAN, for instance 10.10.250.100 */
        public String WebProxy { get; set; }

        /* If web proxy not empty or null, the port TCP port number of the proxy, like 8080, 3128 */
        private int webProxyPort = 80;
        /// <summary>
        /// Used only when WebProxy is not null or empty; defaults to 80.
        /// </summary>
        public int WebProxyPort { get { return this.webProxyPort; } set { webProxyPort = value; } }
        #endregion

        #region "action variables that can be set prior to the  request"
        /* Http Request method */
        public String HttpRequestMethod { get; private set;}

        /* Suffix of the action Url */
        public String ActionUrlSuffix { get; private set; }

        /* Whether this operation uses url scoping based
         * in StationTag + DeviceId values, plus a mandatory
         * job.family value */
        public Boolean UseUrlScoping { get; set; }

        /// <summary>
        /// PathParametersNames stays null until SetupParameters runs, so reading this before
        /// DoAction has called it throws. Scoping is added only when UseUrlScoping is true and
        /// DeviceId is not null. For example, AppId "A1", DeviceId "D 2" and Family "F" give
        /// "/appid/A1/deviceid/D+2/family/F", because UrlEncode turns a space into "+".
        /// </summary>
        public String ActionUrl { 
            get {
                StringBuilder actionUrl = new StringBuilder();

                //Base url
                actionUrl.Append(this.BaseUrl == null ? BASEURL : this.BaseUrl);

                //Url-based scoping
                actionUrl.Append((DeviceId == null || UseUrlScoping == false) ? String.Empty :
                    String.Format(URLSUFFIX_SCOPING, HttpUtility.UrlEncode(AppId), HttpUtility.UrlEncode(DeviceId), HttpUtility.UrlEncode(Family))
                );

                //Specific url by the action (it may even have parameters in the url path!)
                actionUrl.Append(this.ActionUrlSuffix == null ? String.Empty : this.ActionUrlSuffix);

                //Parameters
                actionUrl.Append(HttpRAPIClient.AppendParametersAsPath(String.Empty, PathParameters));
                

                // The final bells and whistles
                return actionUrl.ToString();
            } 
        }

        /* All the parameter names that must be rendered in the path of the URL, IN ORDER */
        public Dictionary<String, String> PathParameters { 
            // Names that have no value in Parameters are skipped. A name listed twice makes Add
            // throw ArgumentException.
            get {
                Dictionary<String, String> pathParameters = new Dictionary<string,string>();
                foreach (String name in this.PathParametersNames)
                {
                    if (this.Parameters.ContainsKey(name))
                    {
                        pathParameters.Add(name, this.Parameters[name]);
                    }
                }
                return pathParameters;
            } 
        }

        /* All parameters that must be rendered in the query of the URL, not in any order */
        public Dictionary<String, String> QueryParameters
        {
            get
            {
                // Same rules as PathParameters: missing names are skipped and a repeated name
                // throws. This throws while QueryParametersNames is still null.
                Dictionary<String, String> queryParameters = new Dictionary<string, string>();
                foreach (String name in this.QueryParametersNames)
                {
                    if (this.Parameters.ContainsKey(name))
                    {
                        queryParameters.Add(name, this.Parameters[name]);
                    }
                }
                return queryParameters;
            }
        }

        /* All parameters that must be sent form-encoded in the body of the request, not in any order */
        public Dictionary<String, String> BodyParameters
        {
            get
            {
                // BodyParametersNames starts empty in the constructor, so actions that never set
                // it get an empty body set instead of a NullReferenceException.
                Dictionary<String, String> bodyParameters = new Dictionary<string, string>();
                foreach (String name in this.BodyParametersNames)
                {
                    if (this.Parameters.ContainsKey(name))
                    {
                        bodyParameters.Add(name, this.Parameters[name]);
                    }
                }
                return bodyParameters;
            }
        }

        /* All parameters are placed in the path of the request in the given appearance order.
         * This is for actions that use only path parameters (just in a few of them) */
        public Boolean AllParametersInPath { get; set; }

        /** Cookies policy, cookies to send. All properties are stored in the Cookies dictionary */
        /* Station Tag to use in the release transaction in progress */
        public String StationTag { get {return this.getCookie(COOKIE_STATIONTAG); } set { this.setCookie(COOKIE_STATIONTAG, value); } }

        /* Device Id to use in the release transaction in progress */
        public String DeviceId { get { return this.getCookie(COOKIE_DEVICEID); } set { this.setCookie(COOKIE_DEVICEID, value); } }

        /* Operator's session ID to use in the release transaction in progress */
        public String OperatorSessionID { get { return this.getCookie(COOKIE_OPSESSION); } set { this.setCookie(COOKIE_OPSESSION, value); } }

        /* Java server session ID to use in the release transaction in progress */
        public String JSessionID { get { return this.getCookie(COOKIE_JSESSION); } set { this.setCookie(COOKIE_JSESSION, value); } }

        /* Station App ID assigned to the current deployment */
        public String AppId { get; set;  }

        /* Two characters language identifier (optional in all request), by RFC 1766 this format: [a-z A-Z ISO 3166 codes ] =  ISO 639:2002 + ISO 3166
            ISO 639:2002  is the language --> http://es.wikipedia.org/wiki/ISO_639-1
            ISO 3166 is the country       --> http://en.wikipedia.org/wiki/ISO_3166-1_alpha-2*/
        public String Culture { get; set;  }

        /* Job family (printer) to use in transactions with NON-deviceid scoping policy*/
        public String Family { get; set;  }

        /* Response format (xml | json) if not present, it is XML */
        public String ResponseFormat { get; set; }
        #endregion

        #region "dictionaries of names/values, this is, maps, cookies and parameters !!!"
        /* Set of key/value headers: it is that way by REQUIRED in HttpRAPIClient */
        public Dictionary<String, String> Headers { get; set; }

        /* Set of all parameters names as keys, values as values */
        public Dictionary<String, String> Parameters { get; set; }

        /* Set of all cookies names as keys, values as values */
        public System.Collections.Generic.IDictionary<String, String> Cookies { get; set; }
        #endregion

        #region "Subclasses must set these actions in the concrete implementation of SetupParameters"
        /* All parameters identifiers of the action, in the required order, to conform to the RESTful interface and the HttpRAPIClient */
        public String[] AllParametersNames { get; protected set; }

        /* The parameters that can be present in the query of the URL */
        public String[] QueryParametersNames { get; protected set; }

        /* Just that subset of parameters that conform the clean path of the action, including id of the job, SessionId, etc. In the required order. */
        public String[] PathParametersNames { get; protected set; }

        /* The parameters that are sent in the body of the request, out of the URL (none unless the action sets them) */
        public String[] BodyParametersNames { get; protected set; }
        #endregion

        #region "Describes the staes and decoding facility"
        /* Describes the level 1 status 
         * Built both from ReceivedReleaseAPIResponse (DECODED in the method DecodeResponseCodes) and ReceivedException */
        public String statusLevel1_HttpCode { get; set; }

        /* Describes the level 2 status 
         * Built both from ReceivedReleaseAPIResponse (DECODED in the method DecodeResponseCodes) and ReceivedException */
        public String statusLevel2_Code { get; set; }

        /* Describes the level 3 status */
        public String statusLevel3_Message { get; set; }

        /* Describes the level 4 status */
        public String statusLevel4_OptMessage { get; set; }
        
        /* Stores the inner RAPI (Remote API ErrorCode) */
        public int ErrorCode { get; set;}
        #endregion
        #region "received response variables, available after http request received"
        /* Received URL queried to the RAPI server, for logging purposes, once query is done */
        public String ReceivedUrlQueried { get; set; }

        /* Received Response from the network, available after HTTP request is done */
        public data.Response ReceivedReleaseAPIResponse { get; private set; }

        /* Raw content to save debug purposes after successful HttpRAPIRequest, right in the parsing process, prior to RAPI Response parsing */
        public String ReceivedRawTextResponse { get; private set; }
        
        /* Exception Received in Http Request (I/O), for debug purposes */
        public Exception ReceivedException { get; private set; }

        /* The set of cookies received with the response */
        public IDictionary<String, String> ReceivedCookies { get; private set; }
        #endregion

        #region "inner methods vs overridable methods in concrete implementations"
        /* Building entry point. Invoked from the constructor of the subclassed action. */
        public ReleaseAction(String reqMethod, String actionSuffix) 
        {
            // Headers, Parameters and Cookies are created here because setMapKeyValue cannot store
            // into a null map.
            this.HttpRequestMethod = reqMethod;
            this.ActionUrlSuffix = actionSuffix;
            this.Headers = new Dictionary<string, string>();
            this.Parameters = new Dictionary<string, string>();
            this.Cookies = new Dictionary<string, string>();
            this.ResponseFormat = RESPONSE_FORMAT_XML;
            this.UseUrlScoping = false;
            this.AllParametersInPath = false;
            // Only some actions assign body names in SetupParameters; this empty default keeps
            // BodyParameters from failing for the others.
            this.BodyParametersNames = new String[] { };
        }
        
        //Calls the abstract method that subclasses must implement. That way, all the work
        //for different methods is finally the same from the DoAction perspective.
        protected abstract void SetupParameters();

        //Do post-processing stuff once decoded
        protected abstract void EvaluateResponse();

        /* Do the actual request. Invokes SetupParameters and EvaluateResponse. */
        public virtual void DoAction()
        {
            // Headers are built first from the Cookies, StationTag, DeviceId, AppId and Culture
            // values set on the instance. SetupParameters must run before InstantiateHttpClient,
            // which reads ActionUrl and QueryParameters.
            try
            {
                /* Setup --for this particular action-- all common and required headers */
                SetupRequiredHeaders();

                /* Invokes the abstract method that sudclasses have to implement */
                SetupParameters();

                /* First, Create the Http Client object */
                HttpRAPIClient httpClient = InstantiateHttpClient();

                /* Then get the response */
                HttpRAPIResponse httpReceivedResponse = httpClient.DoRequest(true);

                // Read after the request, so it holds the url actually used.
                this.ReceivedUrlQueried = httpClient.UrlInUse;
                
                /* Parse the RESTful response into a Response object */
                this.ParseReleaseApiResponse(httpReceivedResponse);

                /* Evaluate the response for this particular action */
                this.EvaluateResponse();

                // The raw content is used again here after EvaluateResponse. A null Content throws
                // at Contains, and the catch then overwrites status levels 3 and 4.
                String send = httpReceivedResponse.Content;
                // Only responses that contain the literal "<directory>" are scanned. Otherwise
                // Partner, StationName, StationTagg and the prices keep their earlier values,
                // which are null on a fresh instance.
                if (send.Contains("<directory>"))
                {
                    ParseOutPartner(send);
                }

            }
            catch (Exception e)
            {
                // Levels 1 and 2 keep whatever DecodeResponseCodes stored, if it ran; levels 3 and
                // 4 are replaced with this exception.
                this.statusLevel3_Message = e.Message;
                this.statusLevel4_OptMessage = e.StackTrace;
            }
        }

        /// <summary>
        /// Plain text scan, not an XML parse. Only the first match of each marker counts, and each
        /// value runs up to the next '&lt;'.
        /// </summary>
        public void ParseOutPartner(String inStr)
        {
            String Partner = "";
            String StationName = "";
            String StationTag = "";
            String PriceBW = "";
            String PriceColor = "";
            
            int indexS = 0;
            int indexE = 0;
            int indexT = 0;
            int indexPB = 0;
            int indexPC = 0;
            int find = 0;

            // Removing "\n" joins the lines. The regex then drops the remaining white space, "\r"
            // included, only where it sits between '>' and '<', so the markers can match.
            String tl = inStr.Replace("\n", "");
            // Only the white space between tags is taken out, so the values keep their spaces.
            tl = System.Text.RegularExpressions.Regex.Replace(tl, @">\s+<", "><");
            try
            {
                indexS = tl.IndexOf("<directory><key>");
                indexE = tl.IndexOf("<station><name>");
                indexT = tl.IndexOf("</name><tag>");
                indexPB = tl.IndexOf("PriceBW\"><value>");
                indexPC = tl.IndexOf("PriceColor\"><value>");

                // Each offset is the length of its marker: "<directory><key>" 16,
                // "<station><name>" 15, "</name><tag>" 12, "PriceBW\"><value>" 16,
                // "PriceColor\"><value>" 19. Changing a marker means changing its offset too.
                if (indexS != -1)
                {
                    Partner = tl.Substring(indexS + 16);
                    find = Partner.IndexOf("<");
                    // If no '<' follows the value, find is -1 and Substring throws. The empty
                    // catch then keeps the fields already read, and the fields not yet reached
                    // stay "" (the prices too, not "0.0").
                    Partner = Partner.Substring(0, find);
                }

                if (indexE != -1)
                {
                    StationName = tl.Substring(indexE + 15);
                    find = StationName.IndexOf("<");
                    StationName = StationName.Substring(0, find);
                }

                if (indexT != -1)
                {
                    StationTag = tl.Substring(indexT + 12);
                    find = StationTag.IndexOf("<");
                    StationTag = StationTag.Substring(0, find);
                }

                if (indexPB != -1)
                {
                    PriceBW = tl.Substring(indexPB + 16);
                    find = PriceBW.IndexOf("<");
                    PriceBW = PriceBW.Substring(0, find);
                }
                else
                {
                    // "0.0" is used only when the price marker is missing entirely.
                    PriceBW = "0.0";
                }

                if (indexPC != -1)
                {
                    PriceColor = tl.Substring(indexPC + 19);
                    find = PriceColor.IndexOf("<");
                    PriceColor = PriceColor.Substring(0, find);
                }
                else
                {
                    PriceColor = "0.0";
                }
            }
            catch
            {
            }

            this.Partner = Partner;
            this.StationName = StationName;
            // This goes to StationTagg, not StationTag, so the station tag cookie of this action
            // is not changed here.
            this.StationTagg = StationTag;
            this.PriceBW = PriceBW;
            this.PriceColor = PriceColor;
        }

        public String Partner { get; set; }
        public String StationName { get; set; }
        public String StationTagg { get; set; }
        public String PriceBW { get; set; }
        public String PriceColor { get; set; }

        /// <summary>
        /// True only when the body was deserialized with header and status present, the HTTP code
        /// is 200 or 201, and the status code is 0. A 200 with a non-zero status code counts as a
        /// failure.
        /// </summary>
        public Boolean IsSuccessfulRequest
        {
            get
            {
                return (this.ReceivedReleaseAPIResponse != null && 
                        this.ReceivedReleaseAPIResponse.Header != null &&
                        this.ReceivedReleaseAPIResponse.Header.Status != null &&
                     (this.ReceivedReleaseAPIResponse.HttpCode == 200 || this.ReceivedReleaseAPIResponse.HttpCode == 201) && 
                     this.ReceivedReleaseAPIResponse.Header.Status.code == 0);
            }
        }

        protected void setHeader(String key, String value) { setMapKeyValue(Headers, key, value); }
        protected void setParameter(String key, String value) { setMapKeyValue(Parameters, key, value); }
        /// <summary>
        /// Returns null for a null or empty key and for a name that was never set.
        /// </summary>
        protected String getParameter(String key) {
            if (!String.IsNullOrEmpty(key) && this.Parameters != null && this.Parameters.ContainsKey(key))
            {
                return this.Parameters[key];
            }
            return null; 
        }
        protected void setCookie(String key, String value) { setMapKeyValue(this.Cookies, key, value); }
        protected String getCookie(String key)
        {
            if (!String.IsNullOrEmpty(key) && this.Cookies != null && this.Cookies.ContainsKey(key))
            {
                return this.Cookies[key];
            }
            return null;
        }

        /// <summary>
        /// A null or empty key, or a null value, is ignored, so assigning null through a property
        /// keeps the old value; an empty string is stored. When map is null, the new dictionary is
        /// local to this call and the value is not kept anywhere.
        /// </summary>
        protected static void setMapKeyValue(IDictionary<String, String> map, String key, String value)
        {
            if (key == null || key.Length <= 0 || value == null) return;

            //Ensure it is not null, though it should have been already initiated.
            if (map == null) map = new Dictionary<string, string>();

            map[key] = value;
        }

        protected void setStationAppIdHeader() { setHeader(REQUESTHEADER_STATIONAPPID, this.AppId); }
        protected void setMethodHeader() { setHeader(REQUESTHEADER_METHOD, this.HttpRequestMethod); }

        /// <summary>
        /// StationTag takes precedence; the device id header is sent only when there is no station
        /// tag. With neither set, no scoping header is added.
        /// </summary>
        protected void setScopingHeader()
        {
            //Make no difference whether we use url or http scoping. All must see a REST service ;-)
            if (!String.IsNullOrEmpty(this.StationTag)) { setStationTagHeader(); }
            else if (!String.IsNullOrEmpty(this.DeviceId)) { setDeviceIdHeader(); }
        }

        protected void setStationTagHeader() { setHeader(REQUESTHEADER_STATIONTAG, this.StationTag); }
        protected void setDeviceIdHeader() { setHeader(REQUESTHEADER_DEVICEID, this.DeviceId); }

        /// <summary>
        /// Pairs are joined as "k1=v1; k2=v2", with the separator only before the second and later
        /// pairs. Keys and values are not encoded. With no cookies, no Cookie header is set, but
        /// one left in Headers by an earlier call stays.
        /// </summary>
        protected void setCookieHeader()
        {
            if (this.Cookies != null && this.Cookies.Count > 0)
            {
                StringBuilder allCookiesStringified = new StringBuilder();
                // Stringify the cookies to send in the well defined cookie format.
                Boolean first = false;
                foreach (KeyValuePair<String, String> pair in this.Cookies)
                {
                    allCookiesStringified.Append(first ? "; " : String.Empty);
                    allCookiesStringified.Append(String.Format("{0}={1}", pair.Key, pair.Value));
                    first = true;
                }
                setHeader(REQUESTHEADER_COOKIE, allCookiesStringified.ToString());
            }
        }
        
        /// <summary>
        /// setHeader drops null values, so a null AppId or ResponseFormat leaves that header out.
        /// </summary>
        protected void SetupRequiredHeaders()
        {
            this.setMethodHeader();
            this.setScopingHeader();
            this.setStationAppIdHeader();
            this.setResponseFormat();
            this.setCookieHeader();
            this.setCultureHeader();
        }
        
        /// <summary>
        /// Unlike setHeader, this writes straight into Headers and creates the dictionary when it
        /// is null.
        /// </summary>
        private void setCultureHeader() {
            if (String.IsNullOrEmpty(this.Culture)) return;

            if (this.Headers != null) this.Headers[REQUESTHEADER_LANGUAGE] = this.Culture;
            else this.Headers = new System.Collections.Generic.Dictionary<string, string>() { { REQUESTHEADER_LANGUAGE, this.Culture } };
        }
        
        private void setResponseFormat() { 
            setHeader(REQUESTHEADER_RESPONSE_FORMAT, this.ResponseFormat); 
        }

        /* Creates the http client for this action */
        protected HttpRAPIClient InstantiateHttpClient() {
            // When AllParametersInPath is true, every entry in Parameters is handed over for the
            // path, including ones outside the query subset. Otherwise only QueryParameters is
            // passed. Body parameters are passed in both cases.
            HttpRAPIClient httpRAPIClient = new HttpRAPIClient() {
                  ParameterType = this.AllParametersInPath ? HttpRAPIClient.PATH_PARAMETERS : HttpRAPIClient.QUERY_PARAMETERS,
                  Method = this.HttpRequestMethod,
                  BaseUrl = this.ActionUrl,
                  Headers = this.Headers,
                  Cookies = this.Cookies,
                  Parameters = this.AllParametersInPath ? this.Parameters : this.QueryParameters,
                  BodyParameters = this.BodyParameters
            };

            // An empty WebProxy is treated the same as null: no proxy is set.
            if (this.WebProxy != null && this.WebProxy.Length > 0)
            {
                httpRAPIClient.ProxyHost = this.WebProxy;
                httpRAPIClient.ProxyPort = this.webProxyPort;
            }
            return httpRAPIClient;
        }

        /// <summary>
        /// A null response throws, and DoAction records that throw in the status fields.
        /// Deserialization runs only when no transport exception came back. A failure to parse
        /// becomes ReceivedException, so DecodeResponseCodes reports it with the raw text.
        /// </summary>
        private void ParseReleaseApiResponse(HttpRAPIResponse httpRAPIResponse)
        {
            if (httpRAPIResponse == null)
            {
                throw new Exception("Nulled HttpRAPIResponse, can't parse and evaluate it.");
            }

            // Assign exception AND raw content. The latter is important
            // to know what did go wrong in a 200/201 XML response that can't be parsed anyway.
            this.ReceivedException = httpRAPIResponse.Exception;
            this.ReceivedRawTextResponse = httpRAPIResponse.Content;
            // Cookies are kept whether or not the response parses.
            this.ReceivedCookies = httpRAPIResponse.Cookies; 

            // If any code received (normal mode, XML || JSON content) with HTTP response that may be erroneous or not
            // Try to parse in any case. Deserialization is just de definitive and unequivocal factor indicating
            // the correctness of the response and the transaction. Error codes 200 or 201 should ever be deserialized!
            if (this.ReceivedException == null)
            {
                try
                {
                    System.Xml.Serialization.XmlSerializer deserializer = new System.Xml.Serialization.XmlSerializer(typeof(data.Response));
                    System.IO.TextReader reader = new System.IO.StringReader(httpRAPIResponse.Content);
                    this.ReceivedReleaseAPIResponse = (data.Response)deserializer.Deserialize(reader);
                    // HttpCode is set only after a successful deserialization.
                    this.ReceivedReleaseAPIResponse.HttpCode = httpRAPIResponse.Code;
                }
                catch (Exception ex)
                {
                    this.ReceivedException = ex;
                }
                    
            }

            // Externally visible (to the sample client) decoded status codes
            this.DecodeResponseCodes();

            // Externally visible members (to the sample client) that store cookies.
            this.ParseCookies();
        }

        /** Parses response cookies */
        private void ParseCookies()
        {
            // Only the station tag, operator session and JSESSION cookies are copied back into the
            // outgoing Cookies, so a reused instance sends them with its next request. Device id
            // and cert session cookies are not copied.
            if (this.ReceivedCookies != null)
            {
                if (this.ReceivedCookies.ContainsKey(COOKIE_STATIONTAG))
                {
                    this.StationTag = this.ReceivedCookies[COOKIE_STATIONTAG];
                }
                if (this.ReceivedCookies.ContainsKey(COOKIE_OPSESSION))
                {
                    this.OperatorSessionID = this.ReceivedCookies[COOKIE_OPSESSION];
                }
                if (this.ReceivedCookies.ContainsKey(COOKIE_JSESSION))
                {
                    this.JSessionID = this.ReceivedCookies[COOKIE_JSESSION];
                }
            }
        }
        
        /// <summary>
        /// Any exception reports HTTP 404 and code 3, whatever the real status was. A response with
        /// no header or status gives -1 for both, which decodes to "Unknown" with empty messages
        /// and ErrorCode -1.
        /// </summary>
        protected void DecodeResponseCodes()
        {
            int rapiCode = -1;
            int httpCode = -1;
            String messageError = "";
            String optionalMessage = "";

            // First: an exception was received...
            if (this.ReceivedException != null)
            {
                /// ... then the status code from Network and response is an exception
                httpCode = 404; //Client side control of the error. Not currently present in network (or never be!)
                rapiCode = 3; //Internal RAPI Server code (For RAPI versions 1.x)
                messageError = this.ReceivedException.Message;
                optionalMessage = this.ReceivedRawTextResponse;
            }
            else if (this.ReceivedReleaseAPIResponse != null && 
                     this.ReceivedReleaseAPIResponse.Header != null && 
                     this.ReceivedReleaseAPIResponse.Header.Status != null)
            {
                /// ... otherwise the status code comes from the received response
                httpCode = this.ReceivedReleaseAPIResponse.HttpCode;
                rapiCode = this.ReceivedReleaseAPIResponse.Header.Status.code;
                messageError = this.ReceivedReleaseAPIResponse.Header.Status.message;
                optionalMessage = this.ReceivedReleaseAPIResponse.Header.Status.optionalmessage;
            }
            
            // Store decoded, human readable, error messages by default. This is for simplicity on the sample.
            this.statusLevel1_HttpCode = decodeHttpCode(httpCode);
            this.statusLevel2_Code = decodeRapiCode(rapiCode);
            this.statusLevel3_Message = messageError;
            this.statusLevel4_OptMessage = optionalMessage;

            //Store the Internal RAPI error code, if given
            this.ErrorCode = rapiCode;
        }

        #region "status codes decoders (iterative, recursive is too much for this amount of options)"
        /* See HTTP Protocol RFC 2616 */
        public static String UNKNOWNSTATUS = "Unknown";
        /// <summary>
        /// Codes not listed give "Unknown". With includeCode, decodeHttpCode(404, true) gives "HTTP
        /// Code 404 :Request of a unknown resource (job or file not found)", with no space after
        /// the colon.
        /// </summary>
        public static String decodeHttpCode(int code, Boolean includeCode = false)
        {
            String decoded = UNKNOWNSTATUS;
            switch (code) 
            {
                case (200):
                    decoded = "Transaction was successful.";
                    break;
                case (201):
                    decoded = "Transaction was successful and requested entity was successfully created.";
                    break;
                case (301):
                    decoded = "Redirection of backend base service URL, with new address at Location: http header. Client is expected to re-do the transaction with the new address and do cache/reuse the new address for further transactions with the backend";
                    break;
                case (400):
                    decoded = "Malformed URL (either URL or get/post parameters are not conformant to API or have invalid values). Envelope header might contain messages stating the nature of error.";
                    break;
                case (401):
                    decoded = "Operator or Station activation required.";
                    break;
                case (403):
                    decoded = "StationTag or Station App ID not authorized, operator login failed, Release session expired, Operator session expired. Envelope header might contain extended information.";
                    break;
                case (404):
                    decoded = "Request of a unknown resource (job or file not found)";
                    break;
                case (405):
                    decoded = "Request of a unknown method (method or transaction does not exist)";
                    break;
                case (500):
                    decoded = "General system error, usually fatal.";
                    break;
                case (501):
                    decoded = "Transaction not implemented. Temporary condition.";
                    break;
                case (503):
                    decoded = "Service is up and running but suspended, not offering any transaction.";
                    break;
            }
            return (includeCode ? String.Format("HTTP Code {0} :", code) : String.Empty) + decoded;
        }

        /// <summary>
        /// Codes not listed give "Unknown"; decodeRapiCode(99, true) gives "RAPI Code 99 :Unknown".
        /// </summary>
        public static String decodeRapiCode(int code, Boolean includeCode = false)
        {
            String decoded = UNKNOWNSTATUS;
            switch (code)
            {
                case (0):
                    decoded = "OK, request was processed with no errors";
                    break;
                case (1):
                    decoded = "Authorization failed – Operator login failed. Check info tags for more details (usually associated with http status 403)";
                    break;
                case (2):
                    decoded = "Release App ID or Station ID not authorized (blocked due to server restrictions)";
                    break;
                case (3):
                    decoded = "Server error. Check messages for more details (usually associated with http status 500)";
                    break;
                case (4):
                    decoded = "Server is not accepting requests (suspended – usually associated with http status 503)";
                    break;
                case (5):
                    decoded = "Server was discontinued. Check Info tags for more details";
                    break;
                case (6):
                    decoded = "Server timeout (usually associated with http status 503)";
                    break;
                case (7):
                    decoded = "Request is invalid or entity was not found (usually associated with http status 400, 404 or 405)";
                    break;
                case (8):
                    decoded = "Redirection requested. Check info tag for more details (usually associated with http status 301)";
                    break;
                case (9):
                    decoded = "Operation not allowed. Check messages to get more info";
                    break;
                case (10):
                    decoded = "Release session expired.";
                    break;
                case (11):
                    decoded = "Operator session expired – login required";
                    break;
                case (12):
                    decoded = "Station ID requires activation";
                    break;
                case (13):
                    decoded = "Operator login requires activation";
                    break;
                case (14):
                    decoded = "Station ID requires activation confirmation";
                    break;
                case (15):
                    decoded = "Server requires a client certificate";
                    break;
            }

            return (includeCode ? String.Format("RAPI Code {0} :", code) : String.Empty) + decoded;
        }
        #endregion
        #endregion
    }
}
