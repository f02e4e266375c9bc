/*
 * A full episode whose parts are held as a list of SingleVideoInfo.
 */
using System.Collections.Generic;

namespace AlvaLin
{
    public class FullEpisodeInfo:AbstractInfo
    {
        public List<SingleVideoInfo> m_videoInfo = new List<SingleVideoInfo>();
    }
}
