/*
 * Defines a load/unload contract for forms.
 */
using System.Windows.Forms;

namespace TagManager
{
    interface ITagManagerForm
    {
        void Loaded();
        bool Unload();
    }
}
