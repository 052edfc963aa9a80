using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GaldeNix.action;
using GaldeNix.Facade;
using Infrastructure;
using Model;
using Model.Enums;
using Model.JobRelease;
using Model.Report;
using Xunit;

namespace Libraries.Tests
{
    /// <summary>
    /// The facades read the cached settings, so these run in the settings collection, against a
    /// loopback source answering a fixed reply.
    /// </summary>
    [Collection("settings")]
    public class GaldeNixFacadeTests
    {
        private const string JobReply = @"<response><header><status><code>0</code><severity>0</severity><message>OK</message></status></header>
<body><jobrelease id='S1' totalpages='3' etc='4'><job><created>5</created><service><name>print</name><display>Print</display></service></job>
<documents><document><general><original><mime>application/pdf</mime><name>a.pdf</name><pages>2</pages><status>accepted</status><size>10</size></original></general>
<files><file><fileid>11</fileid><mime>image/png</mime><name>a.png</name><pages>0</pages><status>RDY</status><size>5</size><url>http://f/11</url></file>
<file><fileid>12</fileid><mime>application/pdf</mime><name>a.pdf</name><pages>2</pages><status>rdy</status><size>10</size><url>http://f/12</url></file></files></document>
<document><general><original><mime>image/jpeg</mime><name>b.jpg</name><pages>0</pages><status>Accepted</status><size>7</size></original></general>
<files><file><fileid>13</fileid><mime>image/jpeg</mime><name>b.jpg</name><pages>0</pages><status>PRC</status><size>7</size></file></files></document></documents></jobrelease></body></response>";

        [Fact]
        public void GetReleaseSession_MapsReplyIntoModel()
        {
            using (var server = new Loopback(JobReply))
            {
                SettingsTests.SaveSettings(server.Url);
                ResponseModel r = FacadeFactory.CreateInstance<IReleaseFacade>().GetReleaseSession("S1");

                Assert.Equal("GET /job/S1", server.Requests.Single());
                Assert.Equal(server.Url + "/job/S1", r.Url);
                Assert.Equal(StatusCodeEnum.OK, r.Header.Status.Code);
                var jr = r.Body.JobRelease;
                Assert.Equal(("S1", 3L, 4L, "print", "Print"), (jr.SessionID, jr.TotalPages, jr.ETC, jr.Job.ServiceName, jr.Job.ServiceDisplay));
                DocumentModel[] docs = jr.Job.Documents.ToArray();
                Assert.Equal(DocumentStatusEnum.Accepted, docs[0].Status);
                Assert.Equal(12, docs[0].WorkingFile.Id);
                // Only a file of an image document counts one page when it reports none.
                Assert.Equal(0, docs[0].Files.First().Pages);
                FileModel jpeg = docs[1].Files.Single();
                Assert.Equal((1L, FileStatusEnum.PRC, ""), (jpeg.Pages, jpeg.Status, jpeg.Url));
            }
        }

        [Fact]
        public void ReportPrintOperation_SendsPathAndQueryParameters_AndMapsErrorStatus()
        {
            using (var server = new Loopback(c => { c.Response.StatusCode = 403; return System.Text.Encoding.UTF8.GetBytes(
                "<response><header><status><code>10</code><severity>2</severity><message>expired</message><optionalmessage>again</optionalmessage></status></header></response>"); }))
            {
                SettingsTests.SaveSettings(server.Url);
                var report = new ReportPrintOperationModel { SessionId = "S1", Action = "confirm" };
                report.PagesPrinted.Add("1", "3");
                report.PagesPrinted.Add("2", "1");
                report.ColorSelected.Add("1", "C");

                ResponseModel r = FacadeFactory.CreateInstance<IReleaseFacade>().ReportPrintOperation(report);

                Assert.Equal("PUT /job/report/S1?printed=1%2f3C%2c2%2f1N&action=confirm&close=N", server.Requests.Single());
                Assert.Equal(server.Url + "/job/report/S1", r.Url);
                Assert.Equal((StatusCodeEnum.RELEASE_SESSION_EXPIRED, 2, "expired", "again"), (r.Header.Status.Code, r.Header.Status.Severity, r.Header.Status.Message, r.Header.Status.OptionalMessage));
                Assert.Null(r.Body);
            }
        }

        [Fact]
        public void GetReleaseSession_WithoutReply_Throws()
        {
            string url;
            using (var server = new Loopback("")) url = server.Url;
            SettingsTests.SaveSettings(url);
            Assert.Throws<Exception>(() => FacadeFactory.CreateInstance<IReleaseFacade>().GetReleaseSession("S1"));
        }

