using AlvaLin;

namespace ValriNo.SupportedSite
{
    public class NicoVideo : AbstractSite
    {
        /// <summary>
        /// Reports SiteID.Niconico, whose name differs from this class's name.
        /// </summary>
        public override SiteID SiteID
        {
            get { return SiteID.Niconico; }
        }
    }
}
