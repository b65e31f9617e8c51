using System;

namespace Emzi0767.MassMediaResizer6
{
    /// <summary>
    /// Names the resource keys of a RescaleMode's name and description. Utilities.BuildModeInfoCache
    /// reads one for each mode and hands it out as that mode's entry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RescaleModeInfo : Attribute
    {
        /// <summary>
        /// Gets the mode of this entry; set when the cache is built.
        /// </summary>
        public RescaleMode Mode { get; internal set; }

        public string Name { get; }

        public string Description { get; }

        public RescaleModeInfo(string nameKey, string descriptionKey)
        {
            this.Name = Utilities.GetLocalizedString(nameKey);
            this.Description = Utilities.GetLocalizedString(descriptionKey);
        }

        public override string ToString()
            => this.Name;
    }
}