        [Fact]
        public void Logout_SendsLogoutAndDropsOperatorSession()
        {
            using (var server = new Loopback("<response><header><status><code>0</code></status></header></response>"))
            {
                var settings = SettingsTests.SaveSettings(server.Url);
                settings.Cookies["ePrintOperatorSession"] = "OP";
                settings.Cookies["ePrintStationTag"] = "T";
                try
                {
                    ResponseModel r = FacadeFactory.CreateInstance<IOperatorFacade>().Logout();
                    Assert.Equal("POST /auth/logout/?reason=0", server.Requests.Single());
                    Assert.Equal(StatusCodeEnum.OK, r.Header.Status.Code);
                    Assert.Equal(new[] { "ePrintStationTag" }, InfraFactory.CreateInstance<ISettingInfra>(string.Empty).Load().Cookies.Keys);
                }
                finally { File.Delete("settings.xml"); } // the operator facade keeps settings in the working folder
            }
        }
    }

    public class GaldeNixActionTests
    {
        [Fact]
        public void StationActivation_ReadsPartnerFromReply()
        {
            const string reply = @"<response><header><status><code>0</code></status></header><body><session id='s'>
<directory><key>PARTNER1</key><tou>http://t/tou</tou></directory>
<station><name>Lobby</name><tag>TAG1</tag><policies name=""PriceBW""><value>0.05</value></policies><policies name=""PriceColor""><value>0.25</value></policies></station>
</session></body></response>";
            using (var server = new Loopback(c => { c.Response.AppendCookie(new System.Net.Cookie("ePrintStationTag", "TAG1")); return System.Text.Encoding.UTF8.GetBytes(reply); }))
            {
                var action = new StationActivation("C 1") { BaseUrl = server.Url, AppId = "A", Family = "F", UseUrlScoping = true };
                action.DeviceId = "D 1";
                action.DoAction();

                Assert.Equal("PUT /appid/A/deviceid/D+1/family/F/auth/station/C+1", server.Requests.Single());
                Assert.True(action.IsSuccessfulRequest);
                Assert.Equal(("PARTNER1", "Lobby", "TAG1", "0.05", "0.25"), (action.Partner, action.StationName, action.StationTagg, action.PriceBW, action.PriceColor));
                Assert.Equal(("TAG1", "http://t/tou"), (action.StationTag, action.ReceivedReleaseAPIResponse.Body.Session.Directory.Tou));
            }
        }

        [Fact]
        public void OperatorLogin_SendsCredentialsInBody_NotInUrl()
        {
            string body = null;
            using (var server = new Loopback(c => { body = new StreamReader(c.Request.InputStream).ReadToEnd(); c.Response.AppendCookie(new System.Net.Cookie("ePrintOperatorSession", "OP"));
                return System.Text.Encoding.UTF8.GetBytes("<response><header><status><code>0</code></status></header></response>"); }))
            {
                var login = new OperatorLogin { BaseUrl = server.Url, EMail = "op@example.com", Password = "p&w 1" };
                login.DoAction();

                Assert.Equal("POST /auth/login/", server.Requests.Single());
                Assert.Equal("email=op%40example.com&password=p%26w+1", body);
                Assert.Equal("OP", login.SessionID);
            }
        }

        [Fact]
        public void OperatorLogout_WithoutReason_SendsActiveLogout()
        {
            using (var server = new Loopback("<response><header><status><code>0</code></status></header></response>"))
            {
                new OperatorLogout { BaseUrl = server.Url }.DoAction();
                Assert.Equal("POST /auth/logout/?reason=0", server.Requests.Single());
            }
        }

        [Theory]
        [InlineData(201, false, false, "Transaction was successful and requested entity was successfully created.")]
        [InlineData(503, false, true, "HTTP Code 503 :Service is up and running but suspended, not offering any transaction.")]
        [InlineData(12, true, true, "RAPI Code 12 :Station ID requires activation")]
        [InlineData(99, true, false, "Unknown")]
        [InlineData(302, false, false, "Unknown")]
        public void DecodeCodes_DescribeStatus(int code, bool rapi, bool includeCode, string expected)
        {
            Assert.Equal(expected, rapi ? ReleaseAction.decodeRapiCode(code, includeCode) : ReleaseAction.decodeHttpCode(code, includeCode));
        }
    }
}
