/*
 * Downloader error codes are based at 0x10 and wrapped so a raw UInt32 converts implicitly into a
 * DownloaderError. Offset 4 is unused, so IOError is 0x16.
 */
using System;

namespace AlvaLin
{
    public class DownloaderError
    {
        public const UInt32 Namespace = 0x00000010;

        public const UInt32 CannotCreateDirectory = Namespace + 0x001;

        public const UInt32 CannotOpenFile = Namespace + 0x002;

        public const UInt32 CannotGetRemoteFileInfo = Namespace + 0x003;

        public const UInt32 TrackDownloadParsingError = Namespace + 0x005;

        public const UInt32 IOError = Namespace + 0x006;
        
        /// <summary>
        /// 0x17, the top of this block, stays below DetectorError's base of 0x20.
        /// </summary>
        public const UInt32 UnknownError = Namespace + 0x007;

        public UInt32 m_error;

        public static implicit operator DownloaderError(UInt32 code)
        {
            DownloaderError err = new DownloaderError();
            err.m_error = code;
            return err;
        }
    }
}
