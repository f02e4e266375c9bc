using System;

namespace ValriNo
{
    public static class HexOperations
    {
        public static bool fromUTF8toString(String hexCode, ref String str)
        {
            if (hexCode == null)
            {
                return false;
            }
            try
            {
                // Plus signs are turned into spaces before unescaping, so an escaped %2B stays a
                // plus sign.
                str = hexCode.Replace('+', ' ');

                str = Uri.UnescapeDataString(str);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static String FromFacebookString(String str)
        {
            String temp = str.Replace("\\u00", "%");
            temp = Uri.UnescapeDataString(temp);
            // The second pass decodes one more level: "%2541" becomes "%41" and then "A".
            temp = Uri.UnescapeDataString(temp);

            return temp;
        }
    }
}
