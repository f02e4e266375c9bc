using System.Collections.Generic;
using System.Text.RegularExpressions;
using AlvaLin;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// Any page with YouTube players or video addresses in it.
    /// </summary>
    public class YouTubeFollower : AbstractSite, IFollower
    {
        public List<string> link = new List<string>();

        private string m_title;

        public override SiteID SiteID
        {
            get { return SiteID.Universal; }
        }

        public List<string> Link
        {
            get { return link; }
        }

        public string Title
        {
            get { return m_title; }
        }

        /// <summary>
        /// Fetches the page, takes its title and adds each distinct YouTube player or video
        /// address in it to link, as written there.
        /// </summary>
        public void Taste(string url)
        {
            string page = null;
            HTTPOperations.requestSource(url, ref page);
            m_title = PageTitle(page);
            foreach (Match m in Regex.Matches(page, @"https?://(?:[\w-]+\.)*(?:youtube\.com(?::\d+)?/(?:embed/|v/|watch\?v=)|youtu\.be(?::\d+)?/)[\w-]+"))
            {
                if (!link.Contains(m.Value))
                {
                    link.Add(m.Value);
                }
            }
        }
    }
}
