using System.Drawing;
using System.Windows.Forms;

namespace jalbeNix
{
    /// <summary>
    /// The base of the app's windows: a dark, centred form, on which the forms' light labels show.
    /// </summary>
    public class TemplateForm : Form
    {
        public TemplateForm()
        {
            BackColor = Color.FromArgb(45, 45, 48);
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
