/*
 * Carries a single status message text in an event's arguments.
 */
using System;

namespace TagManager
{
    public class StatusEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public StatusEventArgs(string msg)
        {
            Message = msg;
        }
    }
}
