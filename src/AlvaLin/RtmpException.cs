/*
 * An IOException that also carries an output string, read back through RtmpDumpOutput and set once
 * by a constructor. Only the two-string constructor fills it in; the other two leave it empty.
 */
using System.IO;

namespace AlvaLin
{
    public class RtmpException : IOException
    {
        private string _rtmpDumpOutput;

        #region constructors

        public RtmpException()
        {
            _rtmpDumpOutput = "";
        }

        public RtmpException(string message)
            : base(message)
        {
            _rtmpDumpOutput = "";
        }

        public RtmpException(string message, string rtmpDumpOutput)
            : base(message)
        {
            // A null argument is stored as it is.
            _rtmpDumpOutput = rtmpDumpOutput;
        }
        #endregion

        public string RtmpDumpOutput
        {
            get
            {
                return _rtmpDumpOutput;
            }
        }
    }
}
