using RBush;
using System;

namespace sortvectorentities
{
    internal partial class vPoint : ISpatialData,IComparable<vPoint>,IEquatable<vPoint>
    {
        private readonly Envelope _envelope;
        // The key of the segment that this point ends (Program.orderLineSegments).
        public int key;
        public vPoint(double minX, double minY, double maxX, double maxY)
        {
            _envelope = new Envelope(minX, minY, maxX, maxY);
        }

        public ref readonly Envelope Envelope => ref _envelope;

        /// <summary>
        /// Orders by the envelope: MinX, then MinY, MaxX and MaxY.
        /// </summary>
        public int CompareTo(vPoint other)
        {
            return (_envelope.MinX, _envelope.MinY, _envelope.MaxX, _envelope.MaxY).CompareTo((other._envelope.MinX, other._envelope.MinY, other._envelope.MaxX, other._envelope.MaxY));
        }

        public  bool Equals(vPoint other)
        {
            // Equality compares the envelopes with ==, so a null other throws instead of returning
            // false.
            return _envelope==other._envelope; 
        }
    }
}
