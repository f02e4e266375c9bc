using System;

namespace AlvaLin
{
    /// <summary>
    /// Probes the links of one video; callers poll isCompleted after Open.
    /// </summary>
    public interface IDetector
    {
        bool Open(SingleVideoInfo info, DetectMode level);

        bool isCompleted { get; }

        UInt32 Error { get; }
    }
}
