/*
 * COM interface of a decoded video frame: width and height in pixels, a per-channel line size read
 * through the LineSize indexer, and pixel data as a variant that DetectorHelper casts to a byte
 * array.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WelroTo
{
    [TypeIdentifier]
    [Guid("3BE67158-A1D3-46E0-A33A-0A8382256302")]
    [ComImport()]
    public interface IMediaDataVideo : IMediaData
    {
        int Width
        {
            [DispId(100)]
            get;
        }

        int Height
        {
            [DispId(101)]
            get;
        }

        [IndexerName("LineSize")]
        int this[[In] int iChannel]
        {
            [DispId(105)]
            get;
        }

        [DispId(107)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetSafeArray();
    }
}
