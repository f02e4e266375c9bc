/*
 * A list whose entries are themselves ListVideoInfo lists of videos.
 */
using System.Collections.Generic;

namespace AlvaLin
{
    public class ListListVideoInfo : AbstractInfo
    {
        public List<ListVideoInfo> m_listInfo = new List<ListVideoInfo>();
    }
}
