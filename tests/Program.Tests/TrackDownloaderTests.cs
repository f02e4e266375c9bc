using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AlvaLin;
using TrackDownloaderLib;
using Xunit;

namespace Program.Tests
{
    public class TrackDownloaderTests
    {
        private static readonly TestServer Server = TestServer.Instance;

        private static readonly int[] SampleSizes = { 100, 120, 90, 80, 70, 60, 50, 40, 30, 20 };
        private static readonly int[] ChunkOffsets = { 4000, 5000, 6000, 7000 };

        private static byte[] Box(string type, params byte[][] content)
        {
            byte[] body = content.SelectMany(b => b).ToArray();
            return BigEndian(8 + body.Length).Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }

        private static byte[] BigEndian(params int[] values)
        {
            return values.SelectMany(v => BitConverter.GetBytes(v).Reverse()).ToArray();
        }

        /// <summary>
        /// A video track 1 and an audio track 2, each with its own tables, and an mdat that
        /// brings the file to the given length. Audio stsc: chunks 1-2 hold 3 samples, 3-4 hold 2.
        /// </summary>
        private static byte[] Mp4(int length)
        {
            Func<int, string, int[], int[], int[], byte[]> trak = (id, handler, stsc, sizes, offsets) => Box("trak",
                Box("tkhd", BigEndian(0, 0, 0, id), new byte[68]),
                Box("mdia", Box("hdlr", BigEndian(0, 0), Encoding.ASCII.GetBytes(handler), new byte[13]),
                    Box("minf", Box("stbl",
                        Box("stsc", BigEndian(0, stsc.Length / 3), BigEndian(stsc)),
                        Box("stsz", BigEndian(0, 0, sizes.Length), BigEndian(sizes)),
                        Box("stco", BigEndian(0, offsets.Length), BigEndian(offsets))))));
            byte[] moov = Box("moov",
                trak(1, "vide", new[] { 1, 1, 1 }, new[] { 999, 999 }, new[] { 1, 2 }),
                trak(2, "soun", new[] { 1, 3, 1, 3, 2, 1 }, SampleSizes, ChunkOffsets));
            return moov.Concat(Box("mdat", new byte[length - moov.Length - 8])).ToArray();
        }

        private static void AssertTables(string url)
        {
            TrackDownloader downloader = new TrackDownloader(new QualityInfo(url), 2);

            Assert.True(downloader.Open());
            Assert.Equal(ChunkOffsets, downloader.StartPosition);
            Assert.Equal(new[] { 310, 210, 90, 50 }, downloader.ChunkSize);
            Assert.Equal(SampleSizes, downloader.SampleSizeInfo);
            Assert.Equal(660, downloader.TotalSize);
        }

        [Fact]
        public void OpenReadsTheAudioTablesFromAFileAndOverHttp()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, Mp4(600 * 1024));
            AssertTables(path);

            Server.Serve("/t/movie.mp4", Mp4(600 * 1024), "video/mp4");
            AssertTables(Server.Url("127.0.0.1", "/t/movie.mp4"));
        }

        [Fact]
        public void OpenFailsForASmallFileOrAMissingTrack()
        {
            string small = Path.GetTempFileName();
            File.WriteAllBytes(small, Mp4(500 * 1024));
            Assert.False(new TrackDownloader(new QualityInfo(small), 2).Open());

            string large = Path.GetTempFileName();
            File.WriteAllBytes(large, Mp4(600 * 1024));
            Assert.False(new TrackDownloader(new QualityInfo(large), 3).Open());
        }
    }
}
