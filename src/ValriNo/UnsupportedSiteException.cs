/*
 * Signals that no site handler matched; HtmlParser reports UNSUPPORTED_SITE.
 */
using System;

namespace ValriNo
{
    internal class UnsupportedSiteException : Exception
    {
        public UnsupportedSiteException()
        {
        }
    }
}
