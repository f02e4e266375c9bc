using System;

namespace AlvaLin
{
    /// <summary>
    /// Connection details of an RTMP link, kept with its QualityInfo.
    /// </summary>
    [Serializable]
    public class RtmpConnectionInfo
    {
    }
}
