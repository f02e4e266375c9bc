/*
 * Checks every quality link of one video on thread-pool workers and merges their findings into the
 * shared SingleVideoInfo. Open sets a pending counter to the link count, picks a mode and queues
 * one worker per link. Each worker passes its DetectResult to ProcessDetectResult, which under one
 * lock fills in defaults, drops dead links and counts down until isCompleted turns true.
 */
using System.Net;
using ValriNo;
using System.Collections.Generic;
using GlobalSettings;
using System.Drawing;

namespace AlvaLin
{
    public class Detector : IDetector
    {
        /// <summary>
        /// Returns true on every path. Behind a proxy, FFMpeg falls back to HTTP requests. Auto
        /// picks a mode per site and calls Open again, which resets the counter. DontDetect marks
        /// the work done without checking any link.
        /// </summary>
        public bool Open(SingleVideoInfo info, DetectMode level)
        {
            m_needProcess = info.VideoLink.Count;
            m_videoInfo = info;
            DetectorHelper.AssingProtocol(m_videoInfo);
            if (HttpGen.Instance().UseProxy && level == DetectMode.FFMpeg)
                level = DetectMode.FMHttpRequest;
            if (level == DetectMode.FMHttpRequest || level == DetectMode.FFMpeg)
                ProcessDetect(info, level);
            else if (level == DetectMode.Auto)
            {
                AutoDetectHelper.Detect(info, out level);
                Open(info, level);
            }
            else if (level == DetectMode.DontDetect)
                m_needProcess = 0;

            return true;
        }

        private void ProcessDetect(SingleVideoInfo info, DetectMode level)
        {
            // Workers remove dead links from VideoLink while this loop runs, so it walks a copy.
            foreach (QualityInfo link in info.VideoLink.ToArray())
            {
                // RTMP links always take the request path, because the FFMpeg path fetches the
                // file through an HTTP request.
                if (level == DetectMode.FMHttpRequest || link.m_protocol == Protocol.rtmp)
                    System.Threading.ThreadPool.QueueUserWorkItem((object o) => { ProcessDetectResult(DetectorHelper.ProcessNormalDetect(link)); });
                else
                {
                    // Each FFMpeg worker gets its own media source, created here on the queuing
                    // thread and captured by the lambda.
                    PrineLinSourceLib.MediaSourceFile mSource = (PrineLinSourceLib.MediaSourceFile)System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("6F4CD50A-D00D-4816-A908-652393DD3076")));
                    System.Threading.ThreadPool.QueueUserWorkItem((object o) => ProcessDetectResult(DetectorHelper.ProcessFFMpegDetect(link, mSource)));
                }
            }
        }

        /// <summary>
        /// A dead link is removed from VideoLink. A live one gets fallbacks for missing values:
        /// frame rate 0 becomes 25, sample rate 0 becomes 44100 and 0 channels become 2. Both cases
        /// count down, so isCompleted follows the number of finished workers.
        /// </summary>
        private void ProcessDetectResult(DetectorHelper.DetectResult r)
        {
            lock (m_lock)
            {
                if (r.isAlive)
                {
                    // Taken from the first live result that reports a nonzero duration.
                    if (m_videoInfo.m_duration == 0)
                        m_videoInfo.m_duration = r.duration;

                    if (System.Math.Abs(r.QualityInfo.m_video.FrameRate) < System.Double.Epsilon)
                        r.QualityInfo.m_video.FrameRate = 25;
                    if (r.QualityInfo.m_audio.SampleRate == 0)
                        r.QualityInfo.m_audio.SampleRate = 44100;
                    if (r.QualityInfo.m_audio.Channels == 0)
                        r.QualityInfo.m_audio.Channels = 2;
                    // The first worker preview is kept. Otherwise a thumbnail URL, if present, is
                    // downloaded and assigned; this replaces any earlier preview, or sets null if
                    // the download fails.
                    if (m_videoInfo.PreviewBitmap == null && r.preview != null)
                        m_videoInfo.PreviewBitmap = r.preview;
                    else if (!string.IsNullOrEmpty(m_videoInfo.m_thumbnail))
                        m_videoInfo.PreviewBitmap = ProcessPreview(m_videoInfo.m_thumbnail, r.QualityInfo);
                }
                else
                    m_videoInfo.VideoLink.Remove(r.QualityInfo);
                --m_needProcess;
            }
        }

        private static Bitmap ProcessPreview(string url, QualityInfo qInfo)
        {
            HttpWebRequest req = null;
            HttpWebResponse resp = null;
            Bitmap bitmap = null;
            try
            {
                req = HttpGen.Instance().CreateRequest(url);
                resp = HttpGen.Instance().GetResponse(req);
            }
            catch
            {
                // On any failure the request is retried once with the link's cookies; if that
                // fails too, there is no preview.
                try
                {
                    req = HttpGen.Instance().CreateRequest(url, SerializeableCookie.Convert(qInfo.m_cookie));
                    resp = HttpGen.Instance().GetResponse(req);
                }
                catch
                {
                    return null;
                }
            }
            // GDI+ needs a bitmap's source stream for the bitmap's lifetime, so the decoded image
            // is copied into a bitmap of its own before the stream is closed. An answer that is
            // not an image gives no preview.
            try
            {
                using (System.IO.Stream s = resp.GetResponseStream())
                using (Bitmap decoded = new Bitmap(s))
                    bitmap = new Bitmap(decoded);
            }
            catch
            {
                return null;
            }

            return bitmap;
        }

        /// <summary>
        /// False before Open runs, since the counter starts at -1.
        /// </summary>
        public bool isCompleted
        {
            get
            {
                return (m_needProcess == 0);
            }
        }

        /// <summary>
        /// Always 0; failures show only as links dropped from VideoLink.
        /// </summary>
        public uint Error
        {
            get { return 0; }
        }

        int m_needProcess = -1;
        object m_lock = new object();
        SingleVideoInfo m_videoInfo;
    }
}
