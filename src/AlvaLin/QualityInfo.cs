/*
 * Describes one downloadable stream of a video: its url, format, size, codec snapshots, connection
 * details and the cookies needed to fetch it. The url constructor copies the cookies for that url
 * from the shared HttpGen cookie jar into serializable form. The second constructor takes a list
 * that is already built instead. SingleVideoInfo.AddVideoLinkInfo sets the page url and site id
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using GlobalSettings;

namespace AlvaLin
{
    [Serializable]
    public class QualityInfo
    {
        public string                               m_url;
        public string                               m_pageUrl;
        public SiteID                               m_siteID;

        public Protocol                             m_protocol;
        public int                                  m_qualityID;

        public FormatType                           m_formatType;

        public long                                 m_size;

        public FormatCodecAudioAdapter              m_audio = new FormatCodecAudioAdapter();
        public FormatCodecVideoAdapter              m_video = new FormatCodecVideoAdapter();
      
        public RtmpConnectionInfo                   m_rtmpConnectionInfo;
        public List<SerializeableCookie>            m_cookie = new List<SerializeableCookie>();
        /// <summary>
        /// Multi-threaded download is on by default for every new instance.
        /// </summary>
        public bool                                 m_useMultiThreadDownload = true; 

        public bool IPodQuality;

        public QualityInfo(string url)
        {
            // Rejects null and empty urls; new Uri below also throws UriFormatException for a
            // relative or malformed url.
            if (String.IsNullOrEmpty(url))
            {
                throw new Exception("Url cannot be null!");
            }

            m_url = url;
            // An instance built from a url starts as FLV until the caller sets another format.
            m_formatType = FormatType.FLV;

            // Only the cookies the shared container would send to this url are taken, and each is
            // kept as name, value, domain and path.
            System.Net.CookieCollection coll = GlobalSettings.HttpGen.Instance().Cookie.GetCookies(new Uri(url));

            foreach (System.Net.Cookie c in coll)
            {
                var serializeableCookie = new SerializeableCookie();
                serializeableCookie.Name = c.Name;
                serializeableCookie.Value = c.Value;
                serializeableCookie.Domain = c.Domain;
                serializeableCookie.Path = c.Path;
                this.m_cookie.Add(serializeableCookie);
            }
        }

        public QualityInfo(string url, List<SerializeableCookie> cookieList)
        {
            if (String.IsNullOrEmpty(url))
            {
                throw new Exception("Url cannot be null!");
            }

            m_url = url;
            m_formatType = FormatType.FLV;
            // The caller's list is stored by reference, so later changes to it show up here.
            m_cookie = cookieList;
        }

        /// <summary>
        /// Used by XmlSerializer; fields stay at their defaults and the cookie list starts empty.
        /// </summary>
        public QualityInfo()
        {
        }
    }
}
