namespace AlvaLin
{
    /// <summary>
    /// Audio sample formats; NONE is -1, as in FFmpeg, not the enum's first value.
    /// </summary>
    public enum SampleFormat
    {
        FM_SAMPLE_FMT_NONE = -1,
    }
}
