using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using AlvaLin;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// No test here may reach DetectMode.FFMpeg: creating the COM media source aborts Mono.
    /// </summary>
    public class DetectorTests
    {
        private static readonly TestServer Server = TestServer.Instance;

        /// <summary>
        /// The test command runs nginx's RTMP module here, playing the files of tests/data.
        /// </summary>
        private const string RtmpServer = "rtmp://127.0.0.1:19350/play/";

        private static SingleVideoInfo Detect(SingleVideoInfo info, DetectMode mode, params string[] links)
        {
            foreach (string link in links)
                info.AddVideoLinkInfo(new QualityInfo(link));
            Detector detector = new Detector();
            Assert.True(detector.Open(info, mode));
            Assert.True(SpinWait.SpinUntil(() => detector.isCompleted, 60000));
            return info;
        }

        [Fact]
        public void HttpProbeSizesLiveLinksDropsDeadOnesAndFetchesThePreview()
        {
            Server.Serve("/d/live.mp4", new byte[1234], "video/mp4");
            using (Bitmap thumbnail = new Bitmap(3, 2))
            using (MemoryStream png = new MemoryStream())
            {
                thumbnail.Save(png, ImageFormat.Png);
                Server.Serve("/d/thumb.png", png.ToArray(), "image/png");
            }
            SingleVideoInfo info = new SingleVideoInfo { m_thumbnail = Server.Url("127.0.0.1", "/d/thumb.png") };

            Detect(info, DetectMode.FMHttpRequest, Server.Url("127.0.0.1", "/d/live.mp4"), Server.Url("127.0.0.1", "/d/dead.mp4"));

            QualityInfo live = Assert.Single(info.VideoLink);
            Assert.Equal(Server.Url("127.0.0.1", "/d/live.mp4"), live.m_url);
            Assert.Equal(1234, live.m_size);
            Assert.Equal(25, live.m_video.FrameRate);
            Assert.Equal(44100, live.m_audio.SampleRate);
            Assert.Equal(2, live.m_audio.Channels);
            Assert.Equal(new Size(3, 2), info.PreviewBitmap.Size);
        }

        [Fact]
        public void AThumbnailThatCannotBeFetchedOrDecodedLeavesNoPreview()
        {
            Server.Serve("/d/alive.mp4", new byte[10], "video/mp4");
            Server.Page("/d/not-an-image.png", "<html>gone</html>");

            foreach (string thumbnail in new[] { "http://127.0.0.1:1/thumb.png", Server.Url("127.0.0.1", "/d/not-an-image.png") })
            {
                SingleVideoInfo info = Detect(new SingleVideoInfo { m_thumbnail = thumbnail }, DetectMode.FMHttpRequest, Server.Url("127.0.0.1", "/d/alive.mp4"));

                Assert.Equal(10, Assert.Single(info.VideoLink).m_size);
                Assert.Null(info.PreviewBitmap);
            }
        }

        [Fact]
        public void RtmpProbeReadsTheStreamMetadataAndDropsMissingStreams()
        {
            SingleVideoInfo info = Detect(new SingleVideoInfo(), DetectMode.FMHttpRequest, RtmpServer + "sample.flv", RtmpServer + "missing.flv");

            QualityInfo live = Assert.Single(info.VideoLink);
            Assert.Equal(Protocol.rtmp, live.m_protocol);
            Assert.Equal(160, live.m_video.Width);
            Assert.Equal(120, live.m_video.Height);
            Assert.Equal(CodecID.H263, live.m_video.CodecID);
            Assert.Equal(CodecID.CODEC_ID_MP3, live.m_audio.CodecID);
            Assert.Equal(2, live.m_audio.Channels);
            Assert.Equal(44100, live.m_audio.SampleRate);
            // (62.50 + 31.25) kbit/s / 8 * 2.02 s * 1024
            Assert.Equal(24240, live.m_size);
        }

        [Fact]
        public void AutoModeProbesAParsedVimeoPageOverHttpAndDontDetectLeavesLinksAlone()
        {
            Server.Serve("/a/clip.flv", new byte[500], "video/x-flv");
            Server.Page("/video/auto", "<title>Auto</title><a href=\"" + Server.Url("www.vimeo.com", "/a/clip.flv") + "\">");
            SingleVideoInfo info = (SingleVideoInfo)HtmlParserTests.Parse(Server.Url("www.vimeo.com", "/video/auto")).MediaInfo;

            Assert.Equal(500, Detect(info, DetectMode.Auto).VideoLink[0].m_size);

            SingleVideoInfo untouched = Detect(new SingleVideoInfo(), DetectMode.DontDetect, Server.Url("127.0.0.1", "/d/nothing.flv"));
            Assert.Equal(0, Assert.Single(untouched.VideoLink).m_size);
        }
    }
}
