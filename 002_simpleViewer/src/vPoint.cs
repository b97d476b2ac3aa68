using RBush;
using System;

namespace simpleViewer
{
    partial class vPoint : ISpatialData, IComparable<vPoint>, IEquatable<vPoint>
    {
        private readonly Envelope _envelope;
        public vPoint(double minX, double minY, double maxX, double maxY)
        {
            _envelope = new Envelope(minX, minY, maxX, maxY);
        }

        public bool Equals(vPoint other)
        {
            // Compares envelopes with ==, so two points are equal when their boxes match, not only
            // when they are the same object.
            return _envelope == other._envelope;
        }
    }
}
