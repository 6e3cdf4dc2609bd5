/*
 * Event argument types for a status message, linear progress, and a single success or failure
 * result; each value is set in the constructor and is read-only afterwards.
 */
using System;

namespace TagManager
{
    /// <summary>
    /// Notifies status of an operation with a message
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public StatusEventArgs(string msg)
        {
            Message = msg;
        }
    }

    /// <summary>
    /// Notifies status of a multi-step operation that progresses linearly
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public int Total { get; private set; }
        public int Complete { get; private set; }
        /// <summary>
        /// Multiplies before dividing so integer truncation keeps precision: 1 of 3 gives 100 / 3 =
        /// 33, where dividing first would give 0.
        /// </summary>
        public int Percentage { get { return (100 * Complete / Total); } }

        public ProgressEventArgs(int complete, int total)
        {
            Total = total;
            Complete = complete;
        }
    }

    /// <summary>
    /// Used for transactions where a single success/fail status is returned
    /// </summary>
    public class ResultEventArgs : EventArgs
    {
        public bool Successful { get; private set; }
        public ResultEventArgs(bool success)
        {
            Successful = success;
        }
    }
}
