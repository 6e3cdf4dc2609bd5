/*
 * Checks that the virtual keyboard control, hosted in a form, types a comma-separated read as text
 * joined by the separator picked in its list. The combo box and text box are found by name
 * anywhere in the control's tree.
 */
using System.Windows.Forms;
using TagManager;
using Xunit;

namespace TagManager.Tests
{
    public class ReaderUiTests
    {
        [Fact]
        public void VirtualKeyboard_types_a_read_with_the_chosen_separator()
        {
            using (Form host = new Form())
            {
                CtrlVirtualKeyboard vk = new CtrlVirtualKeyboard();
                host.Controls.Add(vk);
                ComboBox separator = (ComboBox)vk.Controls.Find("listSeparator", true)[0];
                TextBox typed = (TextBox)vk.Controls.Find("txtTagRead", true)[0];

                separator.SelectedIndex = 1; // tab
                vk.device_IdReceived("982 000123456789,F1,F2");

                Assert.Equal("982 000123456789\tF1\tF2", typed.Text);
            }
        }
    }
}
