/*
 * Exercises the static text, XML, byte-range, HTTP, decoding, error-mapping and progress helpers,
 * one area per test, with the expected values fixed in the assertions. Network cases fetch from
 * the shared TestServer, so each test registers the paths it needs first and then builds their
 * addresses with Server.Url. Routes stay on the singleton for the rest of the run. Most helpers
 * return a bool and hand their result back through a ref argument, so some asserts also check what
 * a call leaves in that argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using AlvaLin;
using Interface;
using ValriNo;
using Xunit;

namespace Program.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// The first use of Instance starts the listener and resets the global settings.
        /// </summary>
        private static readonly TestServer Server = TestServer.Instance;

        [Fact]
        public void TextIsCutBetweenMarkers()
        {
            const string page = "<a href=\"one\">1</a><a href=\"two\">2</a>";
            string element = null;
            int end = 0;

            // The value starts after the 6-character start marker found at index 3, so "one" spans
            // 9 to 11, and end receives 12, the index of the closing quote.
            Assert.True(Misc.getHtmlElement(page, "href=\"", "\"", ref element, ref end));
            Assert.Equal(new object[] { "one", 12 }, new object[] { element, end });
            // With 4, the expected text runs from just after the first "<a" through the
            // 4-character "</a>", so the closing marker is kept and the second link is never
            // reached.
            Assert.True(Misc.getHtmlElement(page, "<a", "</a>", 4, ref element));
            Assert.Equal(" href=\"one\">1</a>", element);
            // A null start marker makes the text begin at the start of the page and stop before
            // the first ">".
            Assert.True(Misc.getHtmlElement(page, null, ">", ref element));
            Assert.Equal("<a href=\"one\"", element);
            // If the start marker is not found, the call returns false.
            Assert.False(Misc.getHtmlElement(page, "src=\"", "\"", ref element));

            bool exists = false;
            // exists mirrors the return value, and the second call shows it is set back to false
            // rather than left true from the first call.
            Assert.True(Misc.isExpressionExist("var hd=1;", "hd=1;", ref exists));
            Assert.True(exists);
            Assert.False(Misc.isExpressionExist("var hd=0;", "hd=1;", ref exists));
            Assert.False(exists);

            string key = "unchanged";
            // When a length is given, the key is the 6 characters after "id=".
            Assert.True(Misc.parseVideoKey("http://v.example/watch?id=abc123&x=1", "id=", 6, ref key));
            Assert.Equal("abc123", key);
            // An address without the marker still returns true, and the key keeps its previous
            // value.
            Assert.True(Misc.parseVideoKey("http://v.example/watch", "id=", 6, ref key));
            Assert.Equal("abc123", key);
            // When an end marker is given, the key is the text between "id=" and "&".
            Assert.True(Misc.parseVideoKey("http://v.example/watch?id=abc123&x=1", "id=", "&", ref key));
            Assert.Equal("abc123", key);
            // Here the end marker is the last character of the address, and the test expects
            // false.
            Assert.False(Misc.parseVideoKey("http://v.example/watch?id=abc123&", "id=", "&", ref key));
        }

        [Fact]
        public void XmlAttributesAndValuesAreRead()
        {
            // The file element carries both attributes, and title appears twice for the value
            // lookups below.
            Server.Page("/x/video.xml", "<?xml version=\"1.0\"?><video><file url=\"http://f.example/1.flv\" size=\"10\"/><title>First</title><title>Second</title></video>");
            Server.Page("/x/two.xml", "<video><file url=\"a\"/><file url=\"b\"/></video>");
            string url = Server.Url("127.0.0.1", "/x/video.xml");
            string two = Server.Url("127.0.0.1", "/x/two.xml");
            Hashtable values = null;

            // Every requested attribute must exist on the single file element, and each one is
            // stored in values under its own name.
            Assert.True(Misc.parseXML(url, "file", new List<string> { "url", "size" }, ref values));
            Assert.Equal("http://f.example/1.flv", values["url"]);
            Assert.Equal("10", values["size"]);
            // One missing attribute, bitrate, makes the whole call false.
            Assert.False(Misc.parseXML(url, "file", new List<string> { "url", "bitrate" }, ref values));
            // Two file elements also give false, even though each has a url.
            Assert.False(Misc.parseXML(two, "file", new List<string> { "url" }, ref values));

            // Leading whitespace before the XML declaration must not stop parsing.
            Server.Page("/x/spaced.xml", " \t<?xml version=\"1.0\"?><title>First</title>");
            // values is set back to null before each call, so each assert sees only what that call
            // filled in.
            values = null;
            Assert.True(Misc.parseXmlValues(Server.Url("127.0.0.1", "/x/spaced.xml"), new List<string> { "title" }, ref values));
            Assert.Equal("First", values["title"]);
            values = null;
            // One missing element, author, makes the call false.
            Assert.False(Misc.parseXmlValues(url, new List<string> { "title", "author" }, ref values));

            values = null;
            // The index list picks which occurrence to read: with two file elements, index 1
            // succeeds and index 2 fails.
            Assert.True(Misc.parseXmlValues(two, new List<string> { "file" }, new List<int> { 1 }, ref values));
            values = null;
            Assert.False(Misc.parseXmlValues(two, new List<string> { "file" }, new List<int> { 2 }, ref values));
        }

        [Fact]
        public void ByteRangesAndLengthsComeFromFilesAndHttp()
        {
            // Each byte equals its own offset, so any returned range can be checked against its
            // positions.
            byte[] data = new byte[100];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)i;
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, data);
            // The same 100 bytes are served over HTTP, and Serve answers Range requests with 206.
            Server.Serve("/b/data.bin", data, "application/octet-stream");
            string url = Server.Url("127.0.0.1", "/b/data.bin");
            byte[] bytes = null;

            // Start 10 and end 14 yield 4 bytes, 10 to 13, so the end is exclusive.
            Assert.True(Misc.getByteSequenceFromFile(path, 10, 14, ref bytes));
            Assert.Equal(new byte[] { 10, 11, 12, 13 }, bytes);
            // An end of 100, which is the file length, gives false, and so does a start above the
            // end.
            Assert.False(Misc.getByteSequenceFromFile(path, 10, 100, ref bytes));
            Assert.False(Misc.getByteSequenceFromFile(path, 14, 10, ref bytes));

            // The same exclusive range over HTTP: 90 to 94 gives bytes 90 to 93.
            Assert.True(Misc.getByteSequenceFromHttp(url, 90, 94, ref bytes));
            Assert.Equal(new byte[] { 90, 91, 92, 93 }, bytes);

            long length = 0;
            // The length comes from the Content-Length that Serve sets to the body size.
            Assert.True(Misc.getFileLengthFromHttp(url, ref length));
            Assert.Equal(100, length);
            // The missing path answers 404, and length, which was 100 after the previous call, is
            // reset to 0.
            Assert.False(Misc.getFileLengthFromHttp(Server.Url("127.0.0.1", "/b/missing.bin"), ref length));
            Assert.Equal(0, length);
        }

        [Fact]
        public void DurationsAndSizesAreReadFromText()
        {
            // The colon-separated parts after the label are hours, minutes and seconds: 1*3600 +
            // 2*60 + 3 = 3723.
            Assert.Equal(3723, Misc.TotalSeconds("Duration: 1:02:03"));
            Assert.Equal(123, Misc.TotalSeconds("02:03"));
            // A lone number counts as seconds, and text without digits gives 0.
            Assert.Equal(45, Misc.TotalSeconds("45"));
            Assert.Equal(0, Misc.TotalSeconds("soon"));

            // 2*60 + 5 = 125, and the result is written back into the same string.
            string duration = "2 min 5 sec";
            Assert.True(Misc.parseSec(ref duration));
            Assert.Equal("125", duration);
            duration = "9 sec";
            Assert.True(Misc.parseSec(ref duration));
            Assert.Equal("9", duration);
            // A total of zero counts as failure.
            duration = "0 min 0 sec";
            Assert.False(Misc.parseSec(ref duration));

            // A comma is read as the decimal separator: 1.5 * 1048576 = 1572864 bytes.
            Assert.Equal(1.5 * 1024 * 1024, Misc.TotalBytes("1,5 Mb"));
            // Kb multiplies by 1024, so 12 * 1024 = 12288, and a number without a unit stays in
            // bytes.
            Assert.Equal(12288, Misc.TotalBytes("12 Kb"));
            Assert.Equal(10, Misc.TotalBytes("10"));
            Assert.Equal(2048, Misc.TotalBytes("2 Kb"));
            // A leading label is skipped before the number and its unit.
            Assert.Equal(7 * 1024 * 1024, Misc.TotalBytes("Size: 7 Mb"));
        }

        [Fact]
        public void EscapedTextIsDecoded()
        {
            string text = null;
            // Percent escapes are UTF-8 bytes, each pair of them here forming one Cyrillic letter,
            // while + becomes a space and %2B a literal plus.
            Assert.True(HexOperations.fromUTF8toString("%D0%9F%D1%80+a%2Bb", ref text));
            Assert.Equal("Пр a+b", text);
            // Null input returns false.
            Assert.False(HexOperations.fromUTF8toString(null, ref text));
            Assert.Equal("http://v.example/a b", HexOperations.FromFacebookString("http\\u00253A\\u00252F\\u00252Fv.example\\u00252Fa\\u002520b"));
        }

        [Fact]
        public void PagesAreFetchedDecodedRedirectedAndPosted()
        {
            // The body is encoded in windows-1251 and gzipped, so the expected text only comes out
            // if the helper both decompresses it and uses the charset from Content-Type.
            Server.Handle("/h/gzip", c =>
            {
                c.Response.ContentType = "text/html; charset=windows-1251";
                c.Response.AddHeader("Content-Encoding", "gzip");
                // Disposing the GZipStream writes the gzip trailer before the response is closed.
                using (GZipStream gzip = new GZipStream(c.Response.OutputStream, CompressionMode.Compress))
                {
                    byte[] body = Encoding.GetEncoding("windows-1251").GetBytes("<p>Привет</p>");
                    gzip.Write(body, 0, body.Length);
                }
            });
            // The redirect target is never fetched.
            Server.Handle("/h/moved", c => c.Response.Redirect("http://elsewhere.example/target"));
            Server.Handle("/h/form", c =>
            {
                // Echoes the posted body, the Cookie header and the referrer joined by |, so one
                // response can check all three.
                string body = new StreamReader(c.Request.InputStream).ReadToEnd() + "|" + c.Request.Headers["Cookie"] + "|" + c.Request.UrlReferrer;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            });
            string page = null;

            HTTPOperations.requestSource(Server.Url("127.0.0.1", "/h/gzip"), ref page);
            Assert.Equal("<p>Привет</p>", page);

            // redirect reports the target address instead of following it.
            HTTPOperations.redirect(Server.Url("127.0.0.1", "/h/moved"), ref page);
            Assert.Equal("http://elsewhere.example/target", page);
            // A plain 200 answer gives the text "not redirected".
            HTTPOperations.redirect(Server.Url("127.0.0.1", "/h/gzip"), ref page);
            Assert.Equal("not redirected", page);

            // The host name is one the server listens under. The test expects the form body, the
            // referrer and the cookies age_check=1 and screen_width=1920 to arrive with the
            // request.
            HTTPOperations.sendFormRequestWithCookies(Server.Url("www.youporn.com", "/h/form"), ref page, "http://www.youporn.com/", "age=1&go=yes", true);
            string[] echo = page.Split('|');
            Assert.Equal("age=1&go=yes", echo[0]);
            Assert.Contains("age_check=1", echo[1]);
            Assert.Contains("screen_width=1920", echo[1]);
            Assert.Equal("http://www.youporn.com/", echo[2]);
        }

        [Fact]
        public void NetworkFailuresMapToConnectionErrors()
        {
            // Timeout and ProtocolError map to codes of their own, and other statuses fall to
            // UnknownError.
            Assert.Equal(ConnectionError.Timeout, ConnectionError.FromWebException(new WebException("t", WebExceptionStatus.Timeout)));
            Assert.Equal(ConnectionError.ProtocolError, ConnectionError.FromWebException(new WebException("p", WebExceptionStatus.ProtocolError)));
            Assert.Equal(ConnectionError.UnknownError, ConnectionError.FromWebException(new WebException("s", WebExceptionStatus.SecureChannelFailure)));

            // Refused and HostNotFound map by socket error code, and other codes give
            // UnknownError.
            Assert.Equal(ConnectionError.ConnectionRefused, ConnectionError.FromSocketException(new SocketException((int)SocketError.ConnectionRefused)));
            Assert.Equal(ConnectionError.NameResolutionFailure, ConnectionError.FromSocketException(new SocketException((int)SocketError.HostNotFound)));
            Assert.Equal(ConnectionError.UnknownError, ConnectionError.FromSocketException(new SocketException((int)SocketError.AccessDenied)));
        }

        [Fact]
        public void ProgressIsKeptPerStream()
        {
            Stream first = new MemoryStream();
            Stream second = new MemoryStream();
            // The second value replaces the first one for the same stream.
            RtmpProgressProvider.SetProgress(first, 12.5);
            RtmpProgressProvider.SetProgress(first, 40);
            // A null stream is ignored when setting progress and reads as 0.
            RtmpProgressProvider.SetProgress(null, 99);

            Assert.Equal(40, RtmpProgressProvider.GetProgress(first));
            // A stream that was never set reads as 0.
            Assert.Equal(0, RtmpProgressProvider.GetProgress(second));
            Assert.Equal(0, RtmpProgressProvider.GetProgress(null));
        }
    }
}
