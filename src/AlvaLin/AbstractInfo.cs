/*
 * Abstract base for every info type: it holds the title, page and redirect urls, the thumbnail and
 * the site id.
 */
using System;
using System.Xml.Serialization;

namespace AlvaLin
{
    /// <summary>
    /// XmlInclude lets XmlSerializer read and write these subclasses through an AbstractInfo
    /// reference, so a new subclass must be listed here too.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(AlvaLin.FullEpisodeInfo))]
    [XmlInclude(typeof(AlvaLin.SingleVideoInfo))]
    [XmlInclude(typeof(AlvaLin.ListListVideoInfo))]
    [XmlInclude(typeof(AlvaLin.ListVideoInfo))]
    [XmlInclude(typeof(AlvaLin.UserChannelInfo))]
    public abstract class AbstractInfo
    {
        public string m_title;

        public string m_url;
        public string m_redirectUrl;

        public string m_thumbnail;

        public SiteID m_siteID;

        protected AbstractInfo()
        {
        }
    }
}
