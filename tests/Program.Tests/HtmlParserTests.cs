/*
 * Drives HtmlParser end to end against pages served by the shared TestServer under site host
 * names. The tests check the site, title, thumbnail and media links it reports, or the error code
 * it ends with. Each test registers its pages first and then calls Parse, which opens the parser
 * and waits for it to finish. An Error of 0 goes with a filled result, and other values are
 * ConnectionError or ParserError codes or plain numbers. The last test calls
 * HtmlParserHelper.TryFind directly to see which handler type a host selects.
 */
using System;
using System.Threading;
using AlvaLin;
using GlobalSettings;
using ValriNo;
using ValriNo.SupportedSite;
using Xunit;

namespace Program.Tests
{
    public class HtmlParserTests
    {
        private static readonly TestServer Server = TestServer.Instance;

        internal static HtmlParser Parse(string url, bool snifferEnabled = false)
        {
            HtmlParser parser = new HtmlParser(url, snifferEnabled);
            parser.Open();
            // Open finishes in the background, so the helper polls isCompleted for up to 60
            // seconds and fails the test if it never completes.
            Assert.True(SpinWait.SpinUntil(() => parser.isCompleted, 60000));
            return parser;
        }

        [Fact]
        public void KnownSitePageGivesItsTitleThumbnailAndMediaLinks()
        {
            string mp4 = Server.Url("www.vimeo.com", "/media/clip.mp4?quality=hd");
            string flv = "rtmp://media.example/live/clip.flv";
            // The mp4 link appears twice with different quote styles, next to an ordinary page
            // link. The test expects it once, the about page not at all, and the rtmp address from
            // the script as the second link.
            Server.Page("/video/1", "<html><head><title> A &amp; B </title><meta property=\"og:image\" content=\"http://img.example/1.png\"></head><body>" +
                "<a href=\"" + mp4 + "\">hd</a> <a href='" + mp4 + "'>again</a> <a href=\"http://www.vimeo.com/about.html\">about</a>" +
                "<script>play(\"" + flv + "\")</script></body></html>");

            HtmlParser parser = Parse(Server.Url("www.vimeo.com", "/video/1"));

            Assert.Equal(0u, parser.Error);
            Assert.Equal(SiteID.Vimeo, parser.CurrentSite);
            SingleVideoInfo info = Assert.IsType<SingleVideoInfo>(parser.MediaInfo);
            // The title is trimmed, and &amp; is decoded.
            Assert.Equal("A & B", info.m_title);
            Assert.Equal("http://img.example/1.png", info.m_thumbnail);
            Assert.Equal(Server.Url("www.vimeo.com", "/video/1"), info.m_url);
            Assert.Equal(new[] { mp4, flv }, info.VideoLink.ConvertAll(q => q.m_url));
            // The format comes from the file extension, even with a query after it.
            Assert.Equal(new[] { "mp4", "flv" }, info.VideoLink.ConvertAll(q => q.m_formatType.ToString()));
            Assert.All(info.VideoLink, q => Assert.Equal(SiteID.Vimeo, q.m_siteID));
        }

        [Fact]
        public void EmbeddedPlayerOfAnotherSiteIsFollowedAndTheFirstAddressKept()
        {
            string player = Server.Url("www.youtube.com", "/embed/abc");
            // Only the iframe leads to media, and the outer page has no links of its own.
            Server.Page("/video/2", "<title>Outer</title><iframe width=\"640\" src=\"" + player + "\"></iframe>");
            Server.Page("/embed/abc", "<title>Inner</title><video src=\"" + Server.Url("www.youtube.com", "/v/abc.webm") + "\">");

            HtmlParser parser = Parse(Server.Url("www.vimeo.com", "/video/2"));

            Assert.Equal(0u, parser.Error);
            SingleVideoInfo info = Assert.IsType<SingleVideoInfo>(parser.MediaInfo);
            // The result keeps the outer address and site and records the player as the redirect,
            // while the title and the link come from the inner page.
            Assert.Equal(Server.Url("www.vimeo.com", "/video/2"), info.m_url);
            Assert.Equal(SiteID.Vimeo, info.m_siteID);
            Assert.Equal(player, info.m_redirectUrl);
            Assert.Equal("Inner", info.m_title);
            Assert.Equal(FormatType.WEBM, (int)Assert.Single(info.VideoLink).m_formatType);
        }

