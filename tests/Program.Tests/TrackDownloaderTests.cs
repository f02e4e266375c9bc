/*
 * Builds MP4 files in memory with an audio track whose sample tables are known, and checks that
 * TrackDownloader and AudioTableParser read those tables back for a chosen track id. Box and
 * BigEndian produce the raw box bytes, Moov nests them into a video track and an audio track, and
 * Mp4 pads the result to a given file length with optional free space in front. The files are read
 * either from a temp path or over HTTP from TestServer.
 */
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

        /// <summary>
        /// Ten audio sample sizes, one for each sample that the default audio stsc describes.
        /// </summary>
        private static readonly int[] SampleSizes = { 100, 120, 90, 80, 70, 60, 50, 40, 30, 20 };
        /// <summary>
        /// Byte offsets of the four audio chunks, written to stco.
        /// </summary>
        private static readonly int[] ChunkOffsets = { 4000, 5000, 6000, 7000 };

        /// <summary>
        /// The size field counts the 8-byte header, so an empty box is 00 00 00 08 followed by its
        /// 4-letter type.
        /// </summary>
        private static byte[] Box(string type, params byte[][] content)
        {
            byte[] body = content.SelectMany(b => b).ToArray();
            return BigEndian(8 + body.Length).Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }

        private static byte[] BigEndian(params int[] values)
        {
            // Reverses BitConverter's bytes so each int is written with its most significant byte
            // first, turning 1 into 00 00 00 01.
            return values.SelectMany(v => BitConverter.GetBytes(v).Reverse()).ToArray();
        }

        /// <summary>
        /// A video track 1 and an audio track 2, each with its own tables. Audio stsc by default:
        /// chunks 1-2 hold 3 samples, 3-4 hold 2.
        /// </summary>
        private static byte[] Moov(int[] stsc = null, int[] sizes = null, int[] offsets = null)
        {
            // tkhd holds version/flags, two zero times and the track id, then 68 zero bytes. hdlr
            // holds version/flags and a zero field, the 4-letter handler type, then 12 reserved
            // bytes and the terminator of an empty name. stsc entries are three ints each, so the
            // count is Length/3. stsz with sample size 0 lists each sample, and stco lists the
            // chunk offsets.
            Func<int, string, int[], int[], int[], byte[]> trak = (id, handler, chunks, samples, starts) => Box("trak",
                Box("tkhd", BigEndian(0, 0, 0, id), new byte[68]),
                Box("mdia", Box("hdlr", BigEndian(0, 0), Encoding.ASCII.GetBytes(handler), new byte[13]),
                    Box("minf", Box("stbl",
                        Box("stsc", BigEndian(0, chunks.Length / 3), BigEndian(chunks)),
                        Box("stsz", BigEndian(0, 0, samples.Length), BigEndian(samples)),
                        Box("stco", BigEndian(0, starts.Length), BigEndian(starts))))));
            // The video track uses distinct values, 999 and offsets 1 and 2, so reading the wrong
            // track would show up in the asserts.
            return Box("moov",
                trak(1, "vide", new[] { 1, 1, 1 }, new[] { 999, 999 }, new[] { 1, 2 }),
                trak(2, "soun", stsc ?? new[] { 1, 3, 1, 3, 2, 1 }, sizes ?? SampleSizes, offsets ?? ChunkOffsets));
        }

        /// <summary>
        /// lead bytes of free space, the moov, and an mdat that brings the file to the given length.
        /// </summary>
        private static byte[] Mp4(int length, byte[] moov = null, int lead = 0)
        {
            moov = moov ?? Moov();
            // lead includes the free box's own 8-byte header, so it must be 0 or at least 8.
            byte[] free = lead > 0 ? Box("free", new byte[lead - 8]) : new byte[0];
            // The mdat body takes whatever remains: the total length minus lead, the moov and the
            // mdat header.
            return free.Concat(moov).Concat(Box("mdat", new byte[length - lead - moov.Length - 8])).ToArray();
        }

        private static string TempFile(byte[] content)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, content);
            return path;
        }

        private static void AssertTables(string url)
        {
            // Track id 2 is the audio track that Moov builds.
            TrackDownloader downloader = new TrackDownloader(new QualityInfo(url), 2);

            Assert.True(downloader.Open());
            Assert.Equal(ChunkOffsets, downloader.StartPosition);
            // Each chunk size is the sum of its samples: 100+120+90=310, 80+70+60=210, 50+40=90
            // and 30+20=50, for a total of 660.
            Assert.Equal(new[] { 310, 210, 90, 50 }, downloader.ChunkSize);
            Assert.Equal(SampleSizes, downloader.SampleSizeInfo);
            Assert.Equal(660, downloader.TotalSize);
        }

        [Fact]
        public void OpenReadsTheAudioTablesFromAFileAndOverHttp()
        {
            AssertTables(TempFile(Mp4(600 * 1024)));

            Server.Serve("/t/movie.mp4", Mp4(600 * 1024), "video/mp4");
            AssertTables(Server.Url("127.0.0.1", "/t/movie.mp4"));
        }

        [Fact]
        public void OpenFailsForASmallFileOrAMissingTrack()
        {
            // A 500 KiB file is smaller than the 512 KiB the parser reads, and track 3 does not
            // exist, so both calls fail.
            Assert.False(new TrackDownloader(new QualityInfo(TempFile(Mp4(500 * 1024))), 2).Open());
            Assert.False(new TrackDownloader(new QualityInfo(TempFile(Mp4(600 * 1024))), 3).Open());
        }

        [Fact]
        public void ALongStscTableAtTheEndOfThePrefixIsReadWhole()
        {
            // 1000 chunks, one stsc entry each; odd chunks hold 2 samples, even ones 1.
            int[] stsc = Enumerable.Range(1, 1000).SelectMany(c => new[] { c, 1 + c % 2, 1 }).ToArray();
            // 500 chunks of 2 samples plus 500 chunks of 1 make 1500 samples, sized 1 to 1500.
            int[] sizes = Enumerable.Range(1, 1500).ToArray();
            byte[] moov = Moov(stsc, sizes, Enumerable.Range(1, 1000).ToArray());
            // The moov ends 100 bytes before the 512 KiB that the parser reads.
            TrackDownloader downloader = new TrackDownloader(new QualityInfo(TempFile(Mp4(600 * 1024, moov, 512 * 1024 - 100 - moov.Length))), 2);

            // The total is 1500*1501/2 = 1125750. Chunks 1 to 3 hold samples 1-2, 3 and 4-5.
            Assert.True(downloader.Open());
            Assert.Equal(sizes.Sum(), downloader.TotalSize);
            Assert.Equal(new[] { 1 + 2, 3, 4 + 5 }, downloader.ChunkSize.Take(3));
        }

        [Fact]
        public void ParserGivesTheSameTablesWhenAskedAgain()
        {
            AudioTableParser parser = new AudioTableParser(TempFile(Mp4(600 * 1024)), 2);
            // The tables are parsed once, and the getters are then called on the result.
            Assert.Equal(State.ErrorCode.ALL_RIGTH, parser.parseAudioTable());

            Assert.Equal(new[] { 3, 3, 2, 2 }, parser.getSampleCountInOneChunkArray());
            // A second call gives the same counts, so reading them does not change the parser's
            // state.
            Assert.Equal(new[] { 3, 3, 2, 2 }, parser.getSampleCountInOneChunkArray());
            Assert.Equal(new[] { 310, 210, 90, 50 }, parser.calcChunkSizeArray());
        }
    }
}
