/*
 * Runs the per-link checks for Detector: tagging the protocol from the URL, a response-only HTTP
 * check, an RTMP check that parses the stream's text output, and an FFMpeg check. The FFMpeg check
 * downloads the start of the file to a temp file and opens it with a COM media source. Each check
 * fills the link's QualityInfo in place and returns a DetectResult saying whether the link is
 * alive. The RTMP and FFMpeg checks share one static lock, so only one of them runs at a time.
 */
using System;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using ValriNo;
using AlvaLin;
using GlobalSettings;
using MyDownloader.Extension.Protocols;

namespace ValriNo
{
    public static partial class DetectorHelper
    {
        /// <summary>
        /// One worker's outcome. Only the FFMpeg check sets duration and preview.
        /// </summary>
        internal class DetectResult
        {
            internal bool isAlive;
            internal QualityInfo QualityInfo;
            internal long duration;
            internal Bitmap preview;
        }

        public static void AssingProtocol(SingleVideoInfo vInfo)
        {
            foreach (QualityInfo q in vInfo.VideoLink)
                DetectorHelper.AssingProtocol(ref q.m_protocol, q.m_url);
        }

        public static void AssingProtocol(ref Protocol protocol, string url)
        {
            Match m = Regex.Match(url, "^http://");
            if (m.Success)
                protocol = Protocol.http;

            m = Regex.Match(url, "^rtmp.?://");
            if (m.Success)
                protocol = Protocol.rtmp;
        }

        /// <summary>
        /// Sends one request with the link's cookies and a 30-second timeout for http links. Any
        /// exception marks the link dead. On success the size becomes the response's ContentLength,
        /// which is -1 when the server sends no length. A link with neither protocol is reported
        /// alive and untouched.
        /// </summary>
        internal static DetectResult ProcessNormalDetect(QualityInfo link)
        {
            DetectResult result = new DetectResult();
            result.isAlive = true;
            result.QualityInfo = link;

            if (link.m_protocol == Protocol.http)
            {
                HttpWebRequest req = HttpGen.Instance().CreateRequest(link.m_url, SerializeableCookie.Convert(link.m_cookie));
                req.Timeout = 30000;
                HttpWebResponse resp = null;
                try
                {
                    resp = HttpGen.Instance().GetResponse(req);
                }
                catch (Exception)
                {
                    result.isAlive = false;
                }

                if (result.isAlive)
                {
                    link.m_size = resp.ContentLength;
                    resp.Close();
                }

                
            }
            else if (link.m_protocol == Protocol.rtmp)
            {
                ProcessRTMPDetect(link, result);
            }

            return result;
        }

        private static object m_lock = new object();

        /// <summary>
        /// Reads the stream in 1 KB chunks every 100 ms until it reports that progress has started.
        /// An empty read before then, or any exception, marks the link dead. The text output is
        /// parsed only after the stream is closed.
        /// </summary>
        private static void ProcessRTMPDetect(QualityInfo link, DetectResult r)
        {
            lock (m_lock)
            {
                RtmpProtocolStream str = new RtmpProtocolStream(link);
                try
                {
                    byte[] buffer = new byte[1024];
                    while (!str.progressIsStarted)
                    {
                        if (str.Read(buffer, 0, buffer.Length) == 0)
                            throw new Exception();

                        System.Threading.Thread.Sleep(100);
                    }
                }
                catch
                {
                    r.isAlive = false;
                }
                finally
                {
                    str.Close();
                }

                if (!r.isAlive)
                    return;

                string output = str.rtmpDumpOutput;
                // Each value is the first number found after its key on the same line; a missing
                // key gives 0.
                link.m_video.Height = ExtractInt(output, @"height.+?(\d+)");
                link.m_video.Width = ExtractInt(output, @"width.+?(\d+)");

                int vCodecID = ExtractInt(output, @"videocodecid.+?(\d+)");
                if (vCodecID == 2)
                    link.m_video.CodecID = CodecID.H263;
                else if (vCodecID == 4)
                    link.m_video.CodecID = CodecID.VP6F;
                else if (vCodecID == 7)
                    link.m_video.CodecID = CodecID.H264;

                int aCodecID = ExtractInt(output, @"audiocodecid.+?(\d+)");
                if (aCodecID == 2)
                    link.m_audio.CodecID = CodecID.MP3;
                else if (aCodecID == 10)
                    link.m_audio.CodecID = CodecID.AAC;


                // These patterns need a decimal point, so a rate written without one reads as 0.
                // For example, rates 800.0 and 128.0 give rate 116.0, and with duration 60.0 the
                // size is 116 * 60 * 1024 = 7127040. With both rates 0 the size stays as it was.
                double vDataRate = ExtractDouble(output, @"videodatarate.+?(\d+?\.\d+)");
                double aDataRate = ExtractDouble(output, @"audiodatarate.+?(\d+?\.\d+)");
                double duration = ExtractDouble(output, @"duration.+?(\d+?\.\d+)");
                double rate = (vDataRate + aDataRate) / 8;
                if (rate > 0)
                    link.m_size = (long)(rate * duration * 1024);

                link.m_video.FrameRate = ExtractDouble(output, @"videoframerate.+?(\d+?\.\d+)");
                link.m_audio.Channels = ExtractInt(output, @"audiochannels.+?(\d+)");
                // Without an audiochannels value, a "stereo TRUE" line means 2 channels. Otherwise
                // 0 stays, and ProcessDetectResult later turns it into 2.
                if (link.m_audio.Channels == 0)
                {
                    Match m = Regex.Match(output, @"stereo\s+TRUE");
                    link.m_audio.Channels = m.Success ? 2 : 0;
                }

                link.m_audio.SampleRate = ExtractInt(output, @"audiosamplerate.+?(\d+)");
            }
        }

