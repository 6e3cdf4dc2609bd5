/*
 * Contract for a control exposing label text, a string value, bold and error flags, and a
 * ValueChanged event.
 */
using System;

namespace TagManager
{
    public interface IVariableControl
    {
        string Text
        {
            get;
            set;
        }
        string Value
        {
            get;
            set;
        }

        bool Bold
        {
            get;
            set;
        }

        bool Error
        {
            get;
            set;
        }
        event EventHandler ValueChanged;
    }
}
