using System.Linq;
using System.Windows.Forms;

namespace TagManager {
    /// <summary>
    /// The delegate to handle a status change in the TagManager
    /// </summary>
    public delegate void StatusEventHandler(object sender, StatusEventArgs e);

    /// <summary>
    /// The delegate to handle progress update outputs in the TagManager
    /// </summary>
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    /// <summary>
    /// The delegate to handle results from tag lookups
    /// </summary>
    public delegate void ResultEventHandler(object sender, ResultEventArgs e);

}
