/*
 * A plain cookie record that XmlSerializer can store, with helpers that rebuild System.Net cookies
 * from it.
 */
using System;
using System.Collections.Generic;

namespace AlvaLin
{
    [Serializable]
    public class SerializeableCookie
    {
        public string Domain;

        public string Name;

        public string Value;

        public string Path;

        static public System.Net.Cookie CreateCookie(SerializeableCookie c)
        {
            return new System.Net.Cookie(c.Name, c.Value, c.Path, c.Domain);
        }

        /// <summary>
        /// Converts every entry in order; a null list throws, and so does any entry that the
        /// System.Net.Cookie constructor rejects.
        /// </summary>
        static public System.Net.CookieCollection Convert(List<SerializeableCookie> cookieList)
        {
            System.Net.CookieCollection returnValue = new System.Net.CookieCollection();

            foreach (SerializeableCookie sCookie in cookieList)
            {
                returnValue.Add(CreateCookie(sCookie));
            }

            return returnValue;
        }
    }
}
