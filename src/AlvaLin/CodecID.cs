namespace AlvaLin
{
    /// <summary>
    /// Codec identifiers. The RTMP probe's MP3 and AAC are the same codecs as CODEC_ID_MP3 and
    /// CODEC_ID_MP4A, so they share their values. Numbering starts at 1, so an unprobed adapter
    /// names no codec.
    /// </summary>
    public enum CodecID
    {
        H263 = 1,
        VP6F,
        H264,
        CODEC_ID_MP3,
        CODEC_ID_MP3_INTEGER,
        CODEC_ID_MP3ON4,
        CODEC_ID_VORBIS,
        CODEC_ID_MP4A,
        MP3 = CODEC_ID_MP3,
        AAC = CODEC_ID_MP4A,
    }
}
