/*
 * Holds the main window's list of images, its rescale settings and the two background threads that
 * work on them. Paths from the command line, the open-file dialog or a file drop are filtered to
 * existing image files, wrapped as RescaleItem objects, added to Items and queued for a processing
 * thread that calls Prepare on each one. Start snapshots the list and the settings into a
 * RescaleData and hands it to a rescale thread. That thread waits for preparation to finish,
 * writes images or PDF files, and reports removals, progress and the UI lock back through the
 * Dispatcher. Progress, EnableUI and Items raise PropertyChanged for bindings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Ookii.Dialogs.Wpf;

namespace Emzi0767.MassMediaResizer6
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// These are compared against the lowercased FileInfo.Extension, so each entry must be
        /// lowercase and include its leading dot.
        /// </summary>
        private static string[] LegalExtensions { get; } = new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tiff", ".tif" };

        private double _progress;
        private bool _enable;
        private ObservableCollection<RescaleItem> _items;

        /// <summary>
        /// Each thread field is null while no such thread runs. Callers check _processThread for
        /// null before starting another one.
        /// </summary>
        private Thread _rescaleThread;
        private Thread _processThread;
        /// <summary>
        /// The UI thread enqueues new items and the processing thread dequeues them, which is why a
        /// concurrent queue is used.
        /// </summary>
        private readonly ConcurrentQueue<RescaleItem> _processQueue;

        private readonly IEnumerable<RescaleModeInfo> _rescaleModes;
        private RescaleModeInfo _currentRescaleMode;

        private readonly IEnumerable<RescaleFormatInfo> _conversionFormats;
        private RescaleFormatInfo _currentConversionFormat;

        /// <summary>
        /// These are the current output settings. Settings_Click edits them through OptionsWindow,
        /// and Start_Click copies them into RescaleData, so a running rescale works on that
        /// snapshot.
        /// </summary>
        private DirectoryInfo _outputDir;
        private string _outputName;
        private System.Drawing.Size _targetSize;

        /// <summary>
        /// Drag state for the reorder handlers: the floating adorner, the mouse-down point in
        /// window coordinates, and the Stopwatch timestamp of the last auto-scroll check.
        /// </summary>
        private RescaleItemAdorner _dragAdorner;
        private System.Windows.Point _dragOriginPoint;
        private long _lastScroll;

        /// <summary>
        /// A percentage from 0 to 100. The rescale thread sets it through UpdateProgress as count /
        /// total * 100 and resets it to 0 between passes and after them.
        /// </summary>
        public double Progress
        {
            get { return this._progress; }
            private set { this._progress = value; this.OnPropertyChanged("Progress"); }
        }

        /// <summary>
        /// False while a rescale runs, and Window_Drop ignores drops during that time.
        /// </summary>
        public bool EnableUI
        {
            get { return this._enable; }
            private set { this._enable = value; this.OnPropertyChanged("EnableUI"); }
        }

        public ObservableCollection<RescaleItem> Items
        {
            get { return this._items; }
            private set { this._items = value; this.OnPropertyChanged("Items"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MainWindow()
        {
            // Starts the scroll throttle's clock, so the first check in GiveFeedback measures from
            // window creation.
            this._lastScroll = Stopwatch.GetTimestamp();

            this._progress = 0.0;
            this._enable = true;

            this._items = new ObservableCollection<RescaleItem>();

            this._processQueue = new ConcurrentQueue<RescaleItem>(); 

            // The defaults are the Width mode, the Original format and a 1024 by 768 target size.
            this._rescaleModes = Utilities.BuildModeInfoCache().ToList();
            this._currentRescaleMode = this._rescaleModes.First(xm => xm.Mode == RescaleMode.Width);

            this._conversionFormats = Utilities.BuildFormatInfoCache().ToList();
            this._currentConversionFormat = this._conversionFormats.First(xf => xf.Format == RescaleFormat.Original);

            this._outputDir = Utilities.GetDefaultOutputDirectory();
            this._outputName = "";
            this._targetSize = new System.Drawing.Size(1024, 768);

            // The first element is the program path. FilterFiles keeps only existing files with an
            // image extension, so opening the program with images queues them at once.
            var initfiles = Environment.GetCommandLineArgs();
            if (initfiles != null)
            {
                foreach (var initfile in this.FilterFiles(initfiles))
                {
                    this._processQueue.Enqueue(initfile);
                    this.Items.Add(initfile);
                }

                if (this.Items.Count > 0 && this._processThread == null)
                    this.BeginProcessing();
            }

            this.InitializeComponent();
        }

        /// <summary>
        /// Files picked in the dialog follow the same path as dropped files: they are filtered,
        /// queued for preparation and listed.
        /// </summary>
        private void AddFiles_Click(object sender, RoutedEventArgs e)
        {
            var vofd = new VistaOpenFileDialog
            {
                CheckFileExists = true,
                CheckPathExists = true,
                DereferenceLinks = true,
                Filter = Utilities.GetLocalizedString("OpenFileFilter"),
                FilterIndex = 6,
                Multiselect = true,
                Title = Utilities.GetLocalizedString("OpenFileTitle"),
                ValidateNames = true
            };

            if (vofd.ShowDialog() == true)
            {
                var files = vofd.FileNames;
                foreach (var file in this.FilterFiles(files))
                {
                    this._processQueue.Enqueue(file);
                    this.Items.Add(file);
                }

                // A running processing thread keeps dequeuing until the queue is empty, so a new
                // thread is started only when none exists.
                if (this.Items.Count > 0 && this._processThread == null)
                    this.BeginProcessing();
            }
        }

        /// <summary>
        /// When nothing is checked, the user is offered to clear the whole list; otherwise only the
        /// checked items are removed.
        /// </summary>
        private void RemoveSelected_Click(object sender, RoutedEventArgs e)
        {
            var items = this.Items.Where(xi => xi.IsChecked);
            if (!items.Any())
            {
                var rr = MessageBox.Show
                (
                    this,
                    Utilities.GetLocalizedString("MainWindowDialogRemoveAll"),
                    Utilities.GetLocalizedString("MainWindowDialogRemoveTitle"),
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question
                );

                if (rr == MessageBoxResult.OK)
                    this.Items.Clear();
            }
            else
            {
                var rr = MessageBox.Show
                (
                    this,
                    Utilities.GetLocalizedString("MainWindowDialogRemoveSelected"),
                    Utilities.GetLocalizedString("MainWindowDialogRemoveTitle"),
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Question
                );

                if (rr == MessageBoxResult.OK)
                    foreach (var item in items.ToList())
                        this.Items.Remove(item);
            }
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            var opw = new OptionsWindow
            {
                Owner = this,
                RescaleModes = this._rescaleModes,
                CurrentRescaleMode = this._currentRescaleMode,
                ConversionFormats = this._conversionFormats,
                CurrentConversionFormat = this._currentConversionFormat,
                OutputDirectory = this._outputDir,
                OutputName = this._outputName,
                TargetSize = this._targetSize
            };

            // FinishInitialisation runs after all properties are set and before the dialog shows.
            // The values are read back unconditionally, however the dialog closed.
            opw.FinishInitialisation();

            opw.ShowDialog();

            this._currentRescaleMode = opw.CurrentRescaleMode;
            this._currentConversionFormat = opw.CurrentConversionFormat;
            this._outputDir = opw.OutputDirectory;
            this._outputName = opw.OutputName;
            this._targetSize = opw.TargetSize;
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            if (this._items.Count <= 0)
            {
                MessageBox.Show
                (
                    this,
                    Utilities.GetLocalizedString("MainWindowDialogNoItemsText"),
                    Utilities.GetLocalizedString("MainWindowDialogNoItemsTitle"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation
                );
                return;
            }

            // Creates the output directory if it is missing, so the conflict check and the later
            // writes find it.
            if (!this._outputDir.Exists)
                Directory.CreateDirectory(this._outputDir.FullName);
            // This check runs only when a custom name is set. GetFiles with name + "*" matches any
            // file whose name starts with that name, so "trip" matches "trip_001.png" left by an
            // earlier run, and the user may cancel.
            if (!string.IsNullOrWhiteSpace(this._outputName) && this._outputDir.GetFiles(this._outputName + "*").Count() > 0)
            {
                var rr = MessageBox.Show
                (
                   this,
                   Utilities.GetLocalizedString("MainWindowDialogConflictsText"),
                   Utilities.GetLocalizedString("MainWindowDialogConflictsTitle"),
                   MessageBoxButton.OKCancel,
                   MessageBoxImage.Exclamation
                );
                if (rr == MessageBoxResult.Cancel)
                    return;
            }

            // The final confirmation defaults to No.
            if (MessageBox.Show
                (
                    this,
                    Utilities.GetLocalizedString("MainWindowDialogConfirmGoText"),
                    Utilities.GetLocalizedString("MainWindowDialogConfirmGoTitle"),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No
                ) == MessageBoxResult.No)
                return;

            this.LockUI(true);

            // Items is copied into a new list, so the rescale thread iterates a fixed snapshot
            // while entries are removed from Items on the UI thread.
            var data = new RescaleData
            {
                Items = new List<RescaleItem>(this.Items),
                FormatInfo = this._currentConversionFormat,
                ModeInfo = this._currentRescaleMode,
                TargetDirectory = this._outputDir,
                OutputName = this._outputName,
                TargetSize = this._targetSize,
                Lock = new ManualResetEvent(false)
            };

            this.BeginRescale(data);
        }

        /// <summary>
        /// Drops are accepted only while the UI is enabled, and only as file paths.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (!this.EnableUI)
                return;

            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
                return;

            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            foreach (var file in this.FilterFiles(files))
            {
                this._processQueue.Enqueue(file);
                this.Items.Add(file);
            }

            if (this.Items.Count > 0 && this._processThread == null)
                this.BeginProcessing();
        }

        /// <summary>
        /// A lazy iterator: each enumeration builds new RescaleItem objects, and each caller
        /// enumerates it once. Paths that FileInfo rejects are skipped. For example, "Photo.JPG"
        /// passes as ".jpg", while "notes.txt" or a missing file yields nothing.
        /// </summary>
        private IEnumerable<RescaleItem> FilterFiles(IEnumerable<string> files)
        {
            foreach (var xf in files)
            {
                FileInfo fi = null;
                try
                {
                    fi = new FileInfo(xf);
                }
                catch
                {
                    continue;
                }

                if (fi.Exists && LegalExtensions.Contains(fi.Extension.ToLower()))
                    yield return new RescaleItem(fi, this.Dispatcher);
            }
        }

        private void BeginProcessing()
        {
            // The field is assigned before Start, so it is non-null when callers on the UI thread
            // check it again.
            this._processThread = new Thread(o =>
            {
                this.ProcessAll();
            });

            this._processThread.SetApartmentState(ApartmentState.STA);
            this._processThread.Name = "MMR6 Processing Thread";
            this._processThread.Start();
        }

        private void ProcessAll()
        {
            // Items queued while this loop runs are taken as well, and the loop ends only when it
            // finds the queue empty.
            while (this._processQueue.TryDequeue(out var item))
                item.Prepare();

            this._processThread = null;
            // Files added after the loop ended saw this thread still set and started none, so the
            // UI thread starts one for them.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (this._processThread == null && !this._processQueue.IsEmpty)
                    this.BeginProcessing();
            }));
        }

        private void BeginRescale(RescaleData data)
        {
            // The data travels through Thread.Start(object) and is cast back inside the thread.
            this._rescaleThread = new Thread(o =>
            {
                this.RescaleAll(o as RescaleData);
            });
            this._rescaleThread.SetApartmentState(ApartmentState.STA);
            this._rescaleThread.Name = "MMR6 Rescale Thread";
            this._rescaleThread.Start(data);
        }

        private void RescaleAll(RescaleData data)
        {
            // Waits for any running preparation, so every queued item has been prepared before
            // Rescale is called.
            this._processThread?.Join();

            var format = data.FormatInfo.Format;
            // The PDF-single formats collect all items into one document after this loop. Every
            // other format writes one file per item inside it.
            var hasDocument = format == RescaleFormat.PdfSingle || format == RescaleFormat.PdfSingleMargins;

            var total = data.Items.Count();
            var count = 1;
            // This is the number of digits the counter needs: 7 items give log10 = 0.85, so 1
            // digit; 120 items give 2.08, so 3 digits and the format "000".
            var digitCount = (int)Math.Log10(total) + 1;
            var numberFormat = new string('0', digitCount);
            var compNames = !string.IsNullOrWhiteSpace(data.OutputName);
            // For example, OutputName "trip" with 120 items gives "trip_{0:000}{1}", so item 7
            // with extension ".png" becomes "trip_007.png".
            var outputNameFormat = data.OutputName.Trim() + "_{0:" + numberFormat + "}{1}";

            foreach (var item in data.Items)
            {
                item.Rescale(data.TargetSize, data.ModeInfo.Mode);

                if (!hasDocument)
                {
                    string outPath = data.TargetDirectory.FullName, outFile;
                    if (compNames)
                    {
                        // A null format extension keeps the source's own extension, lowercased.
                        outFile = string.Format(outputNameFormat, count, data.FormatInfo.Extension ?? item.OriginalFile.Extension.ToLower());
                        outPath = Path.Combine(outPath, outFile);
                    }
                    else
                    {
                        // Without a custom name the source's base name is kept, so "IMG_01.JPG"
                        // with a null format extension becomes "IMG_01.jpg".
                        outFile = Path.GetFileNameWithoutExtension(item.OriginalFile.Name);
                        outFile = outFile + (data.FormatInfo.Extension ?? item.OriginalFile.Extension.ToLower());
                        outPath = Path.Combine(outPath, outFile);
                    }

                    // always save jpegs as jpegs, since jpeg is always selected if converting from it, and it's only
                    // one case, so can safely check it here
                    var fmt = Utilities.GetFormat(item, data.FormatInfo);
                    // A null format sends the item to the per-file PDF branch below.
                    if (fmt != null)
                    {
                        // JPEG output, whether chosen directly or kept from a JPEG source under
                        // Original, is saved with JpegCodec and the JpegHQ encoder parameters.
                        if (!(data.FormatInfo.Format == RescaleFormat.Jpeg || (data.FormatInfo.Format == RescaleFormat.Original && item.SourceFormat == RescaleFormat.Jpeg)))
                            item.RescaledBitmap.Save(outPath, fmt);
                        else
                            item.RescaledBitmap.Save(outPath, Utilities.JpegCodec, Utilities.JpegHQ);
                    }
                    else
                    {
                        Document.RescaleDocumentBase doc = null;
                        // The two per-file PDF formats differ only in the value passed to the
                        // constructor, 0 or 2.5f.
                        switch (data.FormatInfo.Format)
                        {
                            case RescaleFormat.PdfPerFile:
                                doc = new Document.RescalePdfDocument(0);
                                break;

                            case RescaleFormat.PdfPerFileMargins:
                                doc = new Document.RescalePdfDocument(2.5f);
                                break;
                        }

                        doc.AddImage(item.RescaledBitmap, item.Name);

                        // File.Create replaces any file already at outPath.
                        using (var fs = File.Create(outPath))
                            doc.Save(fs);

                        doc.Dispose();
                    }

                    // Invoke waits until the UI thread has removed the item, and only then is the
                    // item disposed here.
                    this.Dispatcher.Invoke(new Action<RescaleItem>(this.RemoveItem), item);
                    item.Dispose();
                }

                // count is used and then incremented, so 4 items report 25, 50, 75 and 100.
                this.Dispatcher.Invoke(new Action<double>(this.UpdateProgress), (count++ / (double)total) * 100.0);
            }

            this.Dispatcher.Invoke(new Action<double>(this.UpdateProgress), 0.0);

            // For single-document output, the first pass only rescaled the items and left them
            // undisposed, because their bitmaps are added here. After saving, a third pass removes
            // and disposes them. Each pass reports its own progress from 0 to 100.
            if (hasDocument)
            {
                count = 1;

                Document.RescaleDocumentBase doc = null;
                switch (data.FormatInfo.Format)
                {
                    case RescaleFormat.PdfSingle:
                        doc = new Document.RescalePdfDocument(0);
                        break;

                    case RescaleFormat.PdfSingleMargins:
                        doc = new Document.RescalePdfDocument(2.5f);
                        break;
                }

                foreach (var item in data.Items)
                {
                    var img = item.RescaledBitmap;
                    var name = item.Name;

                    doc.AddImage(img, name);

                    this.Dispatcher.Invoke(new Action<double>(this.UpdateProgress), (count++ / (double)total) * 100.0);
                }

                // The single document is named from the untrimmed output name plus the format
                // extension, with no counter.
                var oname = data.OutputName + data.FormatInfo.Extension;
                using (var fs = File.Create(Path.Combine(data.TargetDirectory.FullName, oname)))
                    doc.Save(fs);

                count = 1;
                foreach (var item in data.Items)
                {
                    this.Dispatcher.Invoke(new Action<RescaleItem>(this.RemoveItem), item);
                    item.Dispose();

                    this.Dispatcher.Invoke(new Action<double>(this.UpdateProgress), (count++ / (double)total) * 100.0);
                }

                doc.Dispose();
            }

            this.Dispatcher.Invoke(new Action<double>(this.UpdateProgress), 0.0);

            this._rescaleThread = null;
            // Signals the snapshot's event once all output has been written.
            data.Lock.Set();

            this.Dispatcher.Invoke(new Action<double>(this.UpdateProgress), 0.0);
            // Re-enables the UI on the UI thread before the output folder is opened.
            this.Dispatcher.Invoke(new Action<bool>(this.LockUI), false);

            // The path is quoted so that spaces do not split it into several arguments for
            // Explorer.
            Process.Start("explorer", "\"" + this._outputDir.FullName + "\"");
        }

        /// <summary>
        /// Raises one PropertyChanged event per name, and does nothing when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(params string[] props)
        {
            if (this.PropertyChanged != null)
            {
                foreach (var prop in props)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// UpdateProgress and LockUI each take a single argument, so the rescale thread can wrap
        /// them in Action&lt;T&gt; for Dispatcher.Invoke. LockUI(true) clears EnableUI.
        /// </summary>
        private void UpdateProgress(double progress)
        {
            this.Progress = progress;
        }

        private void LockUI(bool lockui)
        {
            this.EnableUI = !lockui;
        }

        private void ForceRefresh(Control control, DependencyProperty property)
        {
            // Pushes the bound source value back into the control's property.
            control.GetBindingExpression(property).UpdateTarget();
        }

        private void RemoveItem(RescaleItem item)
        {
            // Items is changed only on the UI thread, and the rescale thread reaches this method
            // through Dispatcher.Invoke.
            this.Items.Remove(item);
        }
    }
}
