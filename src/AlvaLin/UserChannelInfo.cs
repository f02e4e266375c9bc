/*
 * A channel holding a video list, a favorites list and a list of lists, all created empty.
 */
namespace AlvaLin
{
    public class UserChannelInfo:AbstractInfo
    {
        public ListVideoInfo m_videoInfo = new ListVideoInfo();
        public ListVideoInfo m_favoritesInfo = new ListVideoInfo();

        public ListListVideoInfo m_listInfo = new ListListVideoInfo();
    }
}
