/*
 * Signals that the connectivity check failed; HtmlParser reports NetworkDown.
 */
using System;

namespace ValriNo
{
    internal class InternetNotConnectedException : Exception
    {
        public InternetNotConnectedException()
        {
        }
    }
}
