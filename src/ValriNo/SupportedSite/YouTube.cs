using AlvaLin;
using GlobalSettings;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// Keeps the shared scan but overrides Login with a real sign-in.
    /// </summary>
    public class YouTube : AbstractSite
    {
        public override SiteID SiteID
        {
            get { return SiteID.Youtube; }
        }

        /// <summary>
        /// Signs in with the LoginInfo stored for SiteID.Youtube.
        /// </summary>
        public override bool Login(string url)
        {
            // The indexer throws KeyNotFoundException when no login is stored. LoginInfoExists
            // tells whether this lookup will find an entry.
            LoginInfo login = HttpGen.Instance().GlobalInfo.Logins[(uint)SiteID.Youtube];
            string page = null;
            // The page filled in by the sign-in is discarded; only the success flag is returned.
            return HTTPOperations.loginToYouTube(login.m_login, login.m_password, ref page);
        }
    }
}
