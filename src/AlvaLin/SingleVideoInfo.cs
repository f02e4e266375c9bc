/*
 * One video page with its duration, flags and the quality streams that can be downloaded from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace AlvaLin
{
    [Serializable]
    public class SingleVideoInfo : AbstractInfo
    {
        public List<QualityInfo> VideoLink
        {
            get { return m_videoLink; }
        }

        /// <summary>
        /// The stream is stamped with this video's url and site id when it is added, so set m_url
        /// and m_siteID first; later changes are not copied.
        /// </summary>
        public void AddVideoLinkInfo(QualityInfo info)
        {
            info.m_pageUrl = this.m_url;
            info.m_siteID = this.m_siteID;

            m_videoLink.Add(info);
        }

        private List<QualityInfo> m_videoLink = new List<QualityInfo>();

        public long m_duration;

        public bool canUseFFMpegDetect = true;

        /// <summary>
        /// Bitmap cannot be written by XmlSerializer, so it is skipped and is null after a reload.
        /// </summary>
        [XmlIgnore]
        public Bitmap PreviewBitmap;

        public bool IsCopyrightVideo;

        public bool AllowEmbed = true;

        public string SourcePage;

    }
}
