/*
 * Produces an audio output file from a downloaded file, using COM components created from class
 * IDs. The ExtractAudioTrack overload that takes a QualityInfo picks one of two routes. DASH
 * streams with MP4A audio go to AddAACHeader, which reads the codec setup from the head of the
 * remote file and writes the local samples through a muxer as packets. Every other case goes to
 * the ExtractAudioTrack overload that opens the local file and copies one track through the
 * converter. Both routes get the format string from ProcessFormatBSTR and return a uint that is 0
 * on success or an AlvaLin.DownloaderError value otherwise.
 */
using System;
using System.IO;

namespace TrackDownloaderLib
{
    public static class AudioExtractor
    {
        /// <summary>
        /// infile is read as back-to-back sample bytes starting at offset 0, so the codec setup
        /// comes from the downloaded head of the remote file instead. The sizes in
        /// trackInfo.DemuxInfo.SampleSizeInfo are used in order, and each sample becomes one
        /// packet. A size that does not fit, or a short read, stops the loop with UnknownError. The
        /// muxer is still closed, so it keeps any packets already written.
        /// </summary>
        static uint AddAACHeader(string url, string infile, string outfile, AlvaLin.TrackDownloadInfo trackInfo, AlvaLin.CodecID codecID)
        {
            uint result = 0;

            using (FileStream fInAudio = new FileStream(infile, FileMode.Open, FileAccess.Read))
            {
                // Each normal exit below deletes this temp file: after a failed Open, after a
                // failed Create, and at the end once msAudio is closed.
                string header = DownloadHeader(url);

                PrineLinSourceLib.MediaSourceFile msAudio = (PrineLinSourceLib.MediaSourceFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6F4CD50A-D00D-4816-A908-652393DD3076")));

                if (msAudio.Open(header) != 0)
                {
                    File.Delete(header);
                    return AlvaLin.DownloaderError.CannotGetRemoteFileInfo;
                }

                WelroTo.IFormatCodecBase codec = msAudio.GetTrackCodecFormat((int)trackInfo.TrackType, (int)trackInfo.TrackNumber);
                codec.IsUseExtraData = 1;

                WelroTo.FormatFile format = (WelroTo.FormatFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("EAE6BDD0-FCFC-43AC-8D71-C80EF67CA956")));
                format.FormatBSTR = ProcessFormatBSTR(codecID);

                FMVideoConverterLib.FMMuxer muxer = (FMVideoConverterLib.FMMuxer)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("CAEA756C-9CC5-4442-8AD9-821E6BA2476F")));

                muxer.SetFileFormat(format);
                muxer.SetTrackFormat((int)trackInfo.TrackType, (int)trackInfo.TrackNumber, codec);

                if (muxer.Create(outfile) != 0)
                {
                    msAudio.Close();
                    File.Delete(header);
                    return AlvaLin.DownloaderError.CannotOpenFile;
                }

                // The file position after one read is where the next sample starts, so the sizes
                // must be in file order. Together they must not add up to more than the file
                // length.
                for (int i = 0; i < trackInfo.DemuxInfo.SampleSizeInfo.Count; i++)
                {
                    int sampleSize = trackInfo.DemuxInfo.SampleSizeInfo[i];
                    // Rejects a size larger than what remains in the file before the buffer is
                    // allocated, so a bad table entry cannot cause an oversized allocation or a
                    // short read. The muxer and the source are still closed below.
                    if (sampleSize < 0 || sampleSize > fInAudio.Length - fInAudio.Position)
                    {
                        result = AlvaLin.DownloaderError.UnknownError;
                        break;
                    }

                    byte[] buffer = new byte[sampleSize];

                    int bytesRead = fInAudio.Read(buffer, 0, sampleSize);
                    if (bytesRead != sampleSize)
                    {
                        result = AlvaLin.DownloaderError.UnknownError;
                        break;
                    }

                    // Every packet gets Time set to Int64.MinValue and Duration set to 0, so no
                    // per-sample timing is supplied here. TrackID takes the track type value, the
                    // same number passed first to SetTrackFormat above.
                    WelroTo.MediaDataPacket packet = (WelroTo.MediaDataPacket)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("B9B2C56E-0BFF-41AD-9949-90D26A1A9332")));
                    packet.PutPacketData(buffer);
                    packet.Time = Int64.MinValue;
                    packet.Duration = 0;
                    packet.Flags = 1;
                    packet.TrackID = (int)trackInfo.TrackType;

