namespace AlvaLin
{
    public enum Protocol
    {
        /// <summary>
        /// http is 0, the default, so a link whose protocol was never set counts as http.
        /// </summary>
        http,
        rtmp,
    }
}
