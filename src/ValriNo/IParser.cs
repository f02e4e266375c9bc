using System;
using AlvaLin;

namespace ValriNo
{
    /// <summary>
    /// Turns a page address into its media info in the background; callers poll isCompleted after
    /// Open, then read Error and MediaInfo.
    /// </summary>
    public interface IParser
    {
        void Open();

        void Close();

        void Cancel();

        UInt32 Error { get; }

        bool isCompleted { get; }

        AbstractInfo MediaInfo { get; }
    }
}
