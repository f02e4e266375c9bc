/*
 * Per-track download details: the track type and number, plus demux data whose SampleSizeInfo list
 * stays null until it is assigned.
 */
using System.Collections.Generic;

namespace AlvaLin
{
    public sealed class TrackDownloadInfo
    {
        public FM_TrackType TrackType { get; set; }

        public uint TrackNumber { get; set; }

        public DemuxInfoType DemuxInfo { get; set; }

        public TrackDownloadInfo()
        {
            // The demux holder is created right away, so only its list needs null checks.
            this.DemuxInfo = new DemuxInfoType();
        }

        public class DemuxInfoType
        {
            public List<int> SampleSizeInfo { get; set; }

            public DemuxInfoType()
            {   
            }
        }
    }
}
