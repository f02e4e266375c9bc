// Stand-in: declarations of the Windows COM media library's classes, for the build only. The
// library exists only on Windows and none of these can be created on Mono: creating one by CLSID
// aborts the process. Each declares only the members that this project calls. The library's own
// interface IDs are not known here, so a class that the code creates by CLSID is declared under
// that CLSID, and the other types under IDs made for this file.
using System.Runtime.InteropServices;

namespace PrineLinSourceLib
{
    /// <summary>
    /// Opens a media file and reports its tracks and their formats (CLSID 6F4CD50A-...).
    /// </summary>
    [ComImport(), Guid("6F4CD50A-D00D-4816-A908-652393DD3076"), TypeIdentifier]
    public interface MediaSourceFile
    {
        int Open([In, MarshalAs(UnmanagedType.BStr)] string fileName);
        void Close();
        long Duration { get; }
        int GetTrackCount([In] int trackTypeMask);
        void GetTrackIndex([In] int index, out int trackType, out int trackNumber);
        WelroTo.IFormatCodecBase GetTrackCodecFormat([In] int trackType, [In] int trackNumber);
        void SetTrackEnabled([In] int trackType, [In] int trackNumber, [In] int enabled);
        void SetTrackCompressed([In] int trackType, [In] int trackNumber, [In] int compressed);
    }
}

namespace PrineLinUtilsLib
{
    [ComImport(), Guid("87E4E71E-B87E-48E3-A1D0-3BED2AD18315"), TypeIdentifier]
    public interface ThumbnailSearch
    {
        void SetSource([In, MarshalAs(UnmanagedType.Interface)] PrineLinSourceLib.MediaSourceFile source);
        void Search();
        int Progress { get; }
        [return: MarshalAs(UnmanagedType.Interface)]
        object Read();
        void Close();
    }
}

namespace FMVideoConverterLib
{
    [ComImport(), Guid("CAEA756C-9CC5-4442-8AD9-821E6BA2476F"), TypeIdentifier]
    public interface FMMuxer
    {
        void SetFileFormat([In, MarshalAs(UnmanagedType.Interface)] WelroTo.FormatFile format);
        void SetTrackFormat([In] int trackType, [In] int trackNumber, [In, MarshalAs(UnmanagedType.Interface)] WelroTo.IFormatCodecBase codec);
        int Create([In, MarshalAs(UnmanagedType.BStr)] string fileName);
        void WritePacket([In, MarshalAs(UnmanagedType.Interface)] WelroTo.MediaDataPacket packet);
        void Close();
    }

    [ComImport(), Guid("6CAED971-B10E-47D8-BF97-98F029BE2ED5"), TypeIdentifier]
    public interface VideoConverter
    {
        void SetFileFormat([In, MarshalAs(UnmanagedType.Interface)] WelroTo.FormatFile format);
        void SetTrackFormat([In] int trackType, [In] int trackNumber, [In, MarshalAs(UnmanagedType.Interface)] WelroTo.IFormatCodecBase codec);
        void SetSource([In, MarshalAs(UnmanagedType.Interface)] PrineLinSourceLib.MediaSourceFile source);
        int Save([In, MarshalAs(UnmanagedType.BStr)] string fileName);
        int Progress { get; }
    }
}

namespace WelroTo
{
    [ComImport(), Guid("0D1E5A52-7C4B-4F0E-9A61-3B2F8E4C6D10"), TypeIdentifier]
    public interface IFormatBase
    {
        int Type { get; }
    }

    [ComImport(), Guid("0D1E5A52-7C4B-4F0E-9A61-3B2F8E4C6D11"), TypeIdentifier]
    public interface IMediaData
    {
    }

    [ComImport(), Guid("EAE6BDD0-FCFC-43AC-8D71-C80EF67CA956"), TypeIdentifier]
    public interface FormatFile : IFormatBase
    {
        string FormatBSTR { get; [param: In] set; }
    }

    [ComImport(), Guid("B9B2C56E-0BFF-41AD-9949-90D26A1A9332"), TypeIdentifier]
    public interface MediaDataPacket : IMediaData
    {
        void PutPacketData([In, MarshalAs(UnmanagedType.Struct)] object data);
        long Time { get; [param: In] set; }
        long Duration { get; [param: In] set; }
        int Flags { get; [param: In] set; }
        int TrackID { get; [param: In] set; }
    }

    [ComImport(), Guid("0D1E5A52-7C4B-4F0E-9A61-3B2F8E4C6D12"), TypeIdentifier]
    public interface FormatCodecAudio : IFormatCodecBase
    {
        int Bitrate { get; }
        int ChannelLayout { get; }
        int Channels { get; }
        string CodecBSTR { get; }
        int CodecID { get; }
        int CodecTag { get; }
        int FrameSize { get; }
        string Language { get; }
        int SampleFormat { get; }
        int SampleRate { get; }
    }

    [ComImport(), Guid("0D1E5A52-7C4B-4F0E-9A61-3B2F8E4C6D13"), TypeIdentifier]
    public interface FormatCodecVideo : IFormatCodecBase
    {
        int AspectX { get; }
        int AspectY { get; }
        int Bitrate { get; }
        string CodecBSTR { get; }
        int CodecID { get; }
        int CodecTag { get; }
        int FrameAspectX { get; }
        int FrameAspectY { get; }
        double FrameRate { get; }
        int Height { get; }
        int PassCount { get; }
        int PixelFormat { get; }
        int TimeBaseDen { get; }
        int TimeBaseNum { get; }
        int Width { get; }
    }

    public enum AVPixelFormat
    {
        AV_PIX_FMT_BGR24 = 3,
    }
}

namespace SelriRen
{
    [ComImport(), Guid("0D1E5A52-7C4B-4F0E-9A61-3B2F8E4C6D14"), TypeIdentifier]
    public interface ITransformBase
    {
        void PutData([In, MarshalAs(UnmanagedType.Interface)] WelroTo.IMediaData data);
        [return: MarshalAs(UnmanagedType.Interface)]
        object GetData();
    }

    [ComImport(), Guid("0D1E5A52-7C4B-4F0E-9A61-3B2F8E4C6D15"), TypeIdentifier]
    public interface TransformBase : ITransformBase
    {
    }

    [ComImport(), Guid("85F0EA6F-22D4-432D-BC94-BC87C1E9B240"), TypeIdentifier]
    public interface TransformResize : TransformBase
    {
        void SetPadColor([In] int red, [In] int green, [In] int blue);
        void SetCrop([In] int mode, [In] int left, [In] int top, [In] int right, [In] int bottom);
        int PixelFormat { get; [param: In] set; }
    }

    [ComImport(), Guid("94638B2E-7E6A-4BE8-96D0-0C9666043E80"), TypeIdentifier]
    public interface TransformRotate : TransformBase
    {
    }

    [ComImport(), Guid("6B17FC28-1C8A-461A-9BD9-781F46F23C80"), TypeIdentifier]
    public interface TransformQueue : ITransformQueue
    {
    }
}
