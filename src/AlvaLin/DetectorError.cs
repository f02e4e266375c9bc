/*
 * Wraps a detector error code, based at 0x20, so a raw UInt32 can be assigned to it directly.
 */
using System;

namespace AlvaLin
{
    public class DetectorError
    {
        public const UInt32 Namespace = 0x00000020;

        public UInt32 m_error;

        public static implicit operator DetectorError(UInt32 code)
        {
            DetectorError err = new DetectorError();
            err.m_error = code;
            return err;
        }
    }
}
