/*
 * Stores proxy settings and logins shared via HttpGen.
 */
using System.Collections.Generic;

namespace GlobalSettings
{
    public class GlobalInfo
    {
		/// <summary>
		/// Null or empty means requests get no explicit proxy.
		/// </summary>
		public string m_proxy;
		public string m_username;
		public string m_password;

		public Dictionary<uint, LoginInfo> Logins = new Dictionary<uint,LoginInfo>();

        public GlobalInfo()
        {

        }

     }
}
