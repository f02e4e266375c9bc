namespace AlvaLin
{
    /// <summary>
    /// Track types of the media library, passed to it as int. Each is one bit of the mask 240 with
    /// which AudioExtractor counts every track.
    /// </summary>
    public enum FM_TrackType
    {
        FM_TRACK_VIDEO = 16,
        FM_TRACK_AUDIO = 32,
    }
}
