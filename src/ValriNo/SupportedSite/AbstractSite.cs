using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using AlvaLin;
using GlobalSettings;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// Base of the site handlers. No site's own page format is known, so Parse is one plain scan
    /// that every site shares.
    /// </summary>
    public abstract class AbstractSite
    {
        private static readonly Dictionary<string, int> Formats = new Dictionary<string, int>
        {
            { "flv", FormatType.FLV }, { "mp4", FormatType.MP4 }, { "3gp", FormatType.GP3 },
            { "aac", FormatType.AAC }, { "mpg", FormatType.MPG }, { "webm", FormatType.WEBM },
        };

        public abstract SiteID SiteID { get; }

        /// <summary>
        /// No site is known to need sign-in.
        /// </summary>
        public bool MandatoryLogin
        {
            get { return false; }
        }

        /// <summary>
        /// GlobalInfo.Logins is keyed by the numeric SiteID.
        /// </summary>
        public bool LoginInfoExists()
        {
            return HttpGen.Instance().GlobalInfo.Logins.ContainsKey((uint)SiteID);
        }

        /// <summary>
        /// The base has no sign-in, so it fails.
        /// </summary>
        public virtual bool Login(string url)
        {
            return false;
        }

        /// <summary>
        /// Builds a SingleVideoInfo with the page's title, its og:image thumbnail and one link for
        /// each distinct http, https or rtmp address whose path ends in an extension FormatType
        /// knows. With no such address, an embedded player of another known site and host gives
        /// VIDEO_FROM_OTHER_SITE with m_redirectUrl set to it, and nothing gives
        /// VIDEO_FILE_NOT_FOUND. An empty page throws ParserException.
        /// </summary>
        public virtual UInt32 Parse(string url, out AbstractInfo info)
        {
            string page = null;
            HTTPOperations.requestSource(url, ref page);
            if (String.IsNullOrEmpty(page))
            {
                throw new ParserException();
            }

            SingleVideoInfo video = new SingleVideoInfo();
            video.m_url = url;
            video.m_siteID = SiteID;
            video.m_title = PageTitle(page);
            Match thumbnail = Regex.Match(page, "<meta[^>]+property=[\"']og:image[\"'][^>]+content=[\"']([^\"']+)", RegexOptions.IgnoreCase);
            if (thumbnail.Success)
            {
                video.m_thumbnail = WebUtility.HtmlDecode(thumbnail.Groups[1].Value);
            }
            info = video;

            List<string> seen = new List<string>();
            foreach (Match m in Regex.Matches(page, "(?:https?|rtmp)://[^\\s\"'<>]+"))
            {
                Uri address;
                int format;
                if (!seen.Contains(m.Value) && Uri.TryCreate(m.Value, UriKind.Absolute, out address) &&
                    Formats.TryGetValue(Path.GetExtension(address.AbsolutePath).TrimStart('.').ToLowerInvariant(), out format))
                {
                    seen.Add(m.Value);
                    QualityInfo quality = new QualityInfo(m.Value);
                    quality.m_formatType = format;
                    video.AddVideoLinkInfo(quality);
                }
            }
            if (video.VideoLink.Count != 0)
            {
                return 0;
            }

            foreach (Match m in Regex.Matches(page, "<(?:iframe|embed)[^>]+src=[\"']([^\"']+)", RegexOptions.IgnoreCase))
            {
                string player = new Uri(new Uri(url), WebUtility.HtmlDecode(m.Groups[1].Value)).AbsoluteUri;
                AbstractSite site;
                HtmlParserHelper.TryFind(ref player, out site, true);
                if (site.SiteID != SiteID.Universal && site.SiteID != SiteID && new Uri(player).Host != new Uri(url).Host)
                {
                    video.m_redirectUrl = player;
                    return ParserError.VIDEO_FROM_OTHER_SITE;
                }
            }
            return ParserError.VIDEO_FILE_NOT_FOUND;
        }

        protected static string PageTitle(string page)
        {
            Match title = Regex.Match(page, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value).Trim() : null;
        }
    }
}
