/*
 * Helpers that pull text between markers, read values out of downloaded XML, fetch byte ranges and
 * lengths from files or URLs, and turn duration and size text into numbers. The bool-returning
 * methods pass results out by ref and turn exceptions into false, except getByteSequenceFromHttp
 * and parseSec, which catch nothing. The getHtmlElement overloads do plain ordinal substring
 * scans, and isExpressionExist is built on them. The XML readers download through
 * HTTPOperations.requestSource and load with XmlResolver set to null, so no external DTDs or
 * entities are fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Net;
using System.Xml;
using System.Threading;
using System.Collections;
using GlobalSettings;


namespace ValriNo
{
    public static class Misc
    {
        /// <summary>
        /// Finds the first startExpr, then the first finalExpr after it, and returns the text
        /// between them, with finalExprPos set to where finalExpr starts. For example,
        /// "a&lt;b&gt;x&lt;/b&gt;" with "&lt;b&gt;" and "&lt;/b&gt;" gives "x" and 5. A null
        /// startExpr takes text from index 0. A null finalExpr takes the rest of the document and
        /// leaves finalExprPos alone. Only the first startExpr is tried: if finalExpr does not
        /// follow it, the result is false with htmlElement null.
        /// </summary>
        public static bool getHtmlElement(String htmlDoc, String startExpr, String finalExpr, ref String htmlElement, ref int finalExprPos)
        {
            try
            {
                for (int i = 0; i < htmlDoc.Length; ++i)
                {

                    // This branch returns or throws on its first pass, so the outer loop runs once
                    // when startExpr is null.
                    if (startExpr == null)
                    {
                        for (int i1 = 0; i1 < htmlDoc.Length; ++i1)
                        {
                            if (i1 + finalExpr.Length <= htmlDoc.Length)
                            {
                                if (htmlDoc.Substring(i1, finalExpr.Length).Equals(finalExpr))
                                {
                                    htmlElement = htmlDoc.Substring(0, i1);
                                    finalExprPos = i1;

                                    return true;
                                }
                            }
                            else
                            {
                                htmlElement = null;
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Once startExpr no longer fits in what is left, it was not found, so the
                        // result is false and htmlElement is null.
                        if (i + startExpr.Length <= htmlDoc.Length)
                        {
                            if (htmlDoc.Substring(i, startExpr.Length).Equals(startExpr))
                            {
                                if (finalExpr == null)
                                {
                                    htmlElement = htmlDoc.Substring(i + startExpr.Length, htmlDoc.Length - i - startExpr.Length);
                                    return true;
                                }

                                for (int i1 = i + startExpr.Length; i1 < htmlDoc.Length; ++i1)
                                {
                                    if (i1 + finalExpr.Length <= htmlDoc.Length)
                                    {
                                        if (htmlDoc.Substring(i1, finalExpr.Length).Equals(finalExpr))
                                        {
                                            htmlElement = htmlDoc.Substring(i + startExpr.Length, i1 - i - startExpr.Length);
                                            finalExprPos = i1;
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        htmlElement = null;
                                        return false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            htmlElement = null;
                            return false;
                        }
                    }
                }
            }
            catch
            {
                // A null htmlDoc, or a null finalExpr where one is needed, throws and ends up
                // here; htmlElement is left unchanged.
                return false;
            }

            // Reached when htmlDoc is empty or startExpr ends the document, with htmlElement
            // unchanged.
            return false;
        }

        /// <summary>
        /// Same scan with addPos 0, and the end position discarded.
        /// </summary>
        public static bool getHtmlElement(String htmlDoc, String startExpr, String finalExpr, ref String htmlElement)
        {
            int finalExprPos = 0;
            return getHtmlElement(htmlDoc, startExpr, finalExpr, 0, ref htmlElement, ref finalExprPos);
        }

        /// <summary>
        /// Same scan with addPos, and the end position discarded.
        /// </summary>
        public static bool getHtmlElement(String htmlDoc, String startExpr, String finalExpr, int addPos, ref String htmlElement)
        {
            int finalExprPos = 0;
            return getHtmlElement(htmlDoc, startExpr, finalExpr, addPos, ref htmlElement, ref finalExprPos);
        }

        /// <summary>
        /// Works like the overload without addPos, except that htmlElement runs addPos characters
        /// past the start of finalExpr. The document must also hold at least addPos characters
        /// after finalExpr. For example, "a&lt;b&gt;x&lt;/b&gt;yz" with "&lt;b&gt;", "&lt;/b&gt;"
        /// and addPos 2 gives "x&lt;/". With addPos 3 it would need 12 characters, so it fails.
        /// </summary>
        public static bool getHtmlElement(String htmlDoc, String startExpr, String finalExpr, int addPos, ref String htmlElement, ref int finalExprPos)
        {
            try
            {
                for (int i = 0; i < htmlDoc.Length; ++i)
                {

                    if (startExpr == null)
                    {
                        for (int i1 = 0; i1 < htmlDoc.Length; ++i1)
                        {
                            if (i1 + finalExpr.Length + addPos <= htmlDoc.Length)
                            {
                                if (htmlDoc.Substring(i1, finalExpr.Length).Equals(finalExpr))
                                {
                                    htmlElement = htmlDoc.Substring(0, i1 + addPos);
                                    finalExprPos = i1;
                                    return true;
                                }
                            }
                            else
                            {
                                htmlElement = null;
                                return false;
                            }
                        }
                    }
                    else
                    {
                        if (i + startExpr.Length <= htmlDoc.Length)
                        {
                            if (htmlDoc.Substring(i, startExpr.Length).Equals(startExpr))
                            {
                                if (finalExpr == null)
                                {
                                    // A null finalExpr ignores addPos and returns everything after
                                    // startExpr.
                                    htmlElement = htmlDoc.Substring(i + startExpr.Length, htmlDoc.Length - i - startExpr.Length);
                                    return true;
                                }

                                for (int i1 = i + startExpr.Length; i1 < htmlDoc.Length; ++i1)
                                {
                                    if (i1 + finalExpr.Length + addPos <= htmlDoc.Length)
                                    {
                                        if (htmlDoc.Substring(i1, finalExpr.Length).Equals(finalExpr))
                                        {
                                            htmlElement = htmlDoc.Substring(i + startExpr.Length, i1 - i - startExpr.Length + addPos);
                                            finalExprPos = i1;
                                            return true;
                                        }
                                    }
                                    else
                                    {
                                        htmlElement = null;
                                        return false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            htmlElement = null;
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Splits expression into a start marker (all but the last two characters), an expected
        /// middle character (the second to last) and an end marker (the last). isExist is true when
        /// the text between the first start marker and the next end marker is exactly that
        /// character. For example, "x=1;" matches a document containing "x=1;" but not one
        /// containing "x=12;". The return value equals isExist, except that an expression shorter
        /// than two characters makes Substring throw, which returns false and leaves isExist
        /// unchanged.
        /// </summary>
        public static bool isExpressionExist(String htmlDocument, String expression, ref bool isExist)
        {
            if (htmlDocument == null || expression == null)
            {
                isExist = false;
                return false;
            }
            try
            {
                String tempString = null;
                bool flag = true;
                if ((flag = getHtmlElement(htmlDocument, expression.Substring(0, expression.Length - 2), expression.Substring(expression.Length - 1), ref tempString)) == false)
                {
                    isExist = false;
                    return flag;
                }
                if (!tempString.Equals(expression.Substring(expression.Length - 2, 1)))
                {
                    isExist = false;
                    return false;
                }
                else
                {
                    isExist = true;
                    return true;
                }

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads xmlURL and requires exactly one element named tagName. Each of its attributes
        /// whose name is in attributeList is stored under that name. The call returns true only
        /// when every listed name was found: for example, the list [w, h] and &lt;v w="1" h="2"
        /// x="3"/&gt; give {w: 1, h: 2}. A name listed twice is stored at most once, so the final
        /// count check fails.
        /// </summary>
        public static bool parseXML(String xmlURL, String tagName, List<String> attributeList, ref Hashtable valueTable)
        {
            if (xmlURL == null || tagName == null || attributeList == null || attributeList.Count == 0)
            {
                return false;
            }

            try
            {
                // The table is replaced at the start, so earlier contents are dropped. On failure
                // it keeps whatever was added before the failure.
                valueTable = new Hashtable();
                String xmlDoc = null;
                HTTPOperations.requestSource(xmlURL, ref xmlDoc);

                StringReader stringReader = new StringReader(xmlDoc);
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(stringReader);
                XmlNodeList xnList = xmlDocument.GetElementsByTagName(tagName);

                // Zero matches and more than one match both fail.
                if (xnList == null || xnList.Count == 0)
                {
                    return false;
                }
                else if (xnList.Count != 1)
                {
                    return false;
                }

                XmlAttributeCollection xAttColl = xnList[0].Attributes;

                if (xAttColl == null || xAttColl.Count == 0)
                {
                    return false;
                }

                for (int i = 0; i < xAttColl.Count; ++i)
                {
                    for (int j = 0; j < attributeList.Count; ++j)
                    {
                        // Names are compared case-sensitively, and the break stops after the first
                        // matching list entry.
                        if (xAttColl[i].Name.Equals(attributeList[j]))
                        {
                            valueTable.Add(attributeList[j], xAttColl[i].Value);
                            break;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            

            if (valueTable == null || valueTable.Count == 0 || attributeList.Count != valueTable.Count)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Downloads xmlURL and, for each name in nodeArr, stores the InnerText of the first
        /// element with that name; a single missing name fails the whole call. valueTable is added
        /// to rather than replaced. A key already present makes Add throw and returns false, and
        /// leftover entries make the final count differ from nodeArr.Count.
        /// </summary>
        public static bool parseXmlValues(String xmlURL, List<String> nodeArr, ref Hashtable valueTable)
        {

            if (xmlURL == null || nodeArr == null || nodeArr.Count == 0)
            {
                return false;
            }

            try
            {
                String xmlDoc = null;
                HTTPOperations.requestSource(xmlURL, ref xmlDoc);
                // Leading spaces and tabs are trimmed because the XML declaration must be the
                // first thing in the document. Line breaks before it are not removed.
                xmlDoc = xmlDoc.TrimStart(' ', '\t');

                StringReader stringReader = new StringReader(xmlDoc);
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(stringReader);

                for (int i = 0; i < nodeArr.Count; ++i)
                {
                    XmlNodeList xnList = xmlDocument.GetElementsByTagName(nodeArr[i]);

                    if (xnList == null || xnList.Count == 0)
                    {
                        return false;
                    }

                    if (valueTable == null)
                    {
                        valueTable = new Hashtable();
                    }

                    valueTable.Add(nodeArr[i], xnList[0].InnerText);
                }
            }
            catch
            {
                return false;
            }


            if (valueTable == null || valueTable.Count == 0 || nodeArr.Count != valueTable.Count)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Like the other overload, but nodeNumList[i] picks the zero-based occurrence of
        /// nodeArr[i]. For example, [item] with [2] stores the third item's text and fails when
        /// there are fewer than three. nodeNumList must be at least as long as nodeArr, or the
        /// index throws and the call returns false.
        /// </summary>
        public static bool parseXmlValues(String xmlURL, List<String> nodeArr, List<int> nodeNumList, ref Hashtable valueTable)
        {

            if (xmlURL == null || nodeArr == null || nodeArr.Count == 0)
            {
                return false;
            }

            try
            {
                String xmlDoc = null;
                HTTPOperations.requestSource(xmlURL, ref xmlDoc);

                StringReader stringReader = new StringReader(xmlDoc);
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(stringReader);
                


                for (int i = 0; i < nodeArr.Count; ++i)
                {
                    XmlNodeList xnList = xmlDocument.GetElementsByTagName(nodeArr[i]);

                    if (xnList == null || xnList.Count <= nodeNumList[i])
                    {
                        return false;
                    }

                    if (valueTable == null)
                    {
                        valueTable = new Hashtable();
                    }

                    valueTable.Add(nodeArr[i], xnList[nodeNumList[i]].InnerText);
                }
            }
            catch
            {
                return false;
            }


            if (valueTable == null || valueTable.Count == 0 || nodeArr.Count != valueTable.Count)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Copies the keyLength characters after the first startExpr in videoURL: "v=abc123&amp;x"
        /// with "v=" and 6 gives "abc123". Returns true whether or not startExpr was found, and key
        /// is left unchanged when it was not. If fewer than keyLength characters follow, Substring
        /// throws and the result is false.
        /// </summary>
        public static bool parseVideoKey(String videoURL, String startExpr, int keyLength, ref String key)
        {
            if (videoURL == null ||
                startExpr == null)
            {
                return false;
            }
            try
            {
                for (int i = 0; i < videoURL.Length; ++i)
                {
                    // The strict comparison requires at least one character after startExpr.
                    if (i + startExpr.Length < videoURL.Length &&
                        videoURL.Substring(i, startExpr.Length).Equals(startExpr))
                    {
                        key = videoURL.Substring(i + startExpr.Length, keyLength);
                        break;
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the text between the first startExpr and the next finalExpr: "v=abc&amp;t=1"
        /// with "v=" and "&amp;" gives "abc". A null finalExpr returns the rest. Both markers need
        /// at least one character after them, so in "v=abc&amp;" the trailing "&amp;" is not
        /// matched and the result is false with key null.
        /// </summary>
        public static bool parseVideoKey(String videoURL, String startExpr, String finalExpr, ref String key)
        {
            if (videoURL == null ||
                startExpr == null)
            {
                return false;
            }
            try
            {
                for (int i = 0; i < videoURL.Length; ++i)
                {
                    if (i + startExpr.Length < videoURL.Length)
                    {
                        
                        if (videoURL.Substring(i, startExpr.Length).Equals(startExpr))
                        {
                            if (finalExpr == null)
                            {
                                key = videoURL.Substring(i + startExpr.Length);
                                return true;
                            }

                            for (int i1 = i + startExpr.Length; i1 < videoURL.Length; ++i1)
                            {
                                if (i1 + finalExpr.Length < videoURL.Length)
                                {

                                    if (videoURL.Substring(i1, finalExpr.Length).Equals(finalExpr))
                                    {
                                        key = videoURL.Substring(i + startExpr.Length, i1 - i - startExpr.Length);
                                        return true;
                                    }
                                }
                                else
                                {
                                    key = null;
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        key = null;
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reads the bytes from startPos up to but not including finalPos into a new array. Both
        /// positions must be below the file length, so the file's last byte cannot be included. For
        /// a 100-byte file, 10 and 20 read offsets 10 to 19, while finalPos 100 fails.
        /// </summary>
        public static bool getByteSequenceFromFile(String filePath, int startPos, int finalPos, ref byte[] byteSeq)
        {
            if (filePath == null || filePath.Length <= 0)
            {
                return false;
            }

            if (startPos >= finalPos)
            {
                return false;
            }

            try
            {
                byteSeq = null;

                // FileShare.Read lets other readers open the file while it is being read here.
                FileStream fileInput = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                long fileInputLength = fileInput.Length;

                if (startPos >= fileInputLength || finalPos >= fileInputLength)
                {
                    fileInput.Close();
                    return false;
                }

                fileInput.Seek(startPos, SeekOrigin.Begin);

                byteSeq = new byte[finalPos - startPos];

                fileInput.Read(byteSeq, 0, finalPos - startPos);

                fileInput.Close();

                if (byteSeq == null || byteSeq.Length <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                byteSeq = null;
                return false;
            }
        }

        /// <summary>
        /// Requests a byte range of fileUrl and reads finalPos - startPos bytes of the reply. It
        /// catches nothing, so network errors reach the caller. The Range header is inclusive:
        /// AddRange(0, 99) asks for bytes 0 to 99, of which 99 are read. A server that ignores
        /// Range sends the file from its start.
        /// </summary>
        public static bool getByteSequenceFromHttp(String fileUrl, int startPos, int finalPos, ref byte[] byteSeq)
        {
            if (startPos >= finalPos)
            {
                return false;
            }

            byteSeq = null;

            HttpWebRequest request = GlobalSettings.HttpGen.Instance().CreateRequest(fileUrl);
            request.AddRange(startPos, finalPos);
            // DefaultCredentials supplies the current user's credentials if the server asks for
            // Windows authentication.
            request.Credentials = CredentialCache.DefaultCredentials;
            // Timeout is in milliseconds, so this allows about 27.8 hours.
            request.Timeout = 99999000;

            using (var response = GlobalSettings.HttpGen.Instance().GetResponse(request))
            {
                Stream receiveStream = response.GetResponseStream();

                BinaryReader reader = new BinaryReader(receiveStream);

                // ReadBytes returns fewer bytes when the stream ends early.
                byteSeq = reader.ReadBytes(finalPos - startPos);

                reader.Close();
            }

            if (byteSeq == null || byteSeq.Length <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Requests fileUrl and returns its Content-Length without reading the body. A missing
        /// header gives -1, and that or 0 returns false.
        /// </summary>
        public static bool getFileLengthFromHttp(String fileUrl, ref long length)
        {
            if (fileUrl == null || fileUrl.Length <= 0)
            {
                return false;
            }

            try
            {
                length = 0;

                HttpWebRequest request = GlobalSettings.HttpGen.Instance().CreateRequest(fileUrl);
                
                request.Credentials = CredentialCache.DefaultCredentials;
                request.Timeout = 99999000;

                var response = GlobalSettings.HttpGen.Instance().GetResponse(request);
                length = response.ContentLength;
                response.Close();

                if (length <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }


            }
            catch
            {
                length = 0;
                return false;
            }
        }

        //duration
        public static long TotalSeconds(String durString)
        {
            long tSec = 0;

            var m = Regex.Match(durString, @"(\d+:\d+:\d+)");

            if (!m.Success)
            {
                m = Regex.Match(durString, @"(\d+:\d+)");
                if (m.Success)
                {
                    durString = "00:" + m.Groups[1].ToString();
                }
                else if (!Int64.TryParse(durString, out tSec))
                {
                    tSec = 0;
                }
            }
            else
            {
                durString = m.Groups[1].ToString();
            }
            

            // tSec is still 0 after either colon branch, so both fall through to TimeSpan parsing;
            // an integer parse has already set it. TimeSpan rejects minutes or seconds above 59,
            // so "0:75:00" gives 0.
            if (tSec == 0)
            {
                TimeSpan tSpn;

                if (TimeSpan.TryParse(durString, out tSpn))
                {
                    tSec = (Int64)tSpn.TotalSeconds;
                }
                else
                
                {
                    tSec = 0;
                }
            }
            

            return tSec;
        }

        /// <summary>
        /// Rewrites dur in place as a whole number of seconds: "2 min 5 sec" becomes "125" and "3
        /// min" becomes "180". For "N sec", N is copied as it stands without checking that it is a
        /// number. Returns false with dur unchanged when the total is 0 or the text fits neither
        /// form. Text that is not a number before " min", or between " min " and " sec", throws
        /// FormatException to the caller.
        /// </summary>
        public static bool parseSec(ref String dur)
        {
            long tempDur = 0;

            if (dur.Contains("min"))
            {
                for (int i = 0; i < dur.Length; ++i)
                {
                    // Everything before " min" is the minutes value, so it must parse as a whole
                    // number.
                    if (i + " min".Length <= dur.Length && dur.Substring(i, " min".Length).Equals(" min"))
                    {
                        tempDur += Convert.ToInt64(dur.Substring(0, i)) * 60;
                        for (int j = i + " min".Length; j < dur.Length; ++j)
                        {
                            if (j + " sec".Length <= dur.Length && dur.Substring(j, " sec".Length).Equals(" sec"))
                            {
                                // Seconds are the characters from one past " min" (skipping the
                                // space) up to " sec": in "2 min 5 sec" that is index 6 up to 7,
                                // which is "5".
                                tempDur += Convert.ToInt64(dur.Substring(i + " min".Length + 1, j - (i + " min".Length + 1)));
                            }
                        }
                    }
                }
            }

            //9 sec
            else
            {
                String[] secArr = dur.Split(' ');

                if (secArr.Length == 2 && secArr[1].Equals("sec"))
                {
                    dur = secArr[0];
                    return true;
                }
            }

            if (tempDur == 0)
            {
                return false;
            }
            else
            {
                dur = Convert.ToString(tempDur);
            }
            


            return true;
        }

        //size
        public static double TotalBytes(String sizeString)
        {
            double totalSize = 0;

            // The first number in the text, with an optional decimal comma; text without one
            // gives 0.
            Match sizeMatch = Regex.Match(sizeString, @"(\d+(,\d+)?)");
            String size = null;
            if (sizeMatch.Success)
            {
                size = sizeMatch.Groups[1].ToString().Replace(",", ".");
                // The comma is swapped for a point and parsed with the invariant culture, so the
                // result does not depend on the machine's regional settings.
                totalSize = Double.Parse(size, System.Globalization.CultureInfo.InvariantCulture);

            }

            if (sizeString.Contains("Mb"))
            {
                totalSize = totalSize * 1024 * 1024;
            }
            else if (sizeString.Contains("Kb"))
            {
                totalSize *= 1024;
            }

            return totalSize;
        }
        
        /// <summary>
        /// Encodes text with fromEncoding, converts those bytes to toEncoding and decodes the
        /// result with fromEncoding again. Characters that toEncoding cannot hold become its
        /// fallback character: UTF-8 to ASCII turns "é" into "?".
        /// </summary>
        public static string ReEncode(System.Text.Encoding fromEncoding, System.Text.Encoding toEncoding, string text)
        {
            return fromEncoding.GetString(System.Text.Encoding.Convert(fromEncoding, toEncoding, fromEncoding.GetBytes(text)));
        }

        /// <summary>
        /// Turns each byte into a %XX escape with upper-case hex: {0x41, 0x20} gives "%41%20". An
        /// empty array returns null, not an empty string, since nothing is appended to the initial
        /// null.
        /// </summary>
        public static String EscapeByteArray(byte[] password1251)
        {
            String strPass1251 = null;

            for (int i = 0; i < password1251.Length; ++i)
            {
                strPass1251 += Uri.HexEscape((Char)(password1251[i]));
            }

            return strPass1251;
        }
    }
}
