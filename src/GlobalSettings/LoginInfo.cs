/*
 * Pairs a login name with its password, stored in GlobalInfo.Logins by id.
 */
namespace GlobalSettings
{
    public class LoginInfo
    {
        public string m_login;
        public string m_password;

        public LoginInfo(string login, string password)
        {
            m_login = login;
            m_password = password;
        }
    }
}
