/*
 * Wraps a container format number, with implicit conversions both ways, so a constant such as
 * FormatType.MP4 can be assigned directly and the value compared as an int. ToString turns it into
 * a file extension.
 */
using System;

namespace AlvaLin
{
    [Serializable]
    public class FormatType
    {
        public int m_format;

        public const int FLV = 1;//"Macromedia FLV";
        public const int MP4 = 2;//"MPEG-4";
        public const int GP3 = 3;//"3GP";
        public const int AAC = 4;//"AAC";
        public const int MPG = 5;//"MPEG"; 
        public const int WEBM = 6; //"WEBM";
        public const int FT_DASH = 7;

        public static implicit operator FormatType(int type)
        {
            FormatType val = new FormatType();
            val.m_format = type;
            return val;
        }

        /// <summary>
        /// Converting a null FormatType to int throws NullReferenceException.
        /// </summary>
        public static implicit operator int(FormatType type)
        {
            return type.m_format;
        }

        /// <summary>
        /// Returns null for WEBM, FT_DASH and every other value not listed, so no extension is
        /// produced for them.
        /// </summary>
        public override string ToString()
        {
            string fileExt = null;
            switch (m_format)
            {
                case FLV:
                    fileExt = "flv";
                    break;

                case MP4:
                    fileExt = "mp4";
                    break;

                case GP3:
                    fileExt = "3gp";
                    break;

                case AAC:
                    fileExt = "aac";
                    break;

                case MPG:
                    fileExt = "mpg";
                    break;              
            }

            return fileExt;
        }
    }
}
