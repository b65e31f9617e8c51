using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;

namespace Emzi0767.MassMediaResizer6
{
    /// <summary>
    /// What Start_Click hands to the rescale thread: the items and the settings of one run.
    /// </summary>
    public sealed class RescaleData
    {
        public List<RescaleItem> Items { get; set; }

        public RescaleFormatInfo FormatInfo { get; set; }

        public RescaleModeInfo ModeInfo { get; set; }

        public DirectoryInfo TargetDirectory { get; set; }

        public string OutputName { get; set; }

        public Size TargetSize { get; set; }

        /// <summary>
        /// Set by the rescale thread when the run is over.
        /// </summary>
        public ManualResetEvent Lock { get; set; }
    }
}
