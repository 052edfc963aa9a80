using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DocumentHandler.DocumentHandler;
using DocumentHandler.DownloadingHandler;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PrintSpooling.Coroutines;
using Xunit;
using Pages = DocumentHandler.DocumentHandler.Files.DocumentHandler;

namespace DocumentHandlerTests
{
    public class DocumentHandlerTests
    {
        private static readonly byte[] Payload = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();

        /// <summary>
        /// Serves Payload at /file in 10 chunks, 404 elsewhere; /slow sends half and then waits
        /// for the test to end.
        /// </summary>
        private sealed class Source : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly ManualResetEventSlim end = new ManualResetEventSlim();
            public readonly string Url;

            public Source()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                Task.Run(async () =>
                {
                    while (true)
                    {
                        HttpListenerContext c;
                        try { c = await listener.GetContextAsync(); } catch { return; }
                        _ = Task.Run(() => Answer(c));
                    }
                });
            }

            private void Answer(HttpListenerContext c)
            {
                try
                {
                    if (c.Request.RawUrl == "/file" || c.Request.RawUrl == "/slow")
                    {
                        c.Response.ContentLength64 = Payload.Length;
                        for (int i = 0; i < 10; i++)
                        {
                            if (i == 5 && c.Request.RawUrl == "/slow") end.Wait(TimeSpan.FromSeconds(30));
                            c.Response.OutputStream.Write(Payload, i * 20000, 20000);
                            c.Response.OutputStream.Flush();
                        }
                    }
                    else
                    {
                        c.Response.StatusCode = 404;
                    }
                    c.Response.Close();
                }
                catch (Exception) { }
            }

            public void Dispose() { end.Set(); listener.Close(); }
        }

        /// <summary>Starts an async load; returns its outcome once it completes.</summary>
        private static Func<(byte[], Exception, List<int>)> Load(Uri uri)
        {
            IDownloadingModule module = new DownloadingModule();
            var progress = new List<int>();
            var done = new ManualResetEventSlim();
            byte[] data = null;
            Exception error = null;
            module.DownloadProgressChanged += p => { lock (progress) progress.Add(p); };
            module.DownloadDataCompleted += (d, e) => { data = d; error = e; done.Set(); };
            module.DownloadAsync(uri);
            return () =>
            {
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
                return (data, error, progress);
            };
        }

        [Fact]
        public void Download_returns_the_data_and_DownloadAsync_reports_progress_then_the_data()
        {
            using (var source = new Source())
            {
                Assert.Equal(Payload, new DownloadingModule().Download(new Uri(source.Url + "file")));

                var (data, error, progress) = Load(new Uri(source.Url + "file"))();
                Assert.Null(error);
                Assert.Equal(Payload, data);
                Assert.NotEmpty(progress);
                Assert.Equal(100, progress.Last());
            }
        }

        [Fact]
        public void A_failed_load_completes_with_the_error_and_no_data()
        {
            using (var source = new Source())
            {
                var (data, error, _) = Load(new Uri(source.Url + "missing"))();
                Assert.Null(data);
                Assert.Equal(HttpStatusCode.NotFound, Assert.IsType<HttpRequestException>(error).StatusCode);
                Assert.Throws<HttpRequestException>(() => new DownloadingModule().Download(new Uri(source.Url + "missing")));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Another_instance_ends_a_running_load_by_its_uri_or_by_CleanUp(bool byUri)
        {
            using (var source = new Source())
            {
                var uri = new Uri(source.Url + "slow");
                var outcome = Load(uri);
                Thread.Sleep(300);
                if (byUri) new DownloadingModule().CancelAsyncLoad(uri); else new DownloadingModule().CleanUp();
                var (data, error, _) = outcome();
                Assert.Null(data);
                Assert.IsAssignableFrom<OperationCanceledException>(error);
            }
        }

        /// <summary>Five pages of widths 100..500, so a page is known by its width.</summary>
        private static byte[] FivePages()
        {
            using (var doc = new PdfDocument())
            using (var ms = new MemoryStream())
            {
                for (int i = 1; i <= 5; i++) doc.AddPage().Width = PdfSharp.Drawing.XUnit.FromPoint(100 * i);
                doc.Save(ms, false);
                return ms.ToArray();
            }
        }

        private static double[] Widths(byte[] pdf)
        {
            using (var doc = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import))
                return doc.Pages.Cast<PdfPage>().Select(p => p.Width.Point).ToArray();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RangePages_cuts_the_named_file_of_a_closed_FileStream_or_the_stream_itself(bool closedFile)
        {
            byte[] result;
            if (closedFile)
            {
                string path = Path.GetTempFileName();
                File.WriteAllBytes(path, FivePages());
                var stream = File.OpenRead(path);
                stream.Close();
                new Pages().RangePages(stream, 2, 4);
                result = File.ReadAllBytes(path);
                File.Delete(path);
            }
            else
            {
                var stream = new MemoryStream();
                stream.Write(FivePages());
                new Pages().RangePages(stream, 2, 4);
                result = stream.ToArray();
            }
            Assert.Equal(new double[] { 200, 300, 400 }, Widths(result));
        }

        private enum Step { None, One, Two, Three }

        /// <summary>Steps the state up once per pass, waiting 20 ms between steps.</summary>
        private sealed class Stepper : StateMachine<Step>
        {
            protected override bool ShouldContinue() { return State != Step.Three; }

            protected override IEnumerator Coroutine()
            {
                yield return Wait.For(20, DateTimeUnit.Milliseconds);
                State = State + 1;
                State = State;
            }
        }

        private sealed class Texts : StateMachine<string>
        {
            protected override bool ShouldContinue() { return false; }
            protected override IEnumerator Coroutine() { yield break; }
        }

        [Fact]
        public void StateMachine_runs_the_coroutine_until_done_raising_each_real_change_once()
        {
            var machine = new Stepper();
            var changes = new List<string>();
            machine.StateChanged += (s, e) => changes.Add(e.OldState + ">" + e.NewState + ":" + machine.State);
            var watch = Stopwatch.StartNew();
            machine.Run();
            Assert.True(watch.ElapsedMilliseconds >= 55);
            // Handlers see the old State still.
            Assert.Equal(new[] { "None>One:None", "One>Two:One", "Two>Three:Two" }, changes);
            Assert.True(StateMachine<Step>.StateMatchesFlag(Step.Three, Step.One));
            Assert.False(StateMachine<Step>.StateMatchesFlag(Step.Two, Step.One));

            Assert.Throws<TypeInitializationException>(() => new Texts());
            Assert.Throws<ArgumentOutOfRangeException>(() => Wait.For(1, (DateTimeUnit)99));
        }
    }
}
