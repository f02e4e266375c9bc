/*
 * Copies a WelroTo audio codec object field by field into public fields that XmlSerializer can
 * write. Integer codes are cast to the ChannelLayout, CodecID and SampleFormat enums without any
 * range check. A value the enum does not name is therefore kept as a bare number.
 */
using System;

namespace AlvaLin
{
    /// <summary>
    /// Serializable copy of an audio codec description from WelroTo, so it can be stored
    /// without the library object.
    /// </summary>
    [Serializable]
    public sealed class FormatCodecAudioAdapter
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it leaves SampleFormat at
        /// FM_SAMPLE_FMT_NONE and every other field at its default.
        /// </summary>
        public FormatCodecAudioAdapter()
        {
        }

        public FormatCodecAudioAdapter(WelroTo.FormatCodecAudio FMAudio)
        {
            Bitrate = FMAudio.Bitrate;
            ChannelLayout = (ChannelLayout)FMAudio.ChannelLayout;
            Channels = FMAudio.Channels;
            CodecBSTR = FMAudio.CodecBSTR;
            CodecID = (CodecID)FMAudio.CodecID;
            CodecTag = FMAudio.CodecTag;
            FrameSize = FMAudio.FrameSize;
            IsUseExtraData = FMAudio.IsUseExtraData;
            Language = FMAudio.Language;
            SampleFormat = (SampleFormat)FMAudio.SampleFormat;
            SampleRate = FMAudio.SampleRate;
            Type = FMAudio.Type;
        }


        public int                  Bitrate;
        public ChannelLayout        ChannelLayout;
        public int                  Channels;
        public string               CodecBSTR;
        public CodecID              CodecID;
        public int                  CodecTag;
        public int                  FrameSize;
        public int                  IsUseExtraData;
        public string               Language;
        /// <summary>
        /// This initializer runs in both constructors, and the copying constructor then overwrites
        /// it with the library value.
        /// </summary>
        public SampleFormat         SampleFormat = SampleFormat.FM_SAMPLE_FMT_NONE;
        public int                  SampleRate;
        public int                  Type;
    }
}