        /// <summary>
        /// Returns group 1 of the first match as an invariant-culture number. It returns 0 when the
        /// pattern fails (the empty group makes the conversion throw) or when the digits overflow
        /// Int32. For example, "height: 480" gives 480.
        /// </summary>
        static int ExtractInt(string output, string pattern)
        {
            int result = 0;
            Match m = Regex.Match(output, pattern);
            try
            {
                result = Convert.ToInt32(m.Groups[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Same as ExtractInt for doubles; the invariant culture reads "29.97" as 29.97 whatever
        /// the machine's locale.
        /// </summary>
        static double ExtractDouble(string output, string pattern)
        {
            double result = 0;
            Match m = Regex.Match(output, pattern);
            try
            {
                result = Convert.ToDouble(m.Groups[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// HotFile links are fetched with the shorter, older headers. A failed request marks the
        /// link dead. Otherwise the link stays alive even if the file never opens, and only what
        /// was found before the loop ends is filled in.
        /// </summary>
        internal static DetectResult ProcessFFMpegDetect(QualityInfo link, PrineLinSourceLib.MediaSourceFile mSource)
        {
            lock (m_lock)
            {
                DetectResult result = new DetectResult();
                result.QualityInfo = link;
                result.isAlive = true;
                System.IO.Stream inStream = null;

                try
                {
                    if (link.m_siteID != SiteID.HotFile)
                        inStream = GetResponceStream(result, inStream);
                    else
                        inStream = GetResponceStreamOld(result, inStream);
                }
                catch
                {
                    result.isAlive = false;
                    return result;
                }

                // GetTempFileName creates the empty file, which is why FileMode.Open works; the
                // file is deleted at the end.
                string pFile = System.IO.Path.GetTempFileName();
                System.IO.FileStream oStream = new System.IO.FileStream(pFile, System.IO.FileMode.Open, System.IO.FileAccess.Write);
                bool result_open = false;
                int readSize = 0;
                // Reads 20 KB chunks until the source opens with a nonzero width and a preview,
                // the response ends, or 10 MB are written. From 128 KB on, Open is retried after
                // every chunk. Six chunks give 122880 bytes, short of 131072, so the first try
                // comes after the seventh chunk, at 143360 bytes.
                while (!result_open && inStream.CanRead && oStream.Position < 10 * 1024 * 1024)
                {
                    byte[] buff = new byte[20 * 1024];
                    int bytesRead = inStream.Read(buff, 0, buff.Length);
                    if (bytesRead == 0)
                        break;
                    oStream.Write(buff, 0, bytesRead);
                    readSize += bytesRead;

                    if (readSize >= 128 << 10)
                    {
                        result_open = mSource.Open(pFile) == 0;
                        if (result_open)
                        {
                            ProcessOpen(mSource, result);
                            // A zero width or a failed preview resets result_open, so reading goes
                            // on and Open is tried again with more data.
                            if (result.QualityInfo.m_video.Width == 0) result_open = false;
                            try
                            {
                                ProcessPreview(mSource, result);
                            }
                            catch
                            {
                                result_open = false;
                            }
                        }
                    }
                }

                mSource.Close();
                inStream.Close();
                oStream.Close();
                System.IO.File.Delete(pFile);
                return result;
            }
        }

        /// <summary>
        /// Copies the opened source's video and audio track formats into the link, and its
        /// duration into the result.
        /// </summary>
        private static void ProcessOpen(PrineLinSourceLib.MediaSourceFile mSource, DetectResult result)
        {
            int trackCount = mSource.GetTrackCount(240);
            for (int i = 0; i < trackCount; i++)
            {
                int type = 0;
                int trackNumber = 0;

                mSource.GetTrackIndex(i, out type, out trackNumber);
                // A later track of the same type overwrites an earlier one, so with two video
                // tracks the last track's format is kept.
                if (type == (int)FM_TrackType.FM_TRACK_VIDEO)
                    result.QualityInfo.m_video = new FormatCodecVideoAdapter((WelroTo.FormatCodecVideo)mSource.GetTrackCodecFormat(type, trackNumber));
                else if (type == (int)FM_TrackType.FM_TRACK_AUDIO)
                    result.QualityInfo.m_audio = new FormatCodecAudioAdapter((WelroTo.FormatCodecAudio)mSource.GetTrackCodecFormat(type, trackNumber));
            }

            result.duration = mSource.Duration;
        }

        /// <summary>
        /// Grabs one frame with a thumbnail search, blocking in 100 ms sleeps until Progress is -1.
        /// It converts the frame to 24-bit BGR with the resize transform and stores a GDI+ copy as
        /// the preview. Exceptions reach ProcessFFMpegDetect, which keeps reading and retries.
        /// </summary>
        private static void ProcessPreview(PrineLinSourceLib.MediaSourceFile mSource, DetectResult r)
        {
            PrineLinUtilsLib.ThumbnailSearch thumbnailSearch = (PrineLinUtilsLib.ThumbnailSearch)System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("87E4E71E-B87E-48E3-A1D0-3BED2AD18315")));
            thumbnailSearch.SetSource(mSource);
            thumbnailSearch.Search();

            SelriRen.TransformResize resize = (SelriRen.TransformResize)System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("85F0EA6F-22D4-432D-BC94-BC87C1E9B240")));
            SelriRen.TransformRotate rotate = (SelriRen.TransformRotate)System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("94638B2E-7E6A-4BE8-96D0-0C9666043E80")));

            SelriRen.ITransformQueue transformQueue = (SelriRen.TransformQueue)System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("6B17FC28-1C8A-461A-9BD9-781F46F23C80")));
            transformQueue.Add((SelriRen.TransformBase)rotate);
            transformQueue.Add((SelriRen.TransformBase)resize);

            while (thumbnailSearch.Progress != -1)
                //Do it synchronously
                System.Threading.Thread.Sleep(100);

            WelroTo.IMediaDataVideo videoData = thumbnailSearch.Read() as WelroTo.IMediaDataVideo;
            thumbnailSearch.Close();

            resize.SetPadColor(0, 0, 0);
            resize.SetCrop(100, 0, 0, 0, 0);
            // BGR24 matches GDI+'s Format24bppRgb, which stores each pixel as blue, green, red
            // bytes.
            resize.PixelFormat = (int)WelroTo.AVPixelFormat.AV_PIX_FMT_BGR24;

            resize.PutData(videoData);
            WelroTo.IMediaDataVideo resizedData = resize.GetData() as WelroTo.IMediaDataVideo;
            System.Runtime.InteropServices.Marshal.ReleaseComObject(videoData);
            videoData = resizedData;

            // Line size of channel 0, used as the bitmap's row stride in bytes.
            int line_size = videoData[0];
            byte[] data = (byte[])videoData.GetSafeArray();
            // The frame Bitmap reads from this unmanaged memory directly, so the preview is a copy
            // that owns its pixels, and the memory is freed after the copy.
            IntPtr safeBuffer = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, safeBuffer, data.Length);
            using (Bitmap frame = new Bitmap(videoData.Width, videoData.Height, line_size, System.Drawing.Imaging.PixelFormat.Format24bppRgb, safeBuffer))
                r.preview = new Bitmap(frame);
            Marshal.FreeHGlobal(safeBuffer);
        }

