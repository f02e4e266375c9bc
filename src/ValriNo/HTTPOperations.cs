/*
 * Static HTTP helpers that build every request through
 * GlobalSettings.HttpGen.Instance().CreateRequest and fetch every response through its
 * GetResponse. requestSource is the general page fetcher: it sends browser-like headers, unpacks
 * gzip or deflate bodies and decodes the text by the charset the server names. loginToYouTube
 * chains requestSource with a hand-built form POST, then follows the 302 Location and a
 * meta-refresh URL itself. Page text and URLs come back through ref string parameters. Network
 * exceptions are not caught here.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using GlobalSettings;
using System.IO.Compression;

namespace ValriNo
{
    public static class HTTPOperations
    {
        /// <summary>
        /// Returns false only when the POST reply is not 302 Found, and the pages fetched after it
        /// are not checked. htmlDoc is overwritten at each step, so it holds the login page on
        /// failure or the last page fetched on success.
        /// </summary>
        public static bool loginToYouTube(String userName, String password, ref String htmlDoc)
        {
            bool flag = true;
            
            // The login page is fetched first because the POST needs the hidden GALX and dsh
            // values it carries.
            requestSource("https://accounts.google.com/ServiceLogin?uilel=3&service=youtube&passive=true&continue=http%3A%2F%2Fwww.youtube.com%2Fsignin%3Faction_handle_signin%3Dtrue%26feature%3Dheader%26nomobiletemp%3D1%26hl%3Dru_RU%26next%3D%252F&hl=ru_RU&ltmpl=sso", ref htmlDoc);

            // Singleline lets .*? cross line breaks between the name and value attributes. When a
            // field is absent, Groups[1] of the failed match gives an empty string, and that is
            // posted as is.
            String GALX = Regex.Match(htmlDoc, "name=\"GALX\".*?value=\"(.+?)\"", RegexOptions.Singleline).Groups[1].ToString();
            String dsh = Regex.Match(htmlDoc, "name=\"dsh\".*?id=\"dsh\".*?value=\"(.+?)\"", RegexOptions.Singleline).Groups[1].ToString();
            
            // Placeholders: {0} dsh, {1} GALX, {2} user name, {3} password; the user name and
            // password are URL-encoded.
            String tpl = "continue=http://www.youtube.com/signin?action_handle_signin=true&feature=header&nomobiletemp=1&hl=ru_RU&next=%2F&service=youtube&uilel=3&dsh=-{0}&ltmpl=sso&hl=ru_RU&ltmpl=sso&GALX={1}&pstMsg=1&dnConn=&checkConnection=youtube:163:1&checkedDomains=youtube&timeStmp=&secTok=&Email={2}&Passwd={3}&signIn=Войти&PersistentCookie=yes&rmShown=1";            
            // EscapeDataString keeps the credentials from breaking the form encoding: for example,
            // a password "a&b=c" is sent as "a%26b%3Dc". dsh and GALX go in unescaped, with dsh
            // placed after a minus sign.
            String postData = String.Format(tpl, dsh, GALX, Uri.EscapeDataString(userName), Uri.EscapeDataString(password));

            //prepare post data

            byte[] data = Encoding.UTF8.GetBytes(postData);

            // prepare request
            HttpWebRequest request =  GlobalSettings.HttpGen.Instance().CreateRequest("https://accounts.google.com/ServiceLoginAuth");
            
            // Redirects are off so that the 302 status and its Location header can be read below
            // instead of being followed.
            request.AllowAutoRedirect = false;

            //HttpWebRequest  No-Standard Header Properties
            request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:2.0) Gecko/20100101 Firefox/4.0";
            request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must match the UTF-8 byte count written below.
            request.ContentLength = data.Length;
            
            // The request stream is disposed before GetResponse so that the body is complete when
            // the request goes out.
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(data, 0, data.Length);
            }

            String authLocation = null;
            using (HttpWebResponse response = GlobalSettings.HttpGen.Instance().GetResponse(request))
            {
                // Any other status, 200 included, ends the chain and gives false.
                if (response.StatusCode == HttpStatusCode.Found)
                {
                    authLocation = response.Headers[HttpResponseHeader.Location];

                    requestSource(authLocation, ref htmlDoc);

                    String finalLocation = Regex.Match(htmlDoc, "content=\".*?url=(http.+?)\"", RegexOptions.Singleline).Groups[1].ToString();
                    finalLocation = WebUtility.HtmlDecode(finalLocation);

                    requestSource(finalLocation, ref htmlDoc);
                }
                else
                {
                    flag = false;
                }
            }

            return flag;
        }

        /// <summary>
        /// Fetches pageUrl and takes the URL from its meta refresh tag. It then requests that URL
        /// with redirects off and returns true only for a 302 Found from a host whose name lacks
        /// "youtube". On true, the URL is requested once more with a fresh request.
        /// </summary>
        static bool CheckCookieUrl(String pageUrl)
        {
            Boolean flag = false;

            HttpWebRequest request = GlobalSettings.HttpGen.Instance().CreateRequest(pageUrl);

            String htmlDoc = null;

            using (HttpWebResponse response = GlobalSettings.HttpGen.Instance().GetResponse(request))
            {
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    htmlDoc = reader.ReadToEnd();
                }
            }

            // The URL must sit between &#39; entities, which encode a single quote. Without
            // Singleline the tag must lie on one line, and with no match url stays null.
            Match refreshMatch = Regex.Match(htmlDoc, "<meta.*\"refresh\".*?url=&#39;(.*?)&#39;\"");
            String url = null;
            if (refreshMatch.Success)
            {
                url = WebUtility.HtmlDecode(refreshMatch.Groups[1].ToString());
            }

            request = GlobalSettings.HttpGen.Instance().CreateRequest(url);
            request.AllowAutoRedirect = false;

            
            using (HttpWebResponse response = GlobalSettings.HttpGen.Instance().GetResponse(request))
            {
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    htmlDoc = reader.ReadToEnd();

                    if (!new Uri(url).Host.Contains("youtube") && response.StatusCode == HttpStatusCode.Found)
                    {
                        flag = true;
                    }
                }
            }
            
            if (flag)
            {
                request = GlobalSettings.HttpGen.Instance().CreateRequest(url);
                // The empty using block only sends the request and disposes the response, without
                // reading its body.
                using (HttpWebResponse re = GlobalSettings.HttpGen.Instance().GetResponse(request))
                { }
            }

            return flag;
        }
        /// <summary>
        /// Returns the whole form element with id gaia_loginform, tags included, or an empty string
        /// when there is none.
        /// </summary>
        static String FindLoginForm(String loginPage)
        {
            Match m = Regex.Match(loginPage, "(<form\\s*id=\"gaia_loginform\".+?</form>)", RegexOptions.Singleline);

            return m.Groups[1].ToString();
        }

        public static void requestSource(String url, ref String htmlDocument)
        {
            requestSource(url, null, ref htmlDocument);
        }

        /// <summary>
        /// Reads url into htmlDocument as text. When authKey is not null or empty, it is sent
        /// unchanged as the Authorization header value.
        /// </summary>
        public static void requestSource(string url, string authKey, ref String htmlDocument)
        {
            HttpWebRequest request = GlobalSettings.HttpGen.Instance().CreateRequest(url);
            request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0.2) Gecko/20100101 Firefox/10.0.2 DravotoVideoDownloader";
            request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            // Because compressed bodies are advertised, the body is unpacked below according to
            // Content-Encoding.
            request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
            request.Headers[HttpRequestHeader.AcceptLanguage] = "ru-ru,ru;q=0.8,en-us;q=0.5,en;q=0.3";

            if (!String.IsNullOrEmpty(authKey))
            {
                request.Headers.Add(HttpRequestHeader.Authorization, authKey);
            }

            using (HttpWebResponse response = GlobalSettings.HttpGen.Instance().GetResponse(request))
            {
                // UTF-8 is used unless Content-Type names a charset: for example, "text/html;
                // charset=iso-8859-1" selects iso-8859-1. Encoding.GetEncoding throws
                // ArgumentException for a name it does not know.
                Encoding enc = Encoding.UTF8;
                Match charsetMatch = Regex.Match(response.ContentType, "charset=([a-zA-Z0-9-]+)", RegexOptions.IgnoreCase);
                if (charsetMatch.Success)
                {
                    String charset = charsetMatch.Groups[1].ToString();
                    enc = Encoding.GetEncoding(charset);
                }

                var rs = response.GetResponseStream();
                // Content-Encoding is compared in lower case, with gzip tested first; any other
                // value leaves the stream as sent.
                if (response.ContentEncoding.ToLower().Contains("gzip"))
                    rs = new GZipStream(rs, CompressionMode.Decompress);
                else if (response.ContentEncoding.ToLower().Contains("deflate"))
                    rs = new DeflateStream(rs, CompressionMode.Decompress);
                // Disposing the reader also disposes the decompression wrapper and the response
                // stream beneath it.
                using (StreamReader reader = new StreamReader(rs, enc))
                {
                    htmlDocument = reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Sets outputUrl to the Location header for 3xx statuses (null when there is none),
        /// otherwise to the literal "not redirected".
        /// </summary>
        public static void redirect(String inputUrl, ref String outputUrl)
        {
            HttpWebRequest request = GlobalSettings.HttpGen.Instance().CreateRequest(inputUrl);

            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1) DravotoVideoDownloader";
            request.Accept = "text/html, application/xhtml+xml, image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
            // Redirects stay off so that the first hop's status and Location are seen, not the
            // final page.
            request.AllowAutoRedirect = false;


            HttpWebResponse response = GlobalSettings.HttpGen.Instance().GetResponse(request);

            // Several enum names are aliases (Found and Redirect are 302, Moved and
            // MovedPermanently 301, MultipleChoices and Ambiguous 300, SeeOther and RedirectMethod
            // 303, TemporaryRedirect and RedirectKeepVerb 307). The test therefore covers 300 to
            // 305 and 307.
            if (response.StatusCode == HttpStatusCode.Found ||
                response.StatusCode == HttpStatusCode.MultipleChoices ||
                response.StatusCode == HttpStatusCode.Moved ||
                response.StatusCode == HttpStatusCode.MovedPermanently ||
                response.StatusCode == HttpStatusCode.Redirect ||
                response.StatusCode == HttpStatusCode.Ambiguous ||
                response.StatusCode == HttpStatusCode.SeeOther ||
                response.StatusCode == HttpStatusCode.RedirectMethod ||
                response.StatusCode == HttpStatusCode.UseProxy ||
                response.StatusCode == HttpStatusCode.TemporaryRedirect ||
                response.StatusCode == HttpStatusCode.RedirectKeepVerb)
                outputUrl = response.Headers["Location"];
            else
                outputUrl = "not redirected";

            response.Close();
        }

        /// <summary>
        /// POSTs to url with the given referer and puts the page reached after any redirects in
        /// htmlDoc. isKeys chooses between sending data as the body and sending an empty body with
        /// ContentLength 0.
        /// </summary>
        public static void sendFormRequestWithCookies(String url, ref String htmlDoc, String referer, String data, Boolean isKeys)
        {
            HttpWebRequest request = GlobalSettings.HttpGen.Instance().CreateRequest(url);
            
            request.Method = "POST";
            request.AllowAutoRedirect = true;
            request.Referer = referer;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1) DravotoVideoDownloader";
            request.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/x-shockwave-flash, application/vnd.ms-excel, application/vnd.ms-powerpoint, application/msword, */*";
            request.ContentType = "application/x-www-form-urlencoded";
            // Two fixed cookies are added for this domain and its subdomains, with path /, before
            // the request is sent.
            request.CookieContainer.Add(new Cookie("age_check", "1", "/", ".youporn.com"));
            request.CookieContainer.Add(new Cookie("screen_width", "1920", "/", ".youporn.com"));

            if (isKeys)
            {
                // ASCIIEncoding replaces every non-ASCII character with '?', so data must already
                // be URL-encoded ASCII, such as "q=%C3%A9".
                ASCIIEncoding encoding = new ASCIIEncoding();

                byte[] byteArray = encoding.GetBytes(data);

                using (Stream newStream = request.GetRequestStream())
                {
                    newStream.Write(byteArray, 0, byteArray.Length);
                }
            }
            else
            {
                request.ContentLength = 0;
            }


            // Unlike requestSource, the body is always decoded as UTF-8 and never decompressed,
            // whatever the charset header says.
            using (HttpWebResponse response = GlobalSettings.HttpGen.Instance().GetResponse(request))
            using (StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8))
            {
                htmlDoc = sr.ReadToEnd();
            }
        }
    }
}
