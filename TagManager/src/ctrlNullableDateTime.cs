/*
 * Date and time input of a parameter row. A parameter that may stay empty shows the picker's check
 * box, and an unchecked box means no value (ParameterUI reads ShowCheckBox and Checked).
 */
using System.Windows.Forms;

namespace TagManager
{
    public class ctrlNullableDateTime : DateTimePicker
    {
    }
}