        /// <summary>
        /// Sends the link's request with a browser-like user agent and Accept, Accept-Encoding,
        /// Accept-Language and Accept-Charset headers. It records ContentLength as the link's size
        /// and returns the response body stream.
        /// </summary>
        private static System.IO.Stream GetResponceStream(DetectResult r, System.IO.Stream inStream)
        {
            HttpWebRequest req = HttpGen.Instance().CreateRequest(r.QualityInfo.m_url, SerializeableCookie.Convert(r.QualityInfo.m_cookie));
            req.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:7.0.1) Gecko/20100101 Firefox/7.0.1 DravotoVideoDownloader";
            req.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            req.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
            req.Headers[HttpRequestHeader.AcceptLanguage] = "ru-ru,ru;q=0.8,en-us;q=0.5,en;q=0.3";
            req.Headers[HttpRequestHeader.AcceptCharset] = "windows-1251,utf-8;q=0.7,*;q=0.7";
            HttpWebResponse resp = HttpGen.Instance().GetResponse(req);
            r.QualityInfo.m_size = resp.ContentLength;
            inStream = resp.GetResponseStream();
            return inStream;
        }

        /// <summary>
        /// Same steps as GetResponceStream, but with an older user agent and only an Accept header.
        /// </summary>
        private static System.IO.Stream GetResponceStreamOld(DetectResult r, System.IO.Stream inStream)
        {
            HttpWebRequest req = HttpGen.Instance().CreateRequest(r.QualityInfo.m_url, SerializeableCookie.Convert(r.QualityInfo.m_cookie));
            req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0) DravotoVideoDownloader";
            req.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            HttpWebResponse resp = HttpGen.Instance().GetResponse(req);
            r.QualityInfo.m_size = resp.ContentLength;
            inStream = resp.GetResponseStream();
            return inStream;
        }
    }
}
