// Stand-in for Ookii.Dialogs.Wpf.VistaOpenFileDialog, which no registry here serves: it keeps the
// settings that MainWindow.AddFiles_Click makes and shows WPF's own open-file dialog with them.
namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// An open-file dialog, shown through Microsoft.Win32.OpenFileDialog.
    /// </summary>
    public class VistaOpenFileDialog
    {
        public bool CheckFileExists { get; set; }

        public bool CheckPathExists { get; set; }

        public bool DereferenceLinks { get; set; }

        public string Filter { get; set; }

        public int FilterIndex { get; set; }

        public bool Multiselect { get; set; }

        public string Title { get; set; }

        public bool ValidateNames { get; set; }

        /// <summary>
        /// The files the user chose; empty until ShowDialog returns true.
        /// </summary>
        public string[] FileNames { get; private set; } = new string[0];

        /// <summary>
        /// Shows the dialog; true only when the user chose files.
        /// </summary>
        public bool? ShowDialog()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                CheckFileExists = this.CheckFileExists,
                CheckPathExists = this.CheckPathExists,
                DereferenceLinks = this.DereferenceLinks,
                Filter = this.Filter,
                FilterIndex = this.FilterIndex,
                Multiselect = this.Multiselect,
                Title = this.Title,
                ValidateNames = this.ValidateNames
            };

            var result = dialog.ShowDialog();
            if (result == true)
                this.FileNames = dialog.FileNames;

            return result;
        }
    }
}
