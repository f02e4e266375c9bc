using System;
using AlvaLin;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// The sniffer's fallback for any page: the plain scan, with CAPTURELIB_EMPTY_LIST when it
    /// finds nothing.
    /// </summary>
    public class CaptureLibSite : AbstractSite
    {
        public override SiteID SiteID
        {
            get { return SiteID.Universal; }
        }

        public override UInt32 Parse(string url, out AbstractInfo info)
        {
            UInt32 error = base.Parse(url, out info);
            return error == ParserError.VIDEO_FILE_NOT_FOUND ? ParserError.CAPTURELIB_EMPTY_LIST : error;
        }
    }
}
