using System.Collections.Generic;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// A page that only points at videos of other pages: HtmlParser parses each link of it.
    /// </summary>
    public interface IFollower
    {
        List<string> Link { get; }

        string Title { get; }
    }
}
