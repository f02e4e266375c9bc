/*
 * Matches an address's host against fixed substrings to choose a site handler, and checks that the
 * network, an optional proxy and the target host respond before parsing. TryFind runs first and
 * may rewrite the address. IsAlive then runs CheckInternet and opens a TCP connection to the
 * host's port. Failures surface as exceptions that the work handler in HtmlParser maps to error
 * codes.
 */
using System;
using GlobalSettings;
using ValriNo.SupportedSite;
using System.Net;
using System.Net.Sockets;

namespace ValriNo
{
    public static class HtmlParserHelper
    {
        /// <summary>
        /// Sets site to null first, so a thrown exception leaves the caller's field null. Otherwise
        /// exactly one branch assigns the handler and returns, or the method throws.
        /// </summary>
        public static void TryFind(ref string url, out AbstractSite site, bool SnifferEnabled)
        {
            site = null;
            Uri uri = null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                url = "http://" + url;
                uri = new Uri(url);
            }
            // Branches are checked top to bottom and matching is by substring of the host. The
            // first fragment found wins, so a broad fragment placed earlier shadows any later one
            // it also matches.
            if (uri.Host.Contains("myvideo")) { site = new ValriNo.SupportedSite.MyVideo(); return; }
            else if (uri.Host.Contains("xvideos")) { site = new ValriNo.SupportedSite.xVideos(); return; }
            else if (uri.Host.Contains("tube8")) { site = new ValriNo.SupportedSite.Tube8(); return; }
            else if (uri.Host.Contains("youjizz")) { site = new ValriNo.SupportedSite.YouJizz(); return; }
            else if (uri.Host.Contains("jizzhut")) { site = new ValriNo.SupportedSite.JizzHut(); return; }
            else if (uri.Host.Contains("redtube")) { site = new ValriNo.SupportedSite.RedTube(); return; }
            else if (uri.Host.Contains("xnxx")) { site = new ValriNo.SupportedSite.XNXX(); return; }
            else if (uri.Host.Contains("xhamster")) { site = new ValriNo.SupportedSite.xHamster(); return; }
            else if (uri.Host.Contains("photobucket")) { site = new ValriNo.SupportedSite.Photobucket(); return; }
            else if (uri.Host.Contains("break")) { site = new ValriNo.SupportedSite.Break(); return; }
            else if (uri.Host.Contains("liveleak")) { site = new ValriNo.SupportedSite.LiveLeak(); return; }
            else if (uri.Host.Contains("metacafe")) { site = new ValriNo.SupportedSite.Metacafe(); return; }
            else if (uri.Host.Contains("pornhub")) { site = new ValriNo.SupportedSite.PornHub(); return; }
            else if (uri.Host.Contains("youtube") || uri.Host.Contains("youtu.be")) 
            { 
                site = new ValriNo.SupportedSite.YouTube(); 
                return; 
            }
            else if (uri.Host.Contains("veoh")) { site = new ValriNo.SupportedSite.Veoh(); return; }
            else if (uri.Host.Contains("pornotube")) { site = new ValriNo.SupportedSite.PornoTube(); return; }
            else if (uri.Host.Contains("facebook")) { site = new ValriNo.SupportedSite.Facebook(); return; }
            else if (uri.Host.Contains("stupidvideos")) { site = new ValriNo.SupportedSite.StupidVideos(); return; }
            else if (uri.Host.Contains("mtvmusic")) { site = new ValriNo.SupportedSite.MtvNetworkService(); return; }
            else if (uri.Host.Contains("mtv")) { site = new ValriNo.SupportedSite.MtvNetworkService(); return; }
            else if (uri.Host.Contains("nicovideo")) { site = new ValriNo.SupportedSite.NicoVideo(); return; }
            else if (uri.Host.Contains("youporn")) { site = new ValriNo.SupportedSite.YouPorn(); return; }
            else if (uri.Host.Contains("video.google")) { site = new ValriNo.SupportedSite.GoogleVideo(); return; }
            else if (uri.Host.Contains("hulu")) { site = new ValriNo.SupportedSite.Hulu(); return; }
            else if (uri.Host.Contains("rtl-now")) { site = new ValriNo.SupportedSite.RtlNow(); return; }
            else if (uri.Host.Contains("video.google")) { site = new ValriNo.SupportedSite.GoogleVideo(); return; }
            else if (uri.Host.Contains("vevo")) { site = new ValriNo.SupportedSite.Vevo(); return; }
            else if (uri.Host.Contains("tubeplus")) { site = new ValriNo.SupportedSite.TunePlus(); return; }
            else if (uri.Host.Contains("comedycentral") ||
                uri.Host.Contains("thedailyshow") ||
                uri.Host.Contains("southparkstudios") ||
                uri.Host.Contains("colbertnation") ||
                uri.Host.Contains("atom") ||
                uri.Host.Contains("jokes") ||
                uri.Host.Contains("ultimatefighter") ||
                uri.Host.Contains("tvland") ||
                uri.Host.Contains("vh1"))
            { site = new ValriNo.SupportedSite.MtvNetworkService(); return; }
            else if (uri.Host.Contains("vkontakte") || uri.Host.Contains("vk")) 
            { site = new ValriNo.SupportedSite.VKontakte(); return; }
            else if (uri.Host.Contains("rutube")) { site = new ValriNo.SupportedSite.Rutube(); return; }
            else if (uri.Host.Contains("video.mail.ru")) { site = new ValriNo.SupportedSite.VideoMail(); return; }
            else if (uri.Host.Contains("video.yandex.ru")) { site = new ValriNo.SupportedSite.VideoYandex(); return; }
            else if (uri.Host.Contains("movieclips")) { site = new ValriNo.SupportedSite.MovieClips(); return; }
            else if (uri.Host.Contains("howcast")) { site = new ValriNo.SupportedSite.Howcast(); return; }
            else if (uri.Host.Contains("myspace")) { site = new ValriNo.SupportedSite.MySpace(); return; }
            else if (uri.Host.Contains("vimeo")) { site = new ValriNo.SupportedSite.Vimeo(); return; }
            else if (uri.Host.Contains("ted.com")) { site = new ValriNo.SupportedSite.Ted(); return; }
            else if (SnifferEnabled == false)
            {
                // With sniffing off, an unmatched host is probed for embedded links: a non-empty
                // result makes the follower itself the site, and an empty one rejects the address
                // as unsupported. With sniffing on, every unmatched host goes to the capture site
                // instead, so no exception is thrown here.
                YouTubeFollower follower = new ValriNo.SupportedSite.YouTubeFollower();
                follower.Taste(url);
                if (follower.link.Count != 0)
                {
                    site = follower; return;
                }
                else
                {
                    throw new UnsupportedSiteException();
                }
            }
            else { site = new ValriNo.SupportedSite.CaptureLibSite(); }

        }
        /// <summary>
        /// Reports only by throwing. CheckInternet can throw InternetNotConnectedException or
        /// ProxyErrorException, and the TCP connect throws SocketException when the host or port
        /// does not answer. The port comes from the URI, so an address without an explicit one uses
        /// the scheme default, 80 for http.
        /// </summary>
        internal static void IsAlive(string url)
        {
            CheckInternet();
            Uri uri = new Uri(url);
            // The connection only probes reachability; nothing is sent, and it is closed at once.
            TcpClient tClient = new System.Net.Sockets.TcpClient(uri.Host, uri.Port);
            tClient.Close();
        }
        /// <summary>
        /// Runs in two stages. A DNS lookup of a fixed public host stands for general connectivity.
        /// Then, only when the shared HttpGen settings hold a non-empty proxy, one HTTPS request is
        /// built by HttpGen and sent with a 10-second timeout. Any exception in a stage is replaced
        /// by that stage's own exception type, whatever its cause.
        /// </summary>
        private static void CheckInternet()
        {
            try
            {
                System.Net.Dns.GetHostEntry("www.google.com");
            }
            catch
            {
                throw new InternetNotConnectedException();
            }
            try
            {
                if (string.IsNullOrEmpty(GlobalSettings.HttpGen.Instance().GlobalInfo.m_proxy) == false)
                {
                    HttpWebRequest request = GlobalSettings.HttpGen.Instance().CreateRequest("https://www.google.com");
                    request.Timeout = 10000;
                    GlobalSettings.HttpGen.Instance().GetResponse(request);
                }
            }
            catch
            {
                throw new ProxyErrorException();
            }
        }
    }
}
