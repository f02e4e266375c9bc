/*
 * Parser error codes are based at 0x40 and wrapped so a raw UInt32 converts implicitly into a
 * ParserError.
 */
using System;

namespace AlvaLin
{
    public class ParserError
    {
        public const UInt32 Namespace = 0x00000040;

        /// <summary>
        /// 0x41, the first code in this block; the codes that follow rise by one from here.
        /// </summary>
        public const UInt32 UNSUPPORTED_SITE = Namespace + 0x01;

        public const UInt32 PARSING_ERROR = Namespace + 0x02;

        public const UInt32 INPUT_URL_ERROR = Namespace + 0x03;

        public const UInt32 VIDEO_FILE_NOT_FOUND = Namespace + 0x04;

        public const UInt32 LOGIN_FAILED = Namespace + 0x05;
        
        public const UInt32 AUTH_NEEDED = Namespace + 0x06;

        public const UInt32 LOGIN_NOT_CORRESPONDED = Namespace + 0x07;

        public const UInt32 ERROR_COUNTRY_BLOCK = Namespace + 0x08;

        public const UInt32 FULLEPISODE_NOT_SUPPORTED = Namespace + 0x09;

        public const UInt32 VIDEO_FROM_OTHER_SITE = Namespace + 0x0A;

        public const UInt32 UNKNOWN_CONTENT_TYPE = Namespace + 0x0B;

        /// <summary>
        /// UNKNOWN_ERROR is 0x4C; offset 0x0D is skipped, so the next code is 0x4E.
        /// </summary>
        public const UInt32 UNKNOWN_ERROR = Namespace + 0x0C;

        public const UInt32 VKONTAKTE_WRONG_URL_FORMAT = Namespace + 0x0E;

        public const UInt32 RUTUBE_WRONG_URL_FORMAT = Namespace + 0x0F;

        public const UInt32 MAIL_WRONG_URL_FORMAT = Namespace + 0x10;

        /// <summary>
        /// 0x51, the highest parser code; uint and UInt32 are the same type.
        /// </summary>
        public const uint CAPTURELIB_EMPTY_LIST = Namespace + 0x11;

        public UInt32 m_error;

        public static implicit operator ParserError(UInt32 code)
        {
            ParserError err = new ParserError();
            err.m_error = code;
            return err;
        }
    }
}
