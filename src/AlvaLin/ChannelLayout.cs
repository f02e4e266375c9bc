/*
 * Channel layouts as bit masks, each the OR of single-bit flags; FormatCodecAudioAdapter fills
 * this enum by casting the codec library's integer layout to it.
 */
namespace AlvaLin
{
    public enum ChannelLayout
    {
        FM_CH_LAYOUT_UNKNOWN = 0,
        /// <summary>
        /// The leading 0 adds nothing, so STEREO is 3 and SURROUND, which adds 4, is 7.
        /// </summary>
        FM_CH_LAYOUT_STEREO = (0 | 1 | 2),
        FM_CH_LAYOUT_MONO = (4),
        FM_CH_LAYOUT_SURROUND = (0 | 1 | 2 | 4),
        FM_CH_LAYOUT_QUAD = (0 | 1 | 2 | 16 | 32),
        FM_CH_LAYOUT_5POINT0_BACK = (0 | 1 | 2 | 4 | 16 | 32),
        FM_CH_LAYOUT_5POINT1_BACK = (0 | 1 | 2 | 4 | 8 | 16 | 32),
        /// <summary>
        /// 5POINT1_BACK is 63, so ORing in 64 and 128 gives 255.
        /// </summary>
        FM_CH_LAYOUT_7POINT1_WIDE = (FM_CH_LAYOUT_5POINT1_BACK | (64 | 128)),
        FM_CH_LAYOUT_2_1 = (0 | 1 | 2 | 256),
        FM_CH_LAYOUT_4POINT0 = (0 | 1 | 2 | 4 | 256),
        FM_CH_LAYOUT_2_2 = (0 | 1 | 2 | 512 | 1024),
        FM_CH_LAYOUT_5POINT0 = (0 | 1 | 2 | 4 | 512 | 1024),
        FM_CH_LAYOUT_5POINT1 = (0 | 1 | 2 | 4 | 8 | 512 | 1024),
        FM_CH_LAYOUT_7POINT0 = (0 | 1 | 2 | 4 | 16 | 32 | 512 | 1024),
        FM_CH_LAYOUT_7POINT1 = (0 | 1 | 2 | 4 | 8 | 16 | 32 | 512 | 1024),
        /// <summary>
        /// Bits 29 and 30 lie well above bit 10 (1024), the highest bit the layouts above use, so
        /// they never overlap with them.
        /// </summary>
        FM_CH_LAYOUT_STEREO_DOWNMIX = ((1 << 29) | (1 << 30)),
    }
}
