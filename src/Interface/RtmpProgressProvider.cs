/*
 * Keeps one table for the whole process that maps a stream to the progress last reported for it.
 * The key is the stream's hash code as a string. A null stream, or one never reported, reads as 0.
 */
using System.Collections.Generic;
using System.IO;

namespace Interface
{
    public static class RtmpProgressProvider
    {
        public static void SetProgress(Stream stream, double progress)
        {
            if (stream != null)
            {
                string key = stream.GetHashCode().ToString();

                // Each report overwrites the previous value for the same key.
                stream2progress[key] = progress;
            }
        }

        public static double GetProgress(Stream stream)
        {
            double progress = 0;
           
            if (stream != null) 
            {
                string key = stream.GetHashCode().ToString();

                if (true == stream2progress.ContainsKey(key))
                {
                    progress = stream2progress[key];
                }
            }

            return progress;
        }

        /// <summary>
        /// Shared by all callers; entries are only added or overwritten, never removed.
        /// </summary>
        private static Dictionary<string, double> stream2progress = new Dictionary<string, double>();
    }
}
