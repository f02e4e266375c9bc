/*
 * Resolves a page address into media information on a background thread, recording the outcome as
 * a numeric error code where zero means success. Open starts a BackgroundWorker whose work handler
 * picks a site handler through HtmlParserHelper and checks reachability. It then either parses
 * directly or, for a follower site, runs one child parser per linked address and waits on each.
 * Callers poll isCompleted, then read Error and MediaInfo. A redirect reported by the site reruns
 * the work handler on the new address, and a failed parse can be retried once through a capture
 * site when sniffing is enabled.
 */
using System;
using AlvaLin;
using System.ComponentModel;
using ValriNo.SupportedSite;
using System.Net.Sockets;
using System.Net;
using GlobalSettings;

namespace ValriNo
{
    public class HtmlParser : IParser
    {
        /// <summary>
        /// Zero means success; other values come from ParserError or ConnectionError and are reset
        /// to zero at the start of each open and before a sniffer retry.
        /// </summary>
        private uint m_error;
        /// <summary>
        /// Set false by Open and true only by the completion handler, so polling callers see true
        /// once the work handler returns, whether or not it failed.
        /// </summary>
        private bool m_isCompleted;
        private AbstractInfo m_info;
        private string m_url;
        private AbstractSite m_site;
        /// <summary>
        /// Holds the first site's identity and addresses while a redirect is reopened, so a finally
        /// block in ProcessSite can write them back onto m_info.
        /// </summary>
        private RedirectInfo m_redirectInfo;
        /// <summary>
        /// Set once a CaptureLibSite has parsed, so the finally block in ProcessSite does not start
        /// a second capture pass from inside the first one.
        /// </summary>
        private bool alreadyTryCapture;
        private bool SnifferEnabled;


        /// <summary>
        /// Sniffing stays off with this constructor, which is also how the child parsers for
        /// follower links are built.
        /// </summary>
        public HtmlParser(string url)
        {
            m_url = url;
        }
        public HtmlParser(string url, bool SnifferEnabled)
        {
            m_url = url;
            this.SnifferEnabled = SnifferEnabled;
        }
        //m_worker processing task
        private BackgroundWorker m_worker;
        #region User Method
        /// <summary>
        /// Must run before Close or Cancel, since both dereference m_worker; each call creates a
        /// fresh worker that receives the stored address as its argument.
        /// </summary>
        public void Open()
        {
            m_isCompleted = false;
            m_worker = new BackgroundWorker();
            m_worker.DoWork += new DoWorkEventHandler(m_worker_DoOpen);
            m_worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_worker_OpenCompleted);
            m_worker.WorkerSupportsCancellation = true;
            m_worker.RunWorkerAsync(m_url);
        }

        public void Close()
        {
            m_worker.Dispose();
            m_worker = null;
        }
        public void Cancel()
        {
            m_worker.CancelAsync();
        }
        public uint Error
        {
            get { return m_error; }
        }
        public bool isCompleted
        {
            get { return m_isCompleted; }
        }
        /// <summary>
        /// Get the Media information
        /// </summary>
        public AbstractInfo MediaInfo
        {
            get { return m_info; }
        }
        public SiteID CurrentSite
        {
            get
            {
                SiteID site = default(SiteID);
                if (m_site != null)
                {
                    site = m_site.SiteID;
                }
                return site;
            }
        }
        #endregion

