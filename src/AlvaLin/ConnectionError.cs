/*
 * Network failure codes sit in a block based at 128, and a class wraps them that converts
 * implicitly to and from a UInt32. Two static mappers turn a WebException status or a
 * SocketException error code into one of these codes. Any status they do not list gives
 * UnknownError. Callers can store plain UInt32 values and still assign or pass them where a
 * ConnectionError is expected.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace AlvaLin
{
    public class ConnectionError
    {
        /// <summary>
        /// Each code is this base plus an offset, so ConnectFailure is 129 and ProxyError is 142.
        /// </summary>
        public const UInt32 Namespace = 128;

        public const UInt32 ConnectFailure             = Namespace + 1;   
        public const UInt32 Timeout                    = Namespace + 2;   
        public const UInt32 ProxyNameResolutionFailure = Namespace + 3;   
        public const UInt32 UnknownError               = Namespace + 4;   
        public const UInt32 NameResolutionFailure      = Namespace + 5;   
        public const UInt32 NetworkDown                = Namespace + 6;
        public const UInt32 NetworkUnreachable         = Namespace + 7;   
        public const UInt32 ConnectionReset            = Namespace + 8;   
        public const UInt32 ConnectionRefused          = Namespace + 9;   
        public const UInt32 HostDown                   = Namespace + 10;   
        public const UInt32 HostUnreachable            = Namespace + 11;   
        public const UInt32 ProtocolError              = Namespace + 12;   
        public const UInt32 RtmpError                  = Namespace + 13;

        public const UInt32 ProxyError = Namespace + 14;

        /// <summary>
        /// The wrapped code, set only through the implicit conversion from UInt32.
        /// </summary>
        UInt32 m_code;

        public static implicit operator ConnectionError(UInt32 code)
        {
            ConnectionError err = new ConnectionError();
            err.m_code = code;
            return err;
        }

        /// <summary>
        /// Reads the wrapped code; converting a null ConnectionError throws NullReferenceException.
        /// </summary>
        public static implicit operator UInt32(ConnectionError pCode)
        {
            return pCode.m_code;
        }

        /// <summary>
        /// Only five WebExceptionStatus values are mapped; ProtocolError is the status for a server
        /// reply with an HTTP error code, and every other status becomes UnknownError.
        /// </summary>
        public static UInt32 FromWebException(WebException ex)
        {
            UInt32 error = UnknownError;
            if (ex.Status == WebExceptionStatus.ConnectFailure)
            {
                error = ConnectFailure;
            }
            else if (ex.Status == WebExceptionStatus.Timeout)
            {
                error = Timeout;
            }
            else if (ex.Status == WebExceptionStatus.ProxyNameResolutionFailure)
            {
                error = ProxyNameResolutionFailure;
            }
            else if (ex.Status == WebExceptionStatus.NameResolutionFailure)
            {
                error = NameResolutionFailure;
            }
            else if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                error = ProtocolError;
            }
            return error;
        }

        /// <summary>
        /// SocketError.HostNotFound maps to NameResolutionFailure, the same code the web mapper
        /// gives a failed DNS lookup, so both exception kinds report it the same way. Unlisted
        /// socket errors give UnknownError, and neither mapper ever produces RtmpError or
        /// ProxyError.
        /// </summary>
        public static UInt32 FromSocketException(SocketException ex)
        {
            UInt32 error = UnknownError;
            if (ex.SocketErrorCode == SocketError.NetworkDown)
            {
                error = NetworkDown;
            }
            else if (ex.SocketErrorCode == SocketError.NetworkUnreachable)
            {
                error = NetworkUnreachable;
            }
            else if (ex.SocketErrorCode == SocketError.ConnectionReset)
            {
                error = ConnectionReset;
            }
            else if (ex.SocketErrorCode == SocketError.ConnectionRefused)
            {
                error = ConnectionRefused;
            }
            else if (ex.SocketErrorCode == SocketError.HostDown)
            {
                error = HostDown;
            }
            else if (ex.SocketErrorCode == SocketError.HostUnreachable)
            {
                error = HostUnreachable;
            }
            else if (ex.SocketErrorCode == SocketError.HostNotFound)
            {
                error = NameResolutionFailure;
            }
            return error;
        }
    }
}
