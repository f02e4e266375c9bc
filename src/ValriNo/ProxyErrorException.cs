/*
 * Signals that the proxy test request failed; HtmlParser reports ProxyError.
 */
using System;

namespace ValriNo
{
    internal class ProxyErrorException : Exception
    {
        public ProxyErrorException()
        {
        }
    }
}