        [Fact]
        public void UnknownHostIsFollowedThroughItsYouTubePlayersOrRejected()
        {
            // /watch?v=two is served by the /watch route, because the server matches on the path
            // only.
            string first = Server.Url("www.youtube.com", "/embed/one");
            string second = Server.Url("www.youtube.com", "/watch?v=two");
            Server.Page("/embed/one", "<title>One</title>" + Server.Url("www.youtube.com", "/one.mp4"));
            Server.Page("/watch", "<title>Two</title>" + Server.Url("www.youtube.com", "/two.3gp"));
            // The first player appears twice, and the list is expected to hold it once, in order
            // of first appearance.
            Server.Page("/blog", "<title>Blog</title><iframe src=\"" + first + "\"></iframe><embed src=\"" + second + "\"><iframe src=\"" + first + "\"></iframe>");
            Server.Page("/plain", "<title>Plain</title><p>text</p>");

            HtmlParser parser = Parse(Server.Url("127.0.0.1", "/blog"));

            Assert.Equal(0u, parser.Error);
            ListVideoInfo list = Assert.IsType<ListVideoInfo>(parser.MediaInfo);
            Assert.Equal("Blog", list.m_title);
            Assert.Equal(new[] { "One", "Two" }, list.m_videoInfo.ConvertAll(v => v.m_title));
            // A page without any player ends in error 65.
            Assert.Equal(65u, Parse(Server.Url("127.0.0.1", "/plain")).Error);

            // /embed/gone has no route, so the only player answers 404, and its error becomes the
            // page's error with no media info.
            Server.Page("/blog/one-gone", "<title>Blog</title><iframe src=\"" + Server.Url("www.youtube.com", "/embed/gone") + "\"></iframe>");
            HtmlParser single = Parse(Server.Url("127.0.0.1", "/blog/one-gone"));
            Assert.Equal(ConnectionError.ProtocolError, single.Error);
            Assert.Null(single.MediaInfo);
        }

        [Fact]
        public void PageWithoutVideoFailsWithOrWithoutTheSniffer()
        {
            Server.Page("/empty-video", "<title>Nothing</title><iframe src=\"/ad.html\"></iframe>");
            string url = Server.Url("www.vimeo.com", "/empty-video");

            // Without the sniffer the result is VIDEO_FILE_NOT_FOUND, and with it an empty capture
            // list, on a known host and an unknown host alike.
            Assert.Equal(ParserError.VIDEO_FILE_NOT_FOUND, Parse(url).Error);
            Assert.Equal(ParserError.CAPTURELIB_EMPTY_LIST, Parse(url, true).Error);
            Assert.Equal(ParserError.CAPTURELIB_EMPTY_LIST, Parse(Server.Url("127.0.0.1", "/empty-video"), true).Error);
        }

        [Fact]
        public void FailuresBeforeParsingAreReportedAsCodes()
        {
            Server.Page("/blank", "");
            // An empty body gives 66. Port 1 on the same host has no listener, so the connection
            // is refused.
            Assert.Equal(66u, Parse(Server.Url("www.vimeo.com", "/blank")).Error);
            Assert.Equal(ConnectionError.ConnectionRefused, Parse("http://www.vimeo.com:1/video").Error);

            Server.Page("/video/3", "<title>T</title>" + Server.Url("www.vimeo.com", "/3.mp4"));
            // With a login registered for the site, the test expects LOGIN_FAILED even though the
            // page has a link. The logins live in a process-wide singleton, so the finally block
            // clears them for later tests.
            HttpGen.Instance().GlobalInfo.Logins.Add((uint)SiteID.Vimeo, new LoginInfo("user", "secret"));
            try
            {
                Assert.Equal(ParserError.LOGIN_FAILED, Parse(Server.Url("www.vimeo.com", "/video/3")).Error);
            }
            finally
            {
                HttpGen.Instance().GlobalInfo.Logins.Clear();
            }
        }

        [Fact]
        public void TryFindPicksTheHandlerByHost()
        {
            // Returns the chosen handler's type. url is a lambda parameter, so any change TryFind
            // makes to it is dropped here.
            Func<string, bool, Type> find = (url, sniffer) =>
            {
                AbstractSite site;
                HtmlParserHelper.TryFind(ref url, out site, sniffer);
                return site.GetType();
            };

            // The cases cover short links, addresses without a scheme and several hosts that share
            // one handler.
            Assert.Equal(typeof(YouTube), find("https://youtu.be/x", false));
            Assert.Equal(typeof(YouTube), find("m.youtube.com/watch?v=x", false));
            Assert.Equal(typeof(PornoTube), find("http://www.pornotube.com/v", false));
            Assert.Equal(typeof(MtvNetworkService), find("http://www.mtvmusic.com/v", false));
            Assert.Equal(typeof(MtvNetworkService), find("http://www.southparkstudios.com/v", false));
            Assert.Equal(typeof(VKontakte), find("http://vk.com/video1", false));
            Assert.Equal(typeof(NicoVideo), find("http://www.nicovideo.jp/watch/1", false));
            Assert.Equal(typeof(Ted), find("http://www.ted.com/talks/1", false));
            // With the sniffer on, an unknown host gets CaptureLibSite.
            Assert.Equal(typeof(CaptureLibSite), find("http://unknown.example/v", true));

            string bare = "www.vimeo.com/1";
            AbstractSite vimeo;
            HtmlParserHelper.TryFind(ref bare, out vimeo, false);
            Assert.Equal("http://www.vimeo.com/1", bare);
            Assert.Equal(SiteID.Vimeo, vimeo.SiteID);
        }
    }
}
