/*
 * Wraps a native glyph handle and reads its outline through functions imported from a native
 * library. Every public member first calls EnsureValid and then passes Handle to the matching
 * import. Destroy frees the handle through DestroyGlyphInfo when InternalBase disposes the object.
 * Callers read GetContourCount, then GetContourPointCount for each contour, then GetPoint for each
 * point index in that contour.
 */
using Pro.Common.Mathematics;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;

namespace Pro.Text
{
    #region Classes

    internal class GlyphInfo : InternalBase
    {
        #region Public Members

        #region Methods

        public int GetContourCount()
        {
            EnsureValid();
            return GetContourCount(Handle);
        }

        public int GetContourPointCount(int contourIndex)
        {
            EnsureValid();
            return GetContourPointCount(Handle, contourIndex);
        }

        /// <summary>
        /// Returns the point's own position and two further points, q0 and q1; Glyph uses q0 and q1
        /// as the Bezier control points of the segment that ends at position.
        /// </summary>
        public void GetPoint(int contourIndex, int pointIndex, out Vector2<double> position, out Vector2<double> q0, out Vector2<double> q1)
        {
            EnsureValid();

            // The locals start at zero because ref arguments must be definitely assigned before
            // the call; the native function writes the real values into them.
            var positionX = 0.0;
            var positionY = 0.0;
            var q0X = 0.0;
            var q0Y = 0.0;
            var q1X = 0.0;
            var q1Y = 0.0;

            GetPoint(Handle, contourIndex, pointIndex, ref positionX, ref positionY, ref q0X, ref q0Y, ref q1X, ref q1Y);

            position = new Vector2<double>(positionX, positionY);
            q0 = new Vector2<double>(q0X, q0Y);
            q1 = new Vector2<double>(q1X, q1Y);
        }

        #endregion

        #region Properties

        public double Baseline
        {
            get
            {
                EnsureValid();
                return GetBaseline(Handle);
            }
        }

        #endregion

        #endregion

        #region Internal Members

        #region Methods

        /// <summary>
        /// Takes ownership of the handle: disposing this object passes it to DestroyGlyphInfo
        /// unless it is zero.
        /// </summary>
        internal GlyphInfo(IntPtr handle) : base(handle) { }

        #endregion

        #endregion

        #region Private Members

        #region Methods

        protected override void Destroy()
        {
            DestroyGlyphInfo(Handle);
        }

        #endregion

        #region Imports

        private const string LibraryFileName = "PTW.dll";
        /// <summary>
        /// Each import's entry point is this prefix joined to the method name, so GetContourCount
        /// binds to GlyphInfo_GetContourCount.
        /// </summary>
        private const string ImportPrefix = "GlyphInfo_";

        [DllImport(LibraryFileName, EntryPoint = ImportPrefix + nameof(DestroyGlyphInfo), CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyGlyphInfo(IntPtr handle);

        [DllImport(LibraryFileName, EntryPoint = ImportPrefix + nameof(GetContourCount), CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetContourCount(IntPtr handle);

        [DllImport(LibraryFileName, EntryPoint = ImportPrefix + nameof(GetContourPointCount), CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetContourPointCount(IntPtr handle, int contourIndex);

        [DllImport(LibraryFileName, EntryPoint = ImportPrefix + nameof(GetPoint), CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetPoint(IntPtr handle, int contourIndex, int pointIndex, ref double pX, ref double pY, ref double q0X, ref double q0Y, ref double q1X, ref double q1Y);

        [DllImport(LibraryFileName, EntryPoint = ImportPrefix + nameof(GetBaseline), CallingConvention = CallingConvention.Cdecl)]
        private static extern double GetBaseline(IntPtr handle);

        #endregion

        #endregion
    }

    #endregion
}
