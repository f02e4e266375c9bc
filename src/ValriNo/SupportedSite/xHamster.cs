using AlvaLin;

namespace ValriNo.SupportedSite
{
    public class xHamster : AbstractSite
    {
        public override SiteID SiteID
        {
            get { return SiteID.xHamster; }
        }
    }
}
