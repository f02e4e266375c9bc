using System;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// Thrown when a page can't be parsed at all; HtmlParser reports it as 66.
    /// </summary>
    public class ParserException : Exception
    {
        public ParserException()
        {
        }
    }
}
