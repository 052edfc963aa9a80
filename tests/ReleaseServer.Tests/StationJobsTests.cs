using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FileStreaming.Download;
using FileStreaming.Repository;
using GaldeNix.Facade;
using Infrastructure;
using Model;
using Model.Enums;
using Model.JobRelease;
using Model.Report;
using Model.Settings;
using ReleaseServer;
using Xunit;

namespace ReleaseServer.Tests
{
    /// <summary>
    /// Starts the release server stand-in on a free loopback port and installs the shipped
    /// settings.xml in the shared data folder, as on an installed station, pointing at it. Puts
    /// back what was there afterwards.
    /// </summary>
    public sealed class StationFixture : IDisposable
    {
        public static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "data");
        private static readonly string Shared = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Velvito-Calmelix\IXVEVO ePrint Public");
        // OperatorFacade's settings store writes into the working folder.
        private static readonly string[] Written = { Path.Combine(Shared, "settings.xml"), Path.GetFullPath("settings.xml") };
        /// <summary>
        /// Original bytes of each Written path, in the same order, with null where no file existed.
        /// </summary>
        private readonly byte[][] before;
        /// <summary>
        /// Field initializers run before the constructor creates the folder, so this records
        /// whether the fixture made it and Dispose removes it only then.
        /// </summary>
        private readonly bool sharedExisted = Directory.Exists(Shared);
        private readonly StandInServer server;

        public StationFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/release";
            probe.Stop();
            // The server prefix gets a trailing slash, while BaseUrl keeps the address without
            // one.
            server = new StandInServer(url + "/", DataFolder);
            server.Start();

