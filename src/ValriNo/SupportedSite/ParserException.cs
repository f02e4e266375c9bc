using System;

namespace ValriNo.SupportedSite
{
    /// <summary>
    /// Thrown when a page can't be parsed at all; HtmlParser reports it as ParserError.PARSING_ERROR.
    /// </summary>
    public class ParserException : Exception
    {
        public ParserException()
        {
        }
    }
}