        /// <summary>
        /// The only place that marks completion; it runs after the work handler returns.
        /// </summary>
        private void m_worker_OpenCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_isCompleted = true;
        }
        /// <summary>
        /// Only a lookup and reachability check that end without an exception lead on to
        /// processing. ProcessSite also calls this directly for redirects, so it can run nested on
        /// the same worker thread.
        /// </summary>
        private void m_worker_DoOpen(object sender, DoWorkEventArgs e)
        {
            m_site = null;
            m_error = 0;
            // Cookies live in the shared HttpGen instance, so every open clears them, including
            // redirect reopens and each child parser's open.
            HttpGen.Instance().ClearCookie();
            string url = e.Argument as string;
            try
            {
                // TryFind may prepend a scheme to url, and that rewritten value is what IsAlive
                // and processing use.
                HtmlParserHelper.TryFind(ref url, out m_site, SnifferEnabled);
                HtmlParserHelper.IsAlive(url);
            }
            catch (UnsupportedSiteException)
            {
                m_error = ParserError.UNSUPPORTED_SITE;
            }
            catch (SocketException e1)
            {
                m_error = ConnectionError.FromSocketException(e1);
            }
            catch (InternetNotConnectedException)
            {
                m_error = ConnectionError.NetworkDown;
            }
            catch (ProxyErrorException)
            {
                m_error = ConnectionError.ProxyError;
            }
            catch (Exception)
            {
                // Any other failure, such as an address the Uri constructor cannot parse, is
                // reported as an input error.
                m_error = ParserError.INPUT_URL_ERROR;
            }

            if(m_error == 0)
            {
                if(m_site is IFollower)
                {
                    ProcessFollowSite(url);
                }
                else
                {
                    ProcessSite(url);
                }
            }
        }
        /// <summary>
        /// With exactly one link the child's result replaces this parser's own. With zero or
        /// several links a list is built, and failing children are left out without touching
        /// m_error. Each child is polled every 100 ms, blocking this worker until all are done.
        /// </summary>
        private void ProcessFollowSite(string url)
        {
            IFollower follower = m_site as IFollower;
            if (follower.Link.Count == 1)
            {
                HtmlParser parser = new HtmlParser(follower.Link[0]);
                parser.Open();
                while (!parser.isCompleted)
                {
                    System.Threading.Thread.Sleep(100);
                }
                // If the single child fails, its error is this parser's and m_info stays as it was.
                if (parser.m_error == 0)
                {
                    this.m_info = parser.m_info;
                }
                else
                {
                    m_error = parser.m_error;
                    return;
                }
            }
            else
            {
                // Example: three links where the second fails yield a list with two entries and
                // m_error still zero.
                this.m_info = new ListVideoInfo();
                this.m_info.m_title = follower.Title;
                for (int i = 0; i < follower.Link.Count; i++)
                {
                    HtmlParser parser = new HtmlParser(follower.Link[i]);
                    parser.Open();
                    while (!parser.isCompleted)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    if (parser.m_error == 0)
                    {
                        (this.m_info as ListVideoInfo).m_videoInfo.Add(parser.m_info as SingleVideoInfo);
                    }
                }
            }
            this.m_info.m_siteID = m_site.SiteID;
        }
        /// <summary>
        /// Runs login, then parse. VIDEO_FROM_OTHER_SITE means a redirect: the redirect address is
        /// reopened, and the original address and site are restored afterwards.
        /// </summary>
        private void ProcessSite(string url)
        {
            #region Normal Process
            try
            {
                // CheckLogin only sets m_error, so the check below decides whether parsing runs.
                CheckLogin(m_site, url);
                if (m_error == 0)
                {
                    m_error = m_site.Parse(url, out m_info);
                    if (m_site is CaptureLibSite)
                    {
                        alreadyTryCapture = true;
                    }
                    if (m_error == ParserError.VIDEO_FROM_OTHER_SITE)
                    {
                        m_redirectInfo = new RedirectInfo();
                        // Saved before reopening because the nested run overwrites m_site, m_info
                        // and m_error.
                        m_redirectInfo.m_originalUrl = m_info.m_url;
                        m_redirectInfo.m_siteID = m_site.SiteID;
                        m_redirectInfo.m_redirectUrl = m_info.m_redirectUrl;
                        // The nested run's own finally block restores the saved fields and clears
                        // m_redirectInfo when it succeeds; otherwise the outer finally sees the
                        // nested error.
                        m_worker_DoOpen(this, new DoWorkEventArgs(m_info.m_redirectUrl));
                    }
                }
            }
            catch (ValriNo.SupportedSite.ParserException)
            {
                m_error = ParserError.PARSING_ERROR;
            }
            catch(WebException e)
            {
                m_error = ConnectionError.FromWebException(e);
            }
            catch (SocketException e2)
            {
                m_error = ConnectionError.FromSocketException(e2);
            }
            catch (Exception)
            {
                m_error = ParserError.UNKNOWN_ERROR;
            }
            finally
            {
                // A result that is a single video with no links counts as a failure for the
                // sniffer decision but leaves m_error at zero.
                bool hasError = false;
                if (m_error != 0)
                {
                    hasError = true;
                }
                else if (m_error == 0 && m_info is SingleVideoInfo && (m_info as SingleVideoInfo).VideoLink.Count == 0)
                {
                    hasError = true;
                }
                else if (m_redirectInfo != null)
                {
                    // Puts back the first site's ID and address, so callers see the page they
                    // asked for, with the redirect address kept alongside.
                    m_info.m_siteID = m_redirectInfo.m_siteID;
                    m_info.m_url = m_redirectInfo.m_originalUrl;
                    m_info.m_redirectUrl = m_redirectInfo.m_redirectUrl;
                    m_redirectInfo = null;
                }
                if (hasError && SnifferEnabled && (alreadyTryCapture == false))
                {
                    ProcessSniffer();
                }
            }
            #endregion
        }
        /// <summary>
        /// Swaps in a capture site and reparses the address given to the constructor, not a
        /// scheme-prefixed or redirect address, after clearing the error.
        /// </summary>
        private void ProcessSniffer()
        {
            //进入嗅探模式
            if (SnifferEnabled)
            {
                m_site = new CaptureLibSite();
                m_error = 0;
                alreadyTryCapture = true;
                ProcessSite(m_url);
            }
        }
        /// <summary>
        /// m_error is left unchanged when stored login data exists and login succeeds, or when no
        /// login data exists and login is optional.
        /// </summary>
        private void CheckLogin(AbstractSite site, string url)
        {
            if (site.LoginInfoExists())
            {
                if (site.Login(url) == false)
                    m_error = ParserError.LOGIN_FAILED;
            }
            else if (site.MandatoryLogin)
            {
                m_error = ParserError.AUTH_NEEDED;
                return;
            }
        }

        /// <summary>
        /// Plain holder for the three values ProcessSite saves across a redirect reopen.
        /// </summary>
        internal class RedirectInfo
        {
            public SiteID m_siteID;
            public string m_originalUrl;
            public string m_redirectUrl;
        }
    }
}