                    muxer.WritePacket(packet);
                }

                muxer.Close();
                // The source is closed before File.Delete removes the header file it opened.
                msAudio.Close();
                File.Delete(header);
            }

            return result;
        }

        /// <summary>
        /// Saves at most about the first half megabyte of the stream to a new temp file and returns
        /// that file's path. The temp file is not deleted here, but by AddAACHeader.
        /// </summary>
        static string DownloadHeader(string url)
        {
            // 524288 bytes, the same amount AudioTableParser reads as META_BUFFER_LENGTH.
            const int totalbytes = 1024 * 1024 / 2;

            // GetTempFileName already creates an empty file, which is why the FileStream below can
            // use FileMode.Open.
            string pathToTemp = Path.GetTempFileName();

            var request = GlobalSettings.HttpGen.Instance().CreateRequest(url);

            using (var response = GlobalSettings.HttpGen.Instance().GetResponse(request))
            using (var stream = response.GetResponseStream())
            {
                byte[] buffer = new byte[totalbytes];

                int bytesRead = 0;
                int readSoFar = 0;

                using (FileStream file = new FileStream(pathToTemp, FileMode.Open, FileAccess.Write))
                {
                    // A single Read may return fewer bytes than asked for, so the loop writes each
                    // piece until Read returns 0 or readSoFar reaches totalbytes. Read is called
                    // before the readSoFar test, so once the limit is reached one further Read is
                    // made and its bytes are not written.
                    while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0 && readSoFar < totalbytes)
                    {
                        file.Write(buffer, 0, bytesRead);
                        readSoFar += bytesRead;
                    }
                }
            }

            return pathToTemp;
        }

        /// <summary>
        /// Copies the chosen track into outfile without re-encoding it, through the converter.
        /// mSource is opened here and never closed here: the caller closes it.
        /// </summary>
        public static uint ExtractAudioTrack(string infile, string outfile, AlvaLin.TrackDownloadInfo trackInfo, AlvaLin.CodecID codecID, PrineLinSourceLib.MediaSourceFile mSource)
        {
            uint result = 0;
            
            using (FileStream fInAudio = new FileStream(infile, FileMode.Open, FileAccess.Read))
            {              
                // Any nonzero result from Open becomes CannotGetRemoteFileInfo, and the conversion
                // is skipped.
                if (mSource.Open(infile) != 0)
                {
                    result = AlvaLin.DownloaderError.CannotGetRemoteFileInfo;
                }
                else
                {
                    WelroTo.IFormatCodecBase codec = mSource.GetTrackCodecFormat((int)trackInfo.TrackType, (int)trackInfo.TrackNumber);
                    codec.GetExtraData();
                    codec.IsUseExtraData = 1;

                    // Only tracks whose type differs from the wanted one are disabled. Another
                    // track of the same type with a different number stays enabled.
                    int trackCount = mSource.GetTrackCount(240);
                    for (int i = 0; i < trackCount; i++)
                    {
                        int type = 0;
                        int trackNumber = 0;

                        mSource.GetTrackIndex(i, out type, out trackNumber);
                        if (type != (int)trackInfo.TrackType)
                            mSource.SetTrackEnabled(type, trackNumber, 0);
                    }

                    mSource.SetTrackCompressed((int)trackInfo.TrackType, (int)trackInfo.TrackNumber, 1);
                                
                    WelroTo.FormatFile format = (WelroTo.FormatFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("EAE6BDD0-FCFC-43AC-8D71-C80EF67CA956")));
                    format.FormatBSTR = ProcessFormatBSTR(codecID);
                
                    FMVideoConverterLib.VideoConverter converter = (FMVideoConverterLib.VideoConverter)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6CAED971-B10E-47D8-BF97-98F029BE2ED5")));

                    converter.SetFileFormat(format);
                    converter.SetTrackFormat((int)trackInfo.TrackType, (int)trackInfo.TrackNumber, codec);
                    converter.SetSource(mSource);                
                              
                    // After a successful Save the method blocks, checking Progress every 100 ms,
                    // and returns only once Progress is negative.
                    if (converter.Save(outfile) != 0)
                    {
                        result = AlvaLin.DownloaderError.UnknownError;
                    }
                    else
                        while (converter.Progress >= 0)
                            System.Threading.Thread.Sleep(100);
                }
            }

            return result;
        }

        /// <summary>
        /// Maps a codec ID to the string put into FormatFile.FormatBSTR: the three MP3 variants
        /// give "mp3", Vorbis gives "ogg" and MP4A gives "ipod". Any other ID throws, and nothing
        /// in this class catches it, so it leaves both public ExtractAudioTrack methods as an
        /// exception rather than a DownloaderError code.
        /// </summary>
        static string ProcessFormatBSTR(AlvaLin.CodecID codecID)
        {
            string codecName = null;

            switch (codecID)
            {
                case AlvaLin.CodecID.CODEC_ID_MP3:
                case AlvaLin.CodecID.CODEC_ID_MP3_INTEGER:                        
                case AlvaLin.CodecID.CODEC_ID_MP3ON4:
                    codecName = "mp3";
                    break;

                case AlvaLin.CodecID.CODEC_ID_VORBIS:
                    codecName = "ogg";
                    break;

                case AlvaLin.CodecID.CODEC_ID_MP4A:
                    codecName = "ipod";
                    break;

                default:
                    throw new Exception("Unsupported codec ID : " + codecID);
            }

            return codecName;
        }

        public static uint ExtractAudioTrack(string infile, string outfile, AlvaLin.QualityInfo qInfo, AlvaLin.TrackDownloadInfo trackInfo)
        {
            uint result = 0;

            // In this branch the codec is always MP4A, so ProcessFormatBSTR yields "ipod". In the
            // other branch the source made here is closed after the call, because the overload
            // leaves closing to its caller.
            if (qInfo.m_formatType == AlvaLin.FormatType.FT_DASH && qInfo.m_audio.CodecID == AlvaLin.CodecID.CODEC_ID_MP4A)
            {
                result = AddAACHeader(qInfo.m_url, infile, outfile, trackInfo, qInfo.m_audio.CodecID);
            }
            else
            {
                PrineLinSourceLib.MediaSourceFile msAudio = (PrineLinSourceLib.MediaSourceFile)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6F4CD50A-D00D-4816-A908-652393DD3076")));
                result = ExtractAudioTrack(infile, outfile, trackInfo, qInfo.m_audio.CodecID, msAudio);
                msAudio.Close();
            }

            return result;
        }
    }
}
