namespace AlvaLin
{
    /// <summary>
    /// How Detector probes links: plain HTTP requests, the media library, chosen per site, or not
    /// at all.
    /// </summary>
    public enum DetectMode
    {
        FMHttpRequest,
        FFMpeg,
        Auto,
        DontDetect,
    }
}