            // Existing contents are captured before the shipped file overwrites them.
            before = Written.Select(f => File.Exists(f) ? File.ReadAllBytes(f) : null).ToArray();
            Directory.CreateDirectory(Shared);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "shipped", "settings.xml"), Written[0], true);
            ISettingInfra infra = InfraFactory.CreateInstance<ISettingInfra>();
            // Load reads the shipped settings just copied in. Only BaseUrl is changed before
            // saving, so every other shipped value stays.
            SettingModel settings = infra.Load();
            settings.BaseUrl = url;
            infra.Save(settings);
        }

        /// <summary>
        /// Stops the server first, then restores each written file or deletes it if it was new,
        /// then removes the shared folder only if the fixture created it.
        /// </summary>
        public void Dispose()
        {
            server.Dispose();
            for (int i = 0; i < Written.Length; i++)
            {
                if (before[i] != null) File.WriteAllBytes(Written[i], before[i]);
                else File.Delete(Written[i]);
            }
            if (!sharedExisted) Directory.Delete(Shared);
        }
    }

    public class StationJobsTests : IClassFixture<StationFixture>
    {
        private const string ActivationCode = "ACT-2024-0001", ReleaseCode = "12345678";
        private const string Email = "operator@example.com", Password = "release-demo";
        /// <summary>
        /// xUnit makes a new instance of this class for each test, so every test gets fresh facades
        /// while the fixture and its settings stay shared.
        /// </summary>
        private readonly IStationFacade station = FacadeFactory.CreateInstance<IStationFacade>();
        private readonly IReleaseFacade release = FacadeFactory.CreateInstance<IReleaseFacade>();
        private readonly IOperatorFacade op = FacadeFactory.CreateInstance<IOperatorFacade>();

        /// <summary>
        /// Each read calls Load, and the tests change cookies and BaseUrl on what it returns,
        /// relying on the facades seeing those changes.
        /// </summary>
        private static SettingModel Settings { get { return InfraFactory.CreateInstance<ISettingInfra>().Load(); } }

        private static StatusCodeEnum Code(ResponseModel response) { return response.Header.Status.Code; }

        /// <summary>
        /// Activates with the valid code and accepts the terms, so the station is ready before a
        /// test's own steps.
        /// </summary>
        private void ActivateReadyStation()
        {
            station.ActivateStation(ActivationCode);
            Assert.Equal(StatusCodeEnum.OK, Code(station.ActivationConfirm(true, string.Empty)));
        }

        [Fact]
        public void Station_ActivationStoresStation_AndStatusFollowsTermsOfUse()
        {
            // Emptying the cookies makes the station appear unactivated to the server.
            Settings.Cookies.Clear();
            Assert.Equal(StatusCodeEnum.STATION_REQUIRES_ACTIVATION, Code(station.CheckStationStatus()));
            ResponseModel wrong = station.ActivateStation("ACT-WRONG");
            Assert.Equal(StatusCodeEnum.INVALID_REQUEST, Code(wrong));
            // A wrong activation code gives INVALID_REQUEST with a message.
            Assert.NotEmpty(wrong.Header.Status.Message);

            Assert.Equal(StatusCodeEnum.STATION_REQUIRES_ACTIVATION_CONFIRMATION, Code(station.ActivateStation(ActivationCode)));
            SettingModel s = Settings;
            // Activation writes the station's partner, printer name, tag and black-and-white and
            // colour costs into the settings.
            Assert.Equal(("PARTNER-DEMO", "FrontDesk", "STATION-FRONTDESK", 0.10m, 0.50m), (s.Partner, s.PrinterName, s.StationTagg, s.CostBw, s.CostColor));
            Assert.Equal("STATION-FRONTDESK", s.Cookies["ePrintStationTag"]);
            Assert.NotEmpty(s.Cookies["ePrintDeviceId"]);

            ResponseModel status = station.CheckStationStatus();
            Assert.Equal(StatusCodeEnum.STATION_REQUIRES_ACTIVATION_CONFIRMATION, Code(status));
            using (var web = new WebClient())
                Assert.Contains("Terms of use", web.DownloadString(status.Body.Session.Directory.Tou));

            Assert.Equal(StatusCodeEnum.OK, Code(station.ActivationConfirm(true, string.Empty)));
            Assert.Equal(StatusCodeEnum.OK, Code(station.CheckStationStatus()));

            // Declining the terms leaves the station to be activated again.
            station.ActivationConfirm(false, "no");
            Assert.Equal(StatusCodeEnum.STATION_REQUIRES_ACTIVATION, Code(station.CheckStationStatus()));
        }

        [Fact]
        public void CheckStationStatus_ReplacesExpiredOperatorSession()
        {
            ActivateReadyStation();
            // The server rejects this session. The status check is still OK, and afterwards the
            // cookie holds a different value.
            Settings.Cookies["ePrintOperatorSession"] = "expired";

            Assert.Equal(StatusCodeEnum.OK, Code(station.CheckStationStatus()));
            Assert.NotEqual("expired", Settings.Cookies["ePrintOperatorSession"]);
        }

        [Fact]
        public void CheckStationStatus_ReturnsExpiryReply_WhenRetryGetsNoOperatorSession()
        {
            // A server that reports every operator session expired and issues none.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            SettingModel s = Settings;
            string baseUrl = s.BaseUrl;
            // Counted on the listener's background task and read once the facade call has
            // returned.
            int requests = 0;
            using (var server = new HttpListener())
            {
                server.Prefixes.Add(url + "/");
                server.Start();
                byte[] reply = System.Text.Encoding.UTF8.GetBytes("<response><header><status><code>7</code><message>Operator session expired</message></status></header></response>");
                // Every request gets status 404 with the same expiry body. Disposing the listener
                // makes GetContext throw, which ends the loop through the empty catch.
                System.Threading.Tasks.Task.Run(() => { try { while (true) { HttpListenerContext c = server.GetContext(); requests++; c.Response.StatusCode = 404; c.Response.OutputStream.Write(reply, 0, reply.Length); c.Response.Close(); } } catch { } });
                try
                {
                    s.BaseUrl = url;
                    s.Cookies["ePrintStationTag"] = "STATION-FRONTDESK";
                    s.Cookies["ePrintOperatorSession"] = "expired";
                    // No new session ever arrives, so the reply is INVALID_REQUEST. Exactly two
                    // requests show one retry rather than a loop.
                    Assert.Equal(StatusCodeEnum.INVALID_REQUEST, Code(station.CheckStationStatus()));
                    Assert.Equal(2, requests);
                }
                finally { s.BaseUrl = baseUrl; InfraFactory.CreateInstance<ISettingInfra>().Save(s); }
            }
        }

        [Fact]
        public void ActivationConfirm_WithoutServer_KeepsStationCookies()
        {
            ActivateReadyStation();
            SettingModel s = Settings;
            string baseUrl = s.BaseUrl;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            s.BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port; // nothing listens there
            probe.Stop();
            try
            {
                // With nothing listening the call throws instead of returning a reply, and the
                // station tag set by activation survives the failure.
                Assert.ThrowsAny<Exception>(() => station.ActivationConfirm(true, string.Empty));
                Assert.Equal("STATION-FRONTDESK", Settings.Cookies["ePrintStationTag"]);
            }
            finally { s.BaseUrl = baseUrl; InfraFactory.CreateInstance<ISettingInfra>().Save(s); }
        }

        [Fact]
        public void Operator_LoginOpensReleases_UntilLogout()
        {
            ResponseModel bad = op.Login(Email, "wrong");
            Assert.Equal(StatusCodeEnum.AUTH_FAIL, Code(bad));
            // A failed login stores no operator session cookie.
            Assert.False(Settings.Cookies.ContainsKey("ePrintOperatorSession"));

            Assert.Equal(StatusCodeEnum.OK, Code(op.Login(Email, Password)));
            // Kept so it can be sent again after logout.
            string session = Settings.Cookies["ePrintOperatorSession"];
            Assert.Equal(StatusCodeEnum.OK, Code(station.CheckStationStatus()));
            Assert.Equal(StatusCodeEnum.OK, Code(release.ReleaseJob(ReleaseCode)));

            Assert.Equal(StatusCodeEnum.OK, Code(op.Logout()));
            Assert.False(Settings.Cookies.ContainsKey("ePrintOperatorSession"));
            // The server ended the session: sent again, it opens nothing.
            Settings.Cookies["ePrintOperatorSession"] = session;
            Assert.Equal(StatusCodeEnum.UNAUTHORIZED, Code(release.ReleaseJob(ReleaseCode)));
        }

        [Fact]
        public void Release_OpenDownloadReportAndClose()
        {
            ActivateReadyStation();
            // An unknown release code gives INVALID_REQUEST with its text in OptionalMessage.
            ResponseModel wrong = release.ReleaseJob("00000000");
            Assert.Equal(StatusCodeEnum.INVALID_REQUEST, Code(wrong));
            Assert.NotEmpty(wrong.Header.Status.OptionalMessage);

            JobReleaseModel job = release.ReleaseJob(ReleaseCode).Body.JobRelease;
            DocumentModel[] docs = job.Job.Documents.ToArray();
            // Two documents, a three-page pdf and a one-page png, give the total of 4 pages.
            Assert.Equal(("print", 4L), (job.Job.ServiceName, job.TotalPages));
            Assert.Equal(new[] { "leaflet.pdf", "photo.png" }, docs.Select(d => d.Name));
            FileModel pdf = docs[0].WorkingFile;
            // The reported size equals the served file's length on disk.
            Assert.Equal((3L, new FileInfo(Path.Combine(StationFixture.DataFolder, "leaflet.pdf")).Length), (pdf.Pages, pdf.Size));
            Assert.Equal(("image/png", 1L), (docs[1].WorkingFile.Mime, docs[1].WorkingFile.Pages));
            Assert.NotNull(docs[1].ThumbFile.Url);

            // Downloaded as the station does, through the shared file repository and its queue.
            IDownloadRepository repo = DownloadingModule.FileRepository;
            var done = new ManualResetEventSlim();
            // One handler on both events, so the wait ends on success or failure. A failed
            // download shows as a byte mismatch below, and a stall as Wait returning false after
            // 20 seconds.
            EventHandler<DownloadEventArgs> finished = (s, e) => done.Set();
            repo.DownloadQueue.DownloadCompleted += finished;
            repo.DownloadQueue.DownloadFailed += finished;
            // AddFile registers the file with the repository, and enqueuing it starts the
            // download.
            IDownloadedFile file = repo.AddFile(pdf);
            repo.DownloadQueue.Enqueue(file);
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            var read = new MemoryStream();
            // Cast to FileStream only to learn the stored path for the cleanup below.
            var stored = (FileStream)repo.OpenRead(file);
            stored.CopyTo(read);
            repo.CloseStream(file);
            File.Delete(stored.Name); // the repository's DeleteFile leaves the stored file in the temp folder
            Assert.Equal(File.ReadAllBytes(Path.Combine(StationFixture.DataFolder, "leaflet.pdf")), read.ToArray());

            Assert.Equal(StatusCodeEnum.OK, Code(release.GetReleaseSession(job.SessionID)));
            // Close "Y" ends the session with this report. PagesPrinted is keyed by the file id as
            // text, here with one page.
            var report = new ReportPrintOperationModel { SessionId = job.SessionID, Action = "0", Close = "Y" };
            report.PagesPrinted.Add(pdf.Id.ToString(), "1");
            Assert.Equal(StatusCodeEnum.OK, Code(release.ReportPrintOperation(report)));
            // After the closing report the same session id reads as expired, while an id never
            // issued is an invalid request.
            Assert.Equal(StatusCodeEnum.RELEASE_SESSION_EXPIRED, Code(release.GetReleaseSession(job.SessionID)));
            Assert.Equal(StatusCodeEnum.INVALID_REQUEST, Code(release.GetReleaseSession("unknown")));
        }
    }
}
