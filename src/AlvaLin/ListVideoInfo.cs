/*
 * A titled list of videos, each a SingleVideoInfo, starting empty.
 */
using System.Collections.Generic;

namespace AlvaLin
{
    public class ListVideoInfo:AbstractInfo
    {
        public List<SingleVideoInfo> m_videoInfo = new List<SingleVideoInfo>();
    }
}
