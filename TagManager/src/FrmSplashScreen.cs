/*
 * The splash window shown while the main window starts up: a plain borderless box in the middle
 * of the screen with the program name, its version and a loading note.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TagManager
{
    public class FrmSplashScreen : Form
    {
        public FrmSplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;
            Size = new Size(360, 140);

            Label title = new Label()
            {
                Text = Resource_Labels.Tag_Manager,
                Font = new Font(FontFamily.GenericSansSerif, 18, FontStyle.Bold),
                Dock = DockStyle.Top,
                Height = 60,
                TextAlign = ContentAlignment.BottomCenter
            };
            Label version = new Label()
            {
                Text = Resource_Labels.Version + Application.ProductVersion,
                Dock = DockStyle.Top,
                Height = 30,
                TextAlign = ContentAlignment.MiddleCenter
            };
            Label loading = new Label()
            {
                Text = Resource_Labels.Loading_ + "...",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.TopCenter
            };
            Controls.Add(loading);
            Controls.Add(version);
            Controls.Add(title);
        }
    }
}
