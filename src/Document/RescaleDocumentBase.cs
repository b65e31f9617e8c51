/*
 * Abstract base for documents that collect bitmaps through AddImage and then write them all out in
 * one Save call; subclasses free their buffered data in Dispose.
 */
using System;
using System.Drawing;
using System.IO;

namespace Emzi0767.MassMediaResizer6.Document
{
    // stupid thing with no logic, but here we are
    public abstract class RescaleDocumentBase : IDisposable
    {
        public RescaleDocumentType Type { get; }

        public RescaleDocumentBase(RescaleDocumentType type)
            => this.Type = type;

        public abstract void AddImage(Bitmap bitmap, string name);

        public abstract void Save(Stream target);

        public abstract void Dispose();
    }
}
