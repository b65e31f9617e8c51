using System;

namespace Emzi0767.MassMediaResizer6
{
    /// <summary>
    /// Names the resource keys of a RescaleFormat's name and description, and its output
    /// extension. Utilities.BuildFormatInfoCache reads one for each format and hands it out as that
    /// format's entry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RescaleFormatInfo : Attribute
    {
        /// <summary>
        /// Gets the format of this entry; set when the cache is built.
        /// </summary>
        public RescaleFormat Format { get; internal set; }

        public string Name { get; }

        /// <summary>
        /// Gets the output extension with its leading dot, or null to keep the source's.
        /// </summary>
        public string Extension { get; }

        public string Description { get; }

        public RescaleFormatInfo(string nameKey, string extension, string descriptionKey)
        {
            this.Name = Utilities.GetLocalizedString(nameKey);
            this.Extension = extension;
            this.Description = Utilities.GetLocalizedString(descriptionKey);
        }

        public override string ToString()
            => this.Name;
    }
}
