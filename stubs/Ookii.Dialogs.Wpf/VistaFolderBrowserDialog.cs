// Stand-in for Ookii.Dialogs.Wpf.VistaFolderBrowserDialog, which no registry here serves: it keeps
// the settings that OptionsWindow.Browse_Click makes and shows Windows Forms' own folder dialog.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// A folder browser dialog, shown through System.Windows.Forms.FolderBrowserDialog.
    /// </summary>
    public class VistaFolderBrowserDialog
    {
        public string Description { get; set; }

        /// <summary>
        /// Kept as the caller sets it; the framework's folder dialog always shows the description
        /// above the folder tree.
        /// </summary>
        public bool UseDescriptionForTitle { get; set; }

        public bool ShowNewFolderButton { get; set; }

        public string SelectedPath { get; set; }

        /// <summary>
        /// Shows the dialog; true only when the user chose a folder.
        /// </summary>
        public bool? ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = this.Description;
                dialog.ShowNewFolderButton = this.ShowNewFolderButton;
                dialog.SelectedPath = this.SelectedPath ?? "";

                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;

                this.SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
