using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows;
using Ookii.Dialogs.Wpf;
using Size = System.Drawing.Size;


namespace Emzi0767.MassMediaResizer6 {
    /// <summary>
    ///     Interaction logic for OptionsWindow.xaml.
    /// </summary>
    public partial class OptionsWindow : INotifyPropertyChanged {
        /// <summary>
        ///     Gets or sets the rescaling modes.
        /// </summary>
        public IEnumerable<RescaleModeInfo> RescaleModes { get; set; }

        /// <summary>
        ///     Gets or sets the conversion formats.
        /// </summary>
        public IEnumerable<RescaleFormatInfo> ConversionFormats { get; set; }

        /// <summary>
        ///     Gets or sets the current rescale mode.
        /// </summary>
        public RescaleModeInfo CurrentRescaleMode {
            get => this._current_rescale_mode;
            set {
                this._current_rescale_mode = value;
                this.OnPropertyChanged(nameof(this.CurrentRescaleMode));
            }
        }

        /// <summary>
        ///     Gets or sets the current conversion format.
        /// </summary>
        public RescaleFormatInfo CurrentConversionFormat {
            get => this._current_conversion_format;
            set {
                this._current_conversion_format = value;
                this.OnPropertyChanged(nameof(this.CurrentConversionFormat));
            }
        }

        /// <summary>
        ///     Gets or sets the output directory.
        /// </summary>
        public DirectoryInfo OutputDirectory {
            get => this._output_dir;
            set {
                this._output_dir = value;
                // OutputDirectory and OutputPath share one field, so a change through either must
                // announce both.
                this.OnPropertyChanged(nameof(this.OutputDirectory), nameof(this.OutputPath));
            }
        }

        /// <summary>
        ///     Gets or sets the output directory path.
        /// </summary>
        public string OutputPath {
            // Returns null while no directory has been set.
            get => this._output_dir?.FullName;
            set {
                // The DirectoryInfo constructor throws for a null or empty path, so this setter
                // accepts only text that forms a path.
                this._output_dir = new DirectoryInfo(value);
                this.OnPropertyChanged(nameof(this.OutputDirectory), nameof(this.OutputPath));
            }
        }

        /// <summary>
        ///     Gets or sets the output name.
        /// </summary>
        public string OutputName {
            get => this._output_name;
            set {
                this._output_name = value;
                this.OnPropertyChanged(nameof(this.OutputName));
            }
        }

        /// <summary>
        ///     Gets or sets the target dimensions.
        /// </summary>
        public Size TargetSize {
            get => this._target_size;
            set {
                this._target_size = value;
                this.OnPropertyChanged(nameof(this.TargetSize), nameof(this.TargetWidth), nameof(this.TargetHeight));
            }
        }

        /// <summary>
        ///     Gets or sets the target width.
        /// </summary>
        public int TargetWidth {
            get => this._target_size.Width;
            set {
                // Size is a value type, so the whole struct is rebuilt with the height kept.
                // TargetSize is announced as well, so that bindings to it stay in step.
                this._target_size = new Size(value, this._target_size.Height);
                this.OnPropertyChanged(nameof(this.TargetSize), nameof(this.TargetWidth));
            }
        }

        /// <summary>
        ///     Gets or sets the target height.
        /// </summary>
        public int TargetHeight {
            get => this._target_size.Height;
            set {
                // The width is kept and only the height is replaced; TargetSize is announced
                // alongside.
                this._target_size = new Size(this._target_size.Width, value);
                this.OnPropertyChanged(nameof(this.TargetSize), nameof(this.TargetHeight));
            }
        }

        private RescaleModeInfo _current_rescale_mode;
        private RescaleFormatInfo _current_conversion_format;
        private DirectoryInfo _output_dir;
        private string _output_name;
        private Size _target_size;

        /// <summary>
        ///     Creates a new options window.
        /// </summary>
        public OptionsWindow() {
            this.InitializeComponent();
        }

        /// <summary>
        ///     Finishes initialization of window.
        /// </summary>
        public void FinishInitialisation() {
            // RescaleModes and ConversionFormats raise no change notification, and the bindings
            // first read them during InitializeComponent. After setting both collections, call
            // this so the combo boxes pick them up.
            this.OnPropertyChanged(nameof(this.RescaleModes), nameof(this.ConversionFormats));
        }

        private void Ok_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Closing is cancelled for every close route, the OK button and the title bar alike,
            // while a single combined PDF has no usable name. The dialog cannot be dismissed until
            // a non-blank name is entered or another format is chosen.
            if ((this.CurrentConversionFormat.Format == RescaleFormat.PdfSingle || this.CurrentConversionFormat.Format == RescaleFormat.PdfSingleMargins) && string.IsNullOrWhiteSpace(this.OutputName)) {
                e.Cancel = true;
                MessageBox.Show(this, Utilities.GetLocalizedString("OptionsWindowSingleText"), Utilities.GetLocalizedString("OptionsWindowSingleTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void Browse_Click(object sender, RoutedEventArgs e) {
            var dlg = new VistaFolderBrowserDialog();
            dlg.Description = Utilities.GetLocalizedString("OptionsWindowTargetDirDialogTitle");
            dlg.UseDescriptionForTitle = true;
            dlg.ShowNewFolderButton = true;

            // ShowDialog returns a nullable bool, and only true means a folder was chosen. A
            // cancelled dialog leaves the path as it was.
            if (dlg.ShowDialog() == true) {
                this.OutputPath = dlg.SelectedPath;
            }
        }

        /// <summary>
        ///     Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(params string[] props) {
            if (this.PropertyChanged != null)
                foreach (var prop in props)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
