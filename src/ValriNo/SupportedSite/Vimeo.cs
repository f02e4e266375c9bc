using AlvaLin;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// Uses the shared scan unchanged; only the reported SiteID differs.
    /// </summary>
    public class Vimeo : AbstractSite
    {
        public override SiteID SiteID
        {
            get { return SiteID.Vimeo; }
        }
    }
}
