// Stand-in for the release server: serves the REST interface that GaldeNix's actions call, from
// its own data (ServerData), and the document files, thumbnails and terms-of-use pages at the
// URLs it hands out. Replies use the element names of GaldeNix's data classes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace ReleaseServer
{
    public class StandInServer : IDisposable
    {
        public const string CookieDeviceId = "ePrintDeviceId";
        public const string CookieStationTag = "ePrintStationTag";
        public const string CookieOperatorSession = "ePrintOperatorSession";

        private readonly HttpListener listener = new HttpListener();
        private readonly ServerData data;
        private readonly string basePath;
        private readonly object sync = new object();
        private readonly Dictionary<string, OperatorSession> operatorSessions = new Dictionary<string, OperatorSession>();
        private readonly Dictionary<string, ReleaseSession> releaseSessions = new Dictionary<string, ReleaseSession>();

        /// <summary>
        /// Address it listens on, ending with '/', e.g. http://127.0.0.1:5080/release/
        /// </summary>
        public string Prefix { get; private set; }

        public StandInServer(string prefix, string dataFolder)
        {
            Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            basePath = new Uri(Prefix).AbsolutePath;
            data = ServerData.Load(dataFolder);
            listener.Prefixes.Add(Prefix);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); } catch { return; }
                    _ = Task.Run(() => Serve(context));
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Reply reply;
            try
            {
                string[] path = request.Url.AbsolutePath.Substring(basePath.Length)
                    .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(WebUtility.UrlDecode).ToArray();
                lock (sync)
                {
                    reply = Route(request.HttpMethod, path, request, context.Response);
                }
            }
            catch (Exception e)
            {
                reply = Answer(3, "Server error", e.Message);
            }
            Console.WriteLine("{0} {1} -> {2}", request.HttpMethod, request.Url.AbsolutePath, reply.Code);
            context.Response.StatusCode = reply.HttpStatus;
            context.Response.ContentType = reply.ContentType;
            context.Response.ContentLength64 = reply.Body.Length;
            context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The URLs the actions build: BaseUrl + the action's suffix + path parameters as values.
        /// </summary>
        private Reply Route(string method, string[] path, HttpListenerRequest request, HttpListenerResponse response)
        {
            string resource = string.Join("/", path.Take(2));
            string parameter = path.Length > 2 ? path[2] : null;
            switch (method + " " + resource)
            {
                case "PUT auth/station":
                    return Activate(parameter, response);
                case "GET auth/station":
                    return CheckStatus(request, response);
                case "POST auth/station":
                    return Confirm(request, parameter, request.QueryString["text"]);
                case "POST auth/login":
                    // The credentials come form-encoded in the body.
                    NameValueCollection form = FormOf(request);
                    return Login(form["email"], form["password"], response);
                case "POST auth/logout":
                    return Logout(request, request.QueryString["reason"]);
                case "GET job/open":
                    return Open(request, request.QueryString["code"]);
                case "PUT job/report":
                    return Report(request, parameter);
            }
            if (method == "GET" && path.Length == 2 && path[0] == "job")
            {
                return GetSession(request, path[1]);
            }
            if (method == "GET" && path.Length == 3 && path[0] == "file")
            {
                return SessionFile(path[1], path[2]);
            }
            if (method == "GET" && path.Length == 2 && path[0] == "tou")
            {
                Station station = data.Stations.FirstOrDefault(s => s.Partner == path[1]);
                return station == null ? NotFound() : new Reply(200, "text/html; charset=utf-8", File.ReadAllBytes(Path.Combine(data.Folder, station.Tou)));
            }
            return Answer(7, "Unknown request", method + " " + string.Join("/", path));
        }

        #region auth
        /// <summary>
        /// A known activation code activates its station anew; its terms of use are then still to
        /// be accepted (14).
        /// </summary>
        private Reply Activate(string code, HttpListenerResponse response)
        {
            Station station = data.Stations.FirstOrDefault(s => s.Code == code);
            if (station == null)
            {
                return Answer(7, "Unknown activation code", "The activation code appears to be incorrect.");
            }
            station.Activated = true;
            station.Accepted = false;
            response.AppendCookie(new Cookie(CookieDeviceId, NewId()));
            response.AppendCookie(new Cookie(CookieStationTag, station.Tag));
            return Answer(14, "Station activated, the terms of use must be accepted", null, SessionOf(station));
        }

        /// <summary>
        /// By the station tag: none or unknown 12, unless a logged-in operator's session is sent
        /// (0), else 14 or 0 by its terms of use. An operator session that is sent but unknown is
        /// reported expired (7); when none is sent the station gets a fresh one.
        /// </summary>
        private Reply CheckStatus(HttpListenerRequest request, HttpListenerResponse response)
        {
            Station station = StationOf(request);
            if (station == null)
            {
                OperatorSession op = OperatorOf(request);
                return op != null && op.Station == null ? Answer(0, "OK") : Answer(12, "Station requires activation");
            }
            string session = CookieOf(request, CookieOperatorSession);
            if (session != null && !operatorSessions.ContainsKey(session))
            {
                return Answer(7, "Operator session expired");
            }
            if (session == null)
            {
                session = NewId();
                operatorSessions.Add(session, new OperatorSession { Station = station });
                response.AppendCookie(new Cookie(CookieOperatorSession, session));
            }
            return station.Accepted ? Answer(0, "OK", null, SessionOf(station)) : Answer(14, "Station requires activation confirmation", null, SessionOf(station));
        }

        /// <summary>
        /// 1 accepts the terms of use; 0 declines them and the station must be activated again.
        /// </summary>
        private Reply Confirm(HttpListenerRequest request, string accepted, string text)
        {
            Station station = StationOf(request);
            if (station == null)
            {
                return Answer(12, "Station requires activation");
            }
            switch (accepted)
            {
                case "1":
                    station.Accepted = true;
                    return Answer(0, "Terms of use accepted");
                case "0":
                    Console.WriteLine("Station {0} declined the terms of use: {1}", station.Name, text);
                    station.Activated = false;
                    station.Accepted = false;
                    return Answer(0, "Terms of use declined, the station must be activated again");
            }
            return Answer(7, "Invalid acceptance flag", accepted);
        }

        private Reply Login(string email, string password, HttpListenerResponse response)
        {
            Operator op = data.Operators.FirstOrDefault(o => string.Equals(o.Email, email, StringComparison.OrdinalIgnoreCase) && o.Password == password);
            if (op == null)
            {
                return Answer(1, "Operator login failed", "The e-mail or the password is wrong.");
            }
            string session = NewId();
            operatorSessions.Add(session, new OperatorSession { Operator = op.Email });
            response.AppendCookie(new Cookie(CookieOperatorSession, session));
            return Answer(0, "OK");
        }

        private Reply Logout(HttpListenerRequest request, string reason)
        {
            string session = CookieOf(request, CookieOperatorSession);
            if (session == null || !operatorSessions.Remove(session))
            {
                return Answer(11, "Operator session expired");
            }
            Console.WriteLine("Operator session ended, reason {0}", reason ?? "0");
            return Answer(0, "OK");
        }

        /// <summary>
        /// Activated station of the tag cookie, if any
        /// </summary>
        private Station StationOf(HttpListenerRequest request)
        {
            string tag = CookieOf(request, CookieStationTag);
            return data.Stations.FirstOrDefault(s => s.Activated && s.Tag == tag);
        }

        /// <summary>
        /// Known operator session of the cookie, if any
        /// </summary>
        private OperatorSession OperatorOf(HttpListenerRequest request)
        {
            OperatorSession op;
            string session = CookieOf(request, CookieOperatorSession);
            return session != null && operatorSessions.TryGetValue(session, out op) ? op : null;
        }

        /// <summary>
        /// 0 for a logged-in operator's session, or the tag or station session of an activated
        /// station whose terms of use are accepted; 14 while they are not; 2 otherwise.
        /// </summary>
        private int Authorize(HttpListenerRequest request)
        {
            OperatorSession op = OperatorOf(request);
            if (op != null && op.Station == null)
            {
                return 0;
            }
            Station station = StationOf(request) ?? (op != null && op.Station.Activated ? op.Station : null);
            return station == null ? 2 : station.Accepted ? 0 : 14;
        }
        #endregion

        #region job
        private Reply Open(HttpListenerRequest request, string code)
        {
            int authorized = Authorize(request);
            if (authorized != 0)
            {
                return Denied(authorized);
            }
            Release release = data.Releases.FirstOrDefault(r => r.Code == code);
            if (release == null)
            {
                return Answer(7, "Release code not found", "The code appears to be incorrect.");
            }
            ReleaseSession session = new ReleaseSession { Id = NewId(), Release = release, Expires = DateTime.UtcNow.AddMinutes(data.SessionMinutes) };
            releaseSessions.Add(session.Id, session);
            return Answer(0, "OK", null, JobReleaseOf(session));
        }

        private Reply GetSession(HttpListenerRequest request, string id)
        {
            ReleaseSession session;
            return FindSession(request, id, out session) ?? Answer(0, "OK", null, JobReleaseOf(session));
        }

        /// <summary>
        /// printed is "fileid/copiesColour,..."; each file must belong to the session. close "Y"
        /// closes the session.
        /// </summary>
        private Reply Report(HttpListenerRequest request, string id)
        {
            ReleaseSession session;
            Reply error = FindSession(request, id, out session);
            if (error != null)
            {
                return error;
            }
            string printed = request.QueryString["printed"] ?? string.Empty;
            foreach (string entry in printed.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string fileId = entry.Split('/')[0];
                if (!session.Release.Documents.SelectMany(d => d.Files).Any(f => f.Id.ToString() == fileId))
                {
                    return Answer(7, "File not in the release session", entry);
                }
            }
            session.Reports.Add(printed);
            session.Closed = request.QueryString["close"] == "Y";
            Console.WriteLine("Report of session {0}: printed {1}, action {2}, note {3}, close {4}", id, printed, request.QueryString["action"], request.QueryString["note"], session.Closed);
            return Answer(0, "OK");
        }

        /// <summary>
        /// The reply for an unauthorized request, an unknown (7) or a closed or expired (10)
        /// session; null for an open one.
        /// </summary>
        private Reply FindSession(HttpListenerRequest request, string id, out ReleaseSession session)
        {
            session = null;
            int authorized = Authorize(request);
            if (authorized != 0)
            {
                return Denied(authorized);
            }
            if (id == null || !releaseSessions.TryGetValue(id, out session))
            {
                return Answer(7, "Release session not found");
            }
            return IsOpen(session) ? null : Answer(10, "Release session expired");
        }

        /// <summary>
        /// A document, one of its files or its thumbnail, by name, while its session is open
        /// </summary>
        private Reply SessionFile(string id, string name)
        {
            ReleaseSession session;
            if (!releaseSessions.TryGetValue(id, out session) || !IsOpen(session))
            {
                return NotFound();
            }
            Document document = session.Release.Documents.FirstOrDefault(d => d.Name == name || d.Thumb == name || d.Files.Any(f => f.Name == name));
            if (document == null)
            {
                return NotFound();
            }
            DocumentFile file = document.Files.FirstOrDefault(f => f.Name == name);
            if (file != null)
            {
                file.Downloads++;
            }
            string mime = file != null ? file.Mime : document.Name == name ? document.Mime : "application/octet-stream";
            return new Reply(200, mime, File.ReadAllBytes(Path.Combine(data.Folder, name)));
        }

        private static bool IsOpen(ReleaseSession session)
        {
            return !session.Closed && session.Expires > DateTime.UtcNow;
        }
        #endregion

        #region replies
        private XElement SessionOf(Station station)
        {
            return new XElement("session",
                new XElement("directory",
                    new XElement("key", station.Partner),
                    new XElement("tou", Prefix + "tou/" + Uri.EscapeDataString(station.Partner))),
                new XElement("station",
                    new XElement("name", station.Name),
                    new XElement("tag", station.Tag),
                    new XElement("policies", new XAttribute("name", "PriceBW"), new XElement("value", station.PriceBW)),
                    new XElement("policies", new XAttribute("name", "PriceColor"), new XElement("value", station.PriceColor))));
        }

        private XElement JobReleaseOf(ReleaseSession session)
        {
            string files = Prefix + "file/" + session.Id + "/";
            Release release = session.Release;
            return new XElement("jobrelease",
                new XAttribute("id", session.Id),
                new XAttribute("totalpages", release.Documents.Sum(d => d.Pages)),
                new XElement("job",
                    new XElement("created", release.Created),
                    new XElement("service", new XElement("name", release.Service), new XElement("display", release.Display))),
                new XElement("documents", release.Documents.Select(d => new XElement("document",
                    new XElement("general",
                        new XElement("original",
                            new XElement("mime", d.Mime),
                            new XElement("name", d.Name),
                            new XElement("pages", d.Pages),
                            new XElement("status", d.Status),
                            new XElement("size", d.Size)),
                        new XElement("thumb", files + Uri.EscapeDataString(d.Thumb)),
                        new XElement("preview", files + Uri.EscapeDataString(d.Name))),
                    new XElement("files", d.Files.Select(f => new XElement("file",
                        new XElement("fileid", f.Id),
                        new XElement("mime", f.Mime),
                        new XElement("name", f.Name),
                        new XElement("pages", f.Pages),
                        new XElement("status", f.Status),
                        new XElement("size", f.Size),
                        new XElement("downloads", f.Downloads),
                        new XElement("statusdesc", f.StatusDesc),
                        new XElement("url", files + Uri.EscapeDataString(f.Name)))))))),
                session.Reports.Count == 0 ? null : new XElement("report", string.Join(",", session.Reports)));
        }

        private static Reply Denied(int code)
        {
            return code == 14 ? Answer(14, "Station requires activation confirmation") : Answer(code, "Station or operator not authorized");
        }

        private static Reply NotFound()
        {
            return new Reply(404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
        }

        /// <summary>
        /// The response envelope: header status (code, severity, message, optionalmessage) and the
        /// body. Written unformatted: ReleaseAction.ParseOutPartner reads the raw text with only
        /// line feeds and the white space between tags taken out.
        /// </summary>
        private static Reply Answer(int code, string message, string optional = null, XElement body = null)
        {
            XElement response = new XElement("response",
                new XElement("header",
                    new XElement("status",
                        new XElement("code", code),
                        new XElement("severity", code == 0 ? 0 : 2),
                        new XElement("message", message),
                        optional == null ? null : new XElement("optionalmessage", optional))),
                body == null ? null : new XElement("body", body));
            int httpStatus = code == 0 ? 200 : code == 3 ? 500 : code == 7 ? 404 : code == 12 || code == 14 ? 401 : 403;
            return new Reply(httpStatus, "application/xml; charset=utf-8", Encoding.UTF8.GetBytes(response.ToString(SaveOptions.DisableFormatting))) { Code = code };
        }

        /// <summary>
        /// The form-encoded parameters of the request body
        /// </summary>
        private static NameValueCollection FormOf(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                return HttpUtility.ParseQueryString(reader.ReadToEnd());
            }
        }

        private static string CookieOf(HttpListenerRequest request, string name)
        {
            Cookie cookie = request.Cookies[name];
            return cookie == null ? null : cookie.Value;
        }

        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }
        #endregion

        private sealed class Reply
        {
            public Reply(int httpStatus, string contentType, byte[] body)
            {
                HttpStatus = httpStatus;
                ContentType = contentType;
                Body = body;
                Code = httpStatus;
            }

            public int HttpStatus { get; private set; }
            public string ContentType { get; private set; }
            public byte[] Body { get; private set; }
            /// <summary>
            /// Status code of the reply (the HTTP status for files), for the console log
            /// </summary>
            public int Code { get; set; }
        }

        /// <summary>
        /// Of a logged-in operator, or given to a station by the status check
        /// </summary>
        private sealed class OperatorSession
        {
            public string Operator { get; set; }
            public Station Station { get; set; }
        }

        private sealed class ReleaseSession
        {
            public string Id { get; set; }
            public Release Release { get; set; }
            public DateTime Expires { get; set; }
            public bool Closed { get; set; }
            public List<string> Reports { get; } = new List<string>();
        }
    }
}
