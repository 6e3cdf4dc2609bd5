/*
 * Turns an existing Button into an on/off toggle: each click flips a bool, the button turns green
 * for on and red-orange for off, and ValueChanged is raised.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TagManager
{
    /// <summary>
    /// A two-state button
    /// </summary>
    class BooleanButton
    {
        Button b;
        bool v;
        public BooleanButton(Button btn, bool on = false)
        {
            b = btn;
            v = on;
            b.BackColor = v ? Color.LawnGreen : Color.Tomato;
            b.FlatStyle = FlatStyle.Flat;
            b.Click += b_Click;
        }

        private void b_Click(object sender, EventArgs e)
        {
            // A click goes through the Value setter, so the colour and the event stay in step.
            Value = !Value;
        }

        public bool Value
        {
            get
            {
                return v;
            }
            set
            {
                // Assigning the current value does nothing, so ValueChanged fires only on a real
                // change.
                if (value == v) return;
                v = value;
                b.BackColor = v ? Color.LawnGreen : Color.Tomato;
                if (ValueChanged != null) ValueChanged(this, new EventArgs());
            }
        }

        public event EventHandler ValueChanged;
    }
}
