using RBush;
using System;

namespace sortvectorentities
{
    internal partial class vPoint : ISpatialData,IComparable<vPoint>,IEquatable<vPoint>
    {
        private readonly Envelope _envelope;
        public vPoint(double minX, double minY, double maxX, double maxY)
        {
            _envelope = new Envelope(minX, minY, maxX, maxY);
        }

        public  bool Equals(vPoint other)
        {
            // Equality compares the envelopes with ==, so a null other throws instead of returning
            // false.
            return _envelope==other._envelope; 
        }
    }
}
