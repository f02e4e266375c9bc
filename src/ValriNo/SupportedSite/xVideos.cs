using AlvaLin;

namespace ValriNo.SupportedSite
{
    public class xVideos : AbstractSite
    {
        public override SiteID SiteID
        {
            get { return SiteID.xVideos; }
        }
    }
}
