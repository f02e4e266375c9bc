/*
 * Chooses how a video's links are checked, from the site the video came from: either plain HTTP
 * requests or opening the media with the FFMpeg-based source. Unlisted sites, and most listed
 * ones, get FFMpeg. Detector calls this once when Open is given Auto.
 */
using AlvaLin;

namespace ValriNo
{
    static class AutoDetectHelper
    {
        internal static void Detect(SingleVideoInfo vInfo, out DetectMode mode)
        {
            // Every branch below also assigns mode, so this line only meets the out-parameter rule
            // up front.
            mode = DetectMode.FFMpeg;
            switch (vInfo.m_siteID)
            {
                case SiteID.Vimeo:
                    mode = DetectMode.FMHttpRequest;
                    break;
                case SiteID.Youku:
                case SiteID.Niconico:
                case SiteID.Iwara:
                case SiteID.Tudou:
                    // A redirect pointing to a YouTube page is checked with HTTP requests. The
                    // match is a case-sensitive substring test, so a redirect containing "YouTube"
                    // in capitals falls through to FFMpeg.
                    if (vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("youtube"))
                        mode = DetectMode.FMHttpRequest;
                    else
                        mode = DetectMode.FFMpeg;
                    break;
                case SiteID.Rai:
                    mode = DetectMode.FMHttpRequest;
                    break;
                case SiteID.Metacafe:
                    mode = DetectMode.FMHttpRequest;
                    break;
                case SiteID.SoundCloud:
                    mode = DetectMode.FMHttpRequest;
                    break;
                case SiteID.NatGeoChannel:
                    mode = DetectMode.FMHttpRequest;
                    break;
                case SiteID.Lastfm:
                    mode = DetectMode.FMHttpRequest;
                    break;
                case SiteID.Ridus:
                    if (vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("youtube"))
                        mode = DetectMode.FMHttpRequest;
                    else
                        mode = DetectMode.FFMpeg;
                    break;
                case SiteID.Universal:
                    // For a Universal site, HTTP requests are used when the redirect mentions
                    // youtube or rutube, or when the info says FFMpeg detection can't be used. For
                    // example, a null redirect with canUseFFMpegDetect false gives FMHttpRequest.
                    if (vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("youtube"))
                        mode = DetectMode.FMHttpRequest;
                    else if (vInfo.m_redirectUrl != null && vInfo.m_redirectUrl.Contains("rutube"))
                        mode = DetectMode.FMHttpRequest;
                    else if (!vInfo.canUseFFMpegDetect)
                        mode = DetectMode.FMHttpRequest;
                    else mode = DetectMode.FFMpeg;

                    break;
                case SiteID.Youtube:
                case SiteID.Nettavisen:
                case SiteID.UkrStream:
                case SiteID.VKontakte:
                case SiteID.YouPorn:
                case SiteID.Igi:
                case SiteID.MoeVideo:
                case SiteID.Kloop:
                case SiteID.Egghead:
                    mode = DetectMode.FFMpeg;
                    break;
                case SiteID.GorodKz:
                    mode = DetectMode.FMHttpRequest;
                    break;
                default:
                    mode = DetectMode.FFMpeg;
                    break;
            }
        }
    }
}
