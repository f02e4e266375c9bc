/*
 * COM interface of a transform queue whose Add takes one transform object; DetectorHelper adds a
 * rotate and then a resize transform to it.
 */
using System;
using System.Runtime.InteropServices;

namespace SelriRen
{
    [TypeIdentifier]
    [Guid("BC909471-C130-49DA-BBD6-AAD12F751B5A")]
    [ComImport()]
    public interface ITransformQueue : ITransformBase
    {
        [DispId(10)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] TransformBase pVal);
    }
}
