/*
 * Keeps a list of finished downloads bound to one file path and stores it as XML. Load replaces
 * the whole list with the file's contents, so items added in memory before Load are lost. Save
 * overwrites the file with the current list. Each item is a struct copied from a QualityInfo and a
 * SingleVideoInfo when it is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace AlvaLin
{
    [Serializable]
    public sealed class DownloadHistory
    {
        private readonly string filename;

        public IList<DownloadHistoryItem> Downloads
        {
            get { return this.m_downloads; }
        }

        /// <summary>
        /// Load swaps in a new list, so a reference taken from Downloads before Load no longer
        /// tracks this history.
        /// </summary>
        private IList<DownloadHistoryItem> m_downloads = new List<DownloadHistoryItem>();

        public DownloadHistory(string filename)
        {
            // A path made only of whitespace is rejected as well as a null or empty one.
            if (string.IsNullOrWhiteSpace(filename))
            {
                throw new ArgumentNullException("Filename is null or empty!");
            }

            this.filename = filename;
        }

        public void Load()
        {
            var ser = new XmlSerializer(typeof(List<DownloadHistoryItem>));
            // FileMode.Open throws FileNotFoundException when the history file does not exist yet;
            // the reader prohibits DTDs and has no resolver, so no external entities are fetched.
            using (var fs = new FileStream(this.filename, FileMode.Open, FileAccess.Read))
            using (var reader = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                this.m_downloads = (List<DownloadHistoryItem>)ser.Deserialize(reader);
            }
        }

        public void Save()
        {
            var ser = new XmlSerializer(typeof(List<DownloadHistoryItem>));
            // FileMode.Create truncates an existing file before the list is written.
            using (var fs = new FileStream(this.filename, FileMode.Create, FileAccess.Write))
            {
                ser.Serialize(fs, this.m_downloads);
            }
        }

        [Serializable]
        public struct DownloadHistoryItem
        {
            // Url the video was grabbed from
            public string PageUrl { get; set; }

            // Title of the video
            public string Title { get; set; }

            // Video format/container
            public FormatType Format { get; set; }

            // Size of the file
            public long Size { get; set; }

            // Duration
            public long Duration { get; set; }

            // Download completition datetime
            public DateTime DownloadCompletedTime { get; set; }

            /// <summary>
            /// Size and format come from the chosen quality, while url, title and duration come
            /// from the video.
            /// </summary>
            public DownloadHistoryItem(QualityInfo qInfo, SingleVideoInfo vInfo)
                : this()
            {
                this.PageUrl = vInfo.m_url;
                this.Title = vInfo.m_title;
                this.Format = qInfo.m_formatType;
                this.Size = qInfo.m_size;
                this.Duration = vInfo.m_duration;
                // The completion time is the UTC clock at the moment the item is constructed.
                this.DownloadCompletedTime = DateTime.UtcNow;
            }
        }
    }
}
