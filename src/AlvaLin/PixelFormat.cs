namespace AlvaLin
{
    /// <summary>
    /// Video pixel formats; NONE is -1, as in FFmpeg, not the enum's first value.
    /// </summary>
    public enum PixelFormat
    {
        FM_PIX_FMT_NONE = -1,
    }
}
