/*
 * Checks three pieces of shared state: the download history file round trip, the global proxy
 * settings used by HTTPOperations, and the per-thread cookie store in HttpGen that QualityInfo
 * copies from. Tests that change the settings or cookies clear them first or restore them in
 * finally blocks, because every test shares one process and one TestServer.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using AlvaLin;
using GlobalSettings;
using ValriNo;
using Xunit;

namespace Program.Tests
{
    public class SettingsAndHistoryTests
    {
        private static readonly TestServer Server = TestServer.Instance;

        [Fact]
        public void HistoryComesBackFromItsFileWithTheFormat()
        {
            // Duration 61 and size 4096 must come back from the loaded item as Duration and Size.
            SingleVideoInfo video = new SingleVideoInfo { m_url = "http://www.vimeo.com/1", m_title = "Clip", m_duration = 61 };
            QualityInfo quality = new QualityInfo("http://www.vimeo.com/1.mp4", null) { m_formatType = FormatType.MP4, m_size = 4096 };
            string file = Path.GetTempFileName();
            DownloadHistory history = new DownloadHistory(file);
            history.Downloads.Add(new DownloadHistory.DownloadHistoryItem(quality, video));
            // Save writes to the temp file, and a second DownloadHistory on the same path must
            // read the same item back.
            history.Save();

            DownloadHistory loaded = new DownloadHistory(file);
            loaded.Load();

            DownloadHistory.DownloadHistoryItem item = Assert.Single(loaded.Downloads);
            Assert.Equal("mp4", item.Format.ToString());
            Assert.Equal(new object[] { "http://www.vimeo.com/1", "Clip", 4096L, 61L }, new object[] { item.PageUrl, item.Title, item.Size, item.Duration });
            // The completion time must survive the round trip exactly.
            Assert.Equal(history.Downloads[0].DownloadCompletedTime, item.DownloadCompletedTime);
        }

        [Fact]
        public void RequestsGoThroughTheProxyWithItsCredentials()
        {
            // Acts as the proxy. Without Proxy-Authorization it answers 407 with a Basic
            // challenge, and otherwise it echoes the header so the test can check the credentials.
            Server.Handle("/proxied", c =>
            {
                string auth = c.Request.Headers["Proxy-Authorization"];
                if (auth == null)
                {
                    c.Response.StatusCode = 407;
                    c.Response.AddHeader("Proxy-Authenticate", "Basic realm=\"test\"");
                    return;
                }
                byte[] body = System.Text.Encoding.ASCII.GetBytes(auth);
                c.Response.OutputStream.Write(body, 0, body.Length);
            });
            // Sends every request through the test server as a proxy with user and password.
            GlobalSettings.GlobalSettings.Init(new GlobalInfo { m_proxy = Server.Url("127.0.0.1", "/"), m_username = "user", m_password = "secret" });
            try
            {
                string answer = null;
                // Nothing listens on port 80 here: only the proxy can answer.
                HTTPOperations.requestSource("http://www.vimeo.com/proxied", ref answer);
                // The expected header is Basic followed by user:secret in Base64.
                Assert.Equal("Basic " + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("user:secret")), answer);
            }
            finally
            {
                // Restores empty settings so later tests connect directly.
                GlobalSettings.GlobalSettings.Init(new GlobalInfo());
            }
        }

        [Fact]
        public void CookiesAreKeptPerThreadAndSnapshotByQualityInfo()
        {
            // Sets a session cookie with path / for the site host.
            Server.Handle("/c/page", c => c.Response.AppendCookie(new Cookie("session", "42", "/")));
            // Starts from an empty store, so only the cookie from this request counts.
            HttpGen.Instance().ClearCookie();
            string page = null;
            HTTPOperations.requestSource(Server.Url("www.vimeo.com", "/c/page"), ref page);

            // A new QualityInfo copies the cookies that match its address from the current
            // thread's store.
            QualityInfo quality = new QualityInfo(Server.Url("www.vimeo.com", "/c/clip.mp4"));
            SerializeableCookie cookie = Assert.Single(quality.m_cookie);
            Assert.Equal(new[] { "session", "42" }, new[] { cookie.Name, cookie.Value });

            QualityInfo onOtherThread = null;
            // A QualityInfo built on another thread sees no cookies, so the store is kept per
            // thread.
            Thread other = new Thread(() => onOtherThread = new QualityInfo(Server.Url("www.vimeo.com", "/c/clip.mp4")));
            other.Start();
            other.Join();
            Assert.Empty(onOtherThread.m_cookie);

            // After clearing the store, a new QualityInfo has no cookies.
            HttpGen.Instance().ClearCookie();
            Assert.Empty(new QualityInfo(Server.Url("www.vimeo.com", "/c/clip.mp4")).m_cookie);
        }
    }
}
