/*
 * Copies a WelroTo video codec object field by field into public fields that XmlSerializer can
 * write. Pixel format and codec id are cast to enums unchecked, so unnamed values survive as
 * numbers. Aspect ratios and the time base are kept as separate integer pairs rather than as
 * computed ratios.
 */
using System;

namespace AlvaLin
{
    /// <summary>
    /// Serializable copy of a video codec description from WelroTo, so it can be stored
    /// without the library object.
    /// </summary>
    [Serializable]
    public sealed class FormatCodecVideoAdapter
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it leaves PixelFormat at
        /// FM_PIX_FMT_NONE, the numbers at 0 and CodecBSTR at null.
        /// </summary>
        public FormatCodecVideoAdapter()
        {
        }

        public FormatCodecVideoAdapter(WelroTo.FormatCodecVideo FMVideo)
        {
            AspectX         = FMVideo.AspectX;
            AspectY         = FMVideo.AspectY;
            Bitrate         = FMVideo.Bitrate;
            CodecBSTR       = FMVideo.CodecBSTR;
            CodecID         = (CodecID)FMVideo.CodecID;
            CodecTag        = FMVideo.CodecTag;
            FrameAspectX    = FMVideo.FrameAspectX;
            FrameAspectY    = FMVideo.FrameAspectY;
            // FrameRate is the only fractional field, so a rate such as 29.97 is kept as is.
            FrameRate       = FMVideo.FrameRate;
            Height          = FMVideo.Height;
            IsUseExtraData  = FMVideo.IsUseExtraData;
            PassCount       = FMVideo.PassCount;
            PixelFormat     = (PixelFormat)FMVideo.PixelFormat;
            // The time base is a fraction TimeBaseNum/TimeBaseDen; for example 1 and 25 give ticks
            // of 1/25 second.
            TimeBaseDen     = FMVideo.TimeBaseDen;
            TimeBaseNum     = FMVideo.TimeBaseNum;
            Type            = FMVideo.Type;
            Width           = FMVideo.Width;
        }


        public int          AspectX;
        public int          AspectY;
        public int          Bitrate;
        public string       CodecBSTR;
        public CodecID      CodecID;
        public int          CodecTag;
        public int          FrameAspectX;
        public int          FrameAspectY;
        public double       FrameRate;
        public int          Height;
        public int          IsUseExtraData;
        public int          PassCount;
        /// <summary>
        /// This initializer runs in both constructors, and the copying constructor then overwrites
        /// it with the library value.
        /// </summary>
        public PixelFormat  PixelFormat     = PixelFormat.FM_PIX_FMT_NONE;
        public int          TimeBaseDen;
        public int          TimeBaseNum;
        public int          Type;
        public int          Width;
    }
}
