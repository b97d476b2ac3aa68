/*
 * Stores six transform numbers and a separate string, written and read back as a group; as a
 * struct, each copy keeps its own values.
 */
using System;

namespace simpleViewer
{
    public struct transformImageInit
    {
        private double scale;
        private double zoomScale;
        private double deltaX;
        private double shiftX;
        private double deltaY;
        private double shiftY;

        /// <summary>
        /// Separate from the six doubles, so setValues leaves it unchanged; it is null until
        /// setScaleDelta is called.
        /// </summary>
        private string scaleDelta;
        public void setScaleDelta(string sd) {
            scaleDelta = sd;
        }
        public string getScaleDelta() {
            return scaleDelta;
        }
        /// <summary>
        /// Overwrites all six values together without checking them, so NaN or infinity is stored
        /// as given.
        /// </summary>
        public void setValues(double sc, double zs,
            double dx, double sx,
            double dy, double sy)
        {
                scale = sc;
                zoomScale = zs;
                deltaX = dx;
                shiftX = sx;
                deltaY = dy;
                shiftY = sy;
        }

        public Tuple<double, double, double, double, double, double> getValues()
        {
            // Keeps setValues' parameter order: Item1 is scale and Item6 is shiftY.
            return Tuple.Create(scale, zoomScale, deltaX, shiftX, deltaY, shiftY);
        }
    }
}
