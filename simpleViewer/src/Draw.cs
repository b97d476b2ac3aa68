/*
 * Renders line, Bezier, arc, circle, polyline and point geometry onto a Windows Forms panel or a
 * print page, and records most shapes as float lists in a sorted dictionary keyed by a rising
 * entity counter. Every method maps model coordinates the same way: x becomes
 * (x*scale+deltaX)*zoomScale+shiftX, and y is flipped as
 * (viewerHeight-y*scale-deltaY)*zoomScale+shiftY. The numeric overloads paint straight onto the
 * panel, or onto the page Graphics when a print event is set. The string overloads paint onto
 * per-type layer bitmaps, which combinePanels stacks into one PictureBox on the panel. The
 * transform setters must run before drawing, because each shape reads the current values when it
 * is drawn.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Linq;
using pixelProcessor;

namespace simpleViewer
{
    /// <summary>
    /// Holds the transform values, the print state, the pens and the five layer bitmaps that all
    /// the drawing methods share, so one instance serves one panel.
    /// </summary>
    public class Draw : Panel
    {
        enum geomType
        {
            LINE = 0,
            BEZIER,
            ARC,
            CIRCLE,
            POLYLINE,
            POINT
        }

        /// <summary>
        /// Static, so the six values saved through setConstants are shared by every Draw instance
        /// and can be read back by restoreConstants on any of them.
        /// </summary>
        static transformImageInit tII;
        byte[] prevImageByte;
        int polylinesSinceRender = 0;
        /// <summary>
        /// Model-to-pixel transform. For example, with scale 2 and deltaX 10, a model x of 5 lands
        /// at pixel 20 before zoom and shift are applied.
        /// </summary>
        double scale, deltaX, deltaY;
        /// <summary>
        /// viewerWidth and viewerHeight are set only in createGraphicsObject, from the panel size
        /// at construction. viewerHeight is the base of the y flip.
        /// </summary>
        double viewerWidth, viewerHeight, printWidth, printHeight;
        /// <summary>
        /// count goes up for each recorded line or Bezier and is reset by setScaleDelta(string) and
        /// setCountToZero. entityCount is the next dictionary key.
        /// </summary>
        long count, entityCount;
        int cnt;
        /// <summary>
        /// Static, so a print scale set on one instance applies to all of them. It multiplies every
        /// final page coordinate.
        /// </summary>
        private static float printScale = 1;

        /// <summary>
        /// When false, the string overloads still record geometry but skip painting, and the
        /// numeric overloads take the print branch instead of the screen branch.
        /// </summary>
        bool drawingIsOn = true;

        bool bool_smoothingMode = false;

        double shiftX = 0;
        double shiftY = 0;
        /// <summary>
        /// zoomScale multiplies the result of scale and delta. shiftX and shiftY are added after
        /// zooming, so a shift is in plain pixels.
        /// </summary>
        double zoomScale = 1;
        /// <summary>
        /// -1,-1 marks that panLine has no previous point yet.
        /// </summary>
        int prevPointX = -1;
        int prevPointY = -1;

        /// <summary>
        /// Key 0 holds [scale, deltaX, deltaY] from setScaleDelta(string). Keys from 1 up hold
        /// shape records. Because the dictionary is sorted, enumeration follows key order, which is
        /// the order in which shapes were recorded.
        /// </summary>
        SortedDictionary<long, List<float>> primitiveGeometry = new SortedDictionary<long, List<float>>();
        /// <summary>
        /// Scratch references for the record being built. Every record method assigns a fresh list
        /// before adding, so records already stored are never changed afterward.
        /// </summary>
        List<float> circle;
        List<float> line;
        List<float> arc;
        List<float> bezier;
        List<float> scaleDelta;

        List<Bitmap> bitmapList = new List<Bitmap>();

        /// <summary>
        /// Model-space extents passed in through setExtents and read by Polyline(points).
        /// </summary>
        RectangleF rectF;

        private Graphics panGraphicsObj;
        private Bitmap coverBitmap;
        /// <summary>
        /// One layer per shape kind, each panel-sized and in 32bpp ARGB so its transparent pixels
        /// let the layers beneath show through when combinePanels stacks them.
        /// </summary>
        private Bitmap polyPartialImage;

        private Bitmap arcPartialImage;
        private Bitmap circlePartialImage;
        private Bitmap linePartialImage;
        private Bitmap bezierPartialImage;

        /// <summary>
        /// Starts as penBlack. Bezier(string[]) and Polyline(string) stroke with this field, while
        /// several other methods declare a local named actualPen that hides it.
        /// </summary>
        private Pen actualPen;
        private Pen penBlack;
        private Pen penRed;
        private Pen penWhiteSmoke;
        private Pen penTransparent;
        /// <summary>
        /// Every printed shape is drawn with this pen. Its round caps make the ends of adjoining
        /// printed segments overlap smoothly.
        /// </summary>
        private Pen printerPen;

        /// <summary>
        /// Used for the width-3 pen in Line(string[]). Until setPenColor is called, it holds
        /// default(Color), which is Color.Empty.
        /// </summary>
        private Color drawingPenColor;

        Panel panel;

        /// <summary>
        /// One PictureBox is reused: the combine methods swap its Image and add it to the panel's
        /// controls.
        /// </summary>
        PictureBox pb = new PictureBox();
        ImageConverter converter = new ImageConverter();
        /// <summary>
        /// Static. While it is non-null, the numeric Line, Bezier, Arc and Circle overloads draw on
        /// its Graphics, for every instance.
        /// </summary>
        private static PrintPageEventArgs printPgEvent;

        /// <summary>
        /// These start at extreme sentinels, so any real pixel coordinate is a tighter bound.
        /// </summary>
        int gLeft = 999999999;
        int gRight = -999999999;
        int gTop = 999999999;
        int gBottom = -999999999;
        int tempcount = 0;

        /// <summary>
        /// Captures the panel and its size, builds the pens, and allocates the five layers at the
        /// panel's current size. Resizing the panel later does not resize the layers.
        /// </summary>
        public Draw(ref Panel pnl, bool smoothing = false)
        {
            cnt = 0;
            if (smoothing) { setSmoothing(); }

            createGraphicsObject(pnl);
            polyPartialImage = new Bitmap(pnl.Width, pnl.Height, PixelFormat.Format32bppArgb);
            arcPartialImage = new Bitmap(pnl.Width, pnl.Height, PixelFormat.Format32bppArgb);
            circlePartialImage = new Bitmap(pnl.Width, pnl.Height, PixelFormat.Format32bppArgb);
            linePartialImage = new Bitmap(pnl.Width, pnl.Height, PixelFormat.Format32bppArgb);
            bezierPartialImage = new Bitmap(pnl.Width, pnl.Height, PixelFormat.Format32bppArgb);
            // Starting at 1 keeps key 0 free for the scale-and-delta record written by
            // setScaleDelta(string).
            entityCount = 1;
            // With clearAll, every pixel of the line layer becomes alpha 0.
            setBackgroundBmpToXparent(linePartialImage, true);
        }

        public PrintPageEventArgs getPrintEvent()
        {
            return printPgEvent;
        }

        public void setExtents(RectangleF rcF)
        {
            rectF = rcF;
        }

        /// <summary>
        /// Returns the pixel bounding box of the points as Rectangle(minX, minY, maxX-minX,
        /// maxY-minY). For example, (10,20) and (30,5) give Rectangle(10,5,20,15), and a single
        /// point gives a 0 by 0 box.
        /// </summary>
        public Rectangle getExtents(List <Point> extents)
        {
            List<int> X = new List<int>();
            List<int> Y = new List<int>();
            foreach(Point pt in extents)
            {
                try
                {
                    X.Add(pt.X);
                    Y.Add(pt.Y);
                }
                catch
                {

                }
            }

            // Min and Max throw InvalidOperationException on an empty list, so callers must pass
            // at least one point.
            int minX = X.Min();
            int maxX = X.Max();
            int minY = Y.Min();
            int maxY = Y.Max();
            //x0 is min and x1 is max
            if (minX > X.Min())
                gLeft = X.Min();

            if (maxX < X.Max())
                gRight = X.Max();

            if (minY > Y.Min())
                gTop = Y.Min();

            if (maxY < Y.Max())
                gBottom = Y.Max();

            Rectangle ext = new Rectangle(minX, minY, maxX - minX, maxY - minY);
            return ext;
        }

        /// <summary>
        /// Parses each string as a double and silently drops any that fail. Surviving values at
        /// even positions are taken as X and those at odd positions as Y. For example,
        /// "1","2","3","4" gives X {1,3} and Y {2,4}, so the result is RectangleF(1,2,2,2). A
        /// dropped entry shifts the parity of every value after it.
        /// </summary>
        public RectangleF getExtents(List<string> extents)
        {
            List<double> XY = new List<double>();
            foreach (string data in extents)
            {
                try
                {
                    double point = Convert.ToDouble(data);
                    XY.Add(point);
                }
                catch
                {

                }
            }

            // The index passed to Where is the position in the list, so X and Y alternate strictly
            // by position.
            IEnumerable<double> X = XY.ToList().Where((c, i) => i % 2 == 0);
            IEnumerable<double> Y = XY.ToList().Where((c, i) => i % 2 != 0);

            float minX = (float)X.Min();
            float maxX = (float)X.Max();
            float minY = (float)Y.Min();
            float maxY = (float)Y.Max();

            RectangleF ext = new RectangleF(minX, minY, maxX-minX, maxY-minY);
            return ext;
        }


        /// <summary>
        /// While an event is set, the numeric shape overloads print instead of painting.
        /// clearPrintEvent returns them to the screen.
        /// </summary>
        public void setPrintEvent(PrintPageEventArgs e)
        {
            printPgEvent = e;
        }

        public void clearPrintEvent()
        {
            printPgEvent = null;
        }
        public void setScale(float scl)
        {
            scale = scl;
        }
        /// <summary>
        /// Unlike the string overload, this does not write the key-0 record and does not reset
        /// count.
        /// </summary>
        public void setScaleDelta(float _scale, float _deltaX, float _deltaY)
        {
            scale = _scale;
            deltaX = _deltaX;
            deltaY = _deltaY;
        }
        public void setShift(float shX, float shY)
        {
            shiftX = shX;
            shiftY = shY;
        }

        public void setSmoothing()
        {
            bool_smoothingMode = true;
        }

        public void removeSmoothing ()
        {
            bool_smoothingMode = false;
        }

        /// <summary>
        /// Needs printPgEvent to be set. The text is placed at raw page coordinates, without
        /// printScale or the model transform.
        /// </summary>
        public void printHeaderMetadata (string fileMetadata, int x, int y)
        {
            printPgEvent.Graphics.DrawString(fileMetadata, new Font("Arial", 14), Brushes.Black, x, y);
        }

        public Tuple <double, double> getShift ()
        {return Tuple.Create (shiftX, shiftY); }

        public double getDeltaX () { return deltaX; }
        public double getDeltaY () { return deltaY; }

        public void setZoomScale (float scale)
        {
            zoomScale = scale;
        }

        public double getZoomScale ()
        { return zoomScale; }

        public double getScale ()
        {
            return scale;
        }

        /// <summary>
        /// Fills a rectangle sized to the viewer size captured at construction, directly on the
        /// panel. Exceptions are swallowed.
        /// </summary>
        public void drawOver (Color clr)
        {
            Rectangle newMask = new Rectangle();
            newMask.X = 0;
            newMask.Y = 0;
            newMask.Width = (int)viewerWidth;
            newMask.Height = (int)viewerHeight;
            SolidBrush brush = new SolidBrush(clr);
            try
            {
                using (Graphics g = panel.CreateGraphics())
                {
                    g.FillRectangle(brush, newMask);
                }
            }
            catch
            { }
        }

        public void setPrintScale(float scale)
        {
            printScale = scale;
        }

        public void setPenColor (Color penColor)
        {
            drawingPenColor = penColor;
        }

        public float getPrintScale()
        {
            return printScale;
        }

        /// <summary>
        /// Clears only what is on the panel surface. The layer bitmaps and the recorded geometry
        /// are left as they are.
        /// </summary>
        public void clearPrintScreen ()
        {
            using (Graphics g = panel.CreateGraphics())
            {
                g.Clear (Color.White);                
            }
        }

        /// <summary>
        /// Clears the panel surface and resets all five layers to fully transparent, so the next
        /// combinePanels starts from empty layers. The recorded geometry is kept.
        /// </summary>
        public void clearScreen(Color clr)
        {
            using (Graphics g = panel.CreateGraphics())
            {
                g.Clear(clr);
            }

            polyPartialImage = setBackgroundBmpToXparent(polyPartialImage, true);
            arcPartialImage = setBackgroundBmpToXparent(arcPartialImage, true);
            circlePartialImage = setBackgroundBmpToXparent(circlePartialImage, true);
            linePartialImage = setBackgroundBmpToXparent(linePartialImage, true);
            bezierPartialImage = setBackgroundBmpToXparent(bezierPartialImage, true);
        }

        

        /// <summary>
        /// Stores the panel and its size. These are used by every later drawing call and must be
        /// set before any of them. penTransparent has alpha 0.
        /// </summary>
        private void createGraphicsObject(Panel pnl)
        {
            panel = pnl;
            viewerHeight  = pnl.Height;
            viewerWidth = pnl.Width;
            
            penBlack = new Pen(Color.Black, 1);
            penRed = new Pen(Color.Red, 1);
            penWhiteSmoke = new Pen(Color.WhiteSmoke, 1);
            penTransparent = new Pen(Color.FromArgb(0, 128, 120, 255));
            actualPen = penBlack;            

            printerPen = new Pen(Color.Black, 1);
            printerPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            printerPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
        }

        /// <summary>
        /// The capture starts at the panel's top-left on screen and is one pixel larger than the
        /// panel each way, so it takes in one extra row and column past its right and bottom edges.
        /// </summary>
        public Bitmap getBitmapImage(Panel panel)
        {
            // PointToScreen turns the panel's client origin into screen coordinates, which are the
            // source position for CopyFromScreen.
            Point panelLocation = panel.PointToScreen(new Point(0, 0));
            Rectangle bounds = new Rectangle(-1, -1, panel.Width+1, panel.Height+1);
            Bitmap bmp = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bmp);
            // The pixels are copied from the screen itself, so any window covering the panel at
            // that moment is captured too.
            g.CopyFromScreen(panelLocation.X, panelLocation.Y, 0, 0, bmp.Size, CopyPixelOperation.SourceCopy);
            g.Dispose();
            return bmp;
        }

        public void drawingOff()
        {
            drawingIsOn = false;            
        }

        public void drawingOn()
        {
            drawingIsOn = true;
        }

        /// <summary>
        /// Expects "scale,deltaX,deltaY". For example, "2,10,-5" sets scale 2, deltaX 10 and deltaY
        /// -5, and stores [2,10,-5] at key 0. If any field is missing or fails to parse, all three
        /// are reset to scale 1 with zero deltas, and key 0 is left untouched.
        /// </summary>
        public void setScaleDelta(String ssd)
        {          
            try
            {
                string[] splitStr = ssd.Split(',');
            
                count = 0;
                scale = Convert.ToDouble(splitStr[0]);
                deltaX = Convert.ToDouble(splitStr[1]);
                deltaY = Convert.ToDouble(splitStr[2]);
                scaleDelta = new List<float>();
                scaleDelta.Add((float)scale);
                scaleDelta.Add((float)deltaX);
                scaleDelta.Add((float)deltaY);
                // Add throws on an existing key, so a repeated call lands in the catch, which
                // overwrites key 0 through the indexer.
                try
                {
                    primitiveGeometry.Add(0, scaleDelta);
                }
                catch
                {
                    primitiveGeometry[0] = scaleDelta;
                }
            }
            catch (Exception)
            {
                scale = 1;
                deltaY = 0;
                deltaX = 0;
            }
        }

        public void clearPanLine ( int startX, int startY, int endX, int endY )
        {
            try 
            {
            }

            catch
            { 

            }

        }

        /// <summary>
        /// Draws a trail from successive drag segments. On the first call, the previous point is
        /// seeded from the start point. When a new start differs from the last stored end, a
        /// joining segment is drawn first so the trail has no gap. Every call finishes by saving
        /// the end point as the new previous point.
        /// </summary>
        public void panLine (int startX, int startY, int endX, int endY)
        {
            if ((prevPointX == -1) && (prevPointY == -1))
            {
                prevPointX = startX;
                prevPointY = startY;
            }
            try
            {
                if((startX!= prevPointX) || (startY != prevPointY))
                {
                    panGraphicsObj.DrawLine(penTransparent, startX, startY, prevPointX, prevPointY);
                    panGraphicsObj.DrawLine(penTransparent, startX, startY, endX, endY);
                    
                }

                else
                {
                    panGraphicsObj.DrawLine(penTransparent, startX, startY, endX, endY);
                }
                
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            prevPointX = endX;
            prevPointY = endY;
        }

        /// <summary>
        /// Draws one segment without recording it. For example, with scale 2, deltaX 10, deltaY 0,
        /// zoom 1, no shift and viewerHeight 400, the point (5,50) maps to pixel (20,300). The
        /// print branch multiplies each final coordinate by printScale.
        /// </summary>
        public void Line(double x1, double y1, double x2, double y2)
        {
            try
            {
                if ((printPgEvent == null) && (drawingIsOn))
                {
                    using (Graphics g = panel.CreateGraphics())
                    {
                        if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }

                        using (Pen printPen = new System.Drawing.Pen(Color.Black))
                        {
                            g.DrawLine(printPen, (float)((x1 * scale + deltaX) * zoomScale + shiftX), (float)((viewerHeight - y1 * scale - deltaY) * zoomScale + shiftY),
                                (float)((x2 * scale + deltaX) * zoomScale + shiftX), (float)((viewerHeight - y2 * scale - deltaY) * zoomScale + shiftY));
                        }
                    }
                }
                else
                {
                    printPgEvent.Graphics.DrawLine(printerPen, (float)((x1 * scale + deltaX) * zoomScale + shiftX) * printScale, (float)((viewerHeight - y1 * scale - deltaY) * zoomScale + shiftY) * printScale,
                   (float)((x2 * scale + deltaX) * zoomScale + shiftX) * printScale, (float)((viewerHeight - y2 * scale - deltaY) * zoomScale + shiftY) * printScale);                    
                }
                
            }
            catch
            {
            }            
        }

        /// <summary>
        /// Same transform and screen-or-print choice as Line, for the four control points. The
        /// curve is not recorded.
        /// </summary>
        public void Bezier(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            try
            {
                if ((printPgEvent == null) && (drawingIsOn))
                {
                    using (Graphics g = panel.CreateGraphics())
                    {
                        if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }

                        using (Pen penBlack = new System.Drawing.Pen(Color.Black))
                        {
                            g.DrawBezier(penBlack, (float)(x1 * (float)scale + (float)deltaX) * (float)zoomScale + (float)shiftX, (float)((viewerHeight - (float)y1 * scale - deltaY) * zoomScale + shiftY),
                                (float)(x2 * scale + deltaX) * (float)zoomScale + (float)shiftX, (float)((viewerHeight - y2 * scale - deltaY) * zoomScale + shiftY),
                                (float)(x3 * scale + deltaX) * (float)zoomScale + (float)shiftX, (float)((viewerHeight - y3 * scale - deltaY) * zoomScale + shiftY),
                              (float)(x4 * scale + deltaX) * (float)zoomScale + (float)shiftX, (float)((viewerHeight - y4 * scale - deltaY) * zoomScale + shiftY));
                        }
                    }
                }
                else
                {
                    // Scaled by printScale, as the printed lines are.
                    printPgEvent.Graphics.DrawBezier(printerPen, ((float)(x1 * (float)scale + (float)deltaX) * (float)zoomScale + (float)shiftX) * printScale, (float)((viewerHeight - (float)y1 * scale - deltaY) * zoomScale + shiftY) * printScale,
                               ((float)(x2 * scale + deltaX) * (float)zoomScale + (float)shiftX) * printScale, (float)((viewerHeight - y2 * scale - deltaY) * zoomScale + shiftY) * printScale,
                               ((float)(x3 * scale + deltaX) * (float)zoomScale + (float)shiftX) * printScale, (float)((viewerHeight - y3 * scale - deltaY) * zoomScale + shiftY) * printScale,
                               ((float)(x4 * scale + deltaX) * (float)zoomScale + (float)shiftX) * printScale, (float)((viewerHeight - y4 * scale - deltaY) * zoomScale + shiftY) * printScale);
                }
            }
            catch
            {}
        }
        /// <summary>
        /// DrawArc takes the bounding square of the full circle. Because y is flipped, its top-left
        /// corner comes from model (centerX-radius, centerY+radius). For example, center (10,10),
        /// radius 5, identity transform and viewerHeight 100 give the square (5,85,10,10). Angles
        /// are in degrees, as DrawArc expects.
        /// </summary>
        public void Arc(float centerX, float centerY, float startAngle, float sweepAngle, float radius)
        {
            try
            {
                if ((printPgEvent == null) && (drawingIsOn))
                {
                    using (Graphics g = panel.CreateGraphics())
                    {
                        if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }

                        using (Pen penBlack = new System.Drawing.Pen(Color.Black))
                        { 
                            g.DrawArc(penBlack, (float)((scale * (centerX - radius) + deltaX) * zoomScale + shiftX), (float)((viewerHeight - scale * (centerY + radius) - deltaY) * zoomScale + shiftY),
                             (float)(2 * radius * scale * zoomScale), (float)(2 * radius * scale * zoomScale), startAngle, sweepAngle);
                        }
                    }
                }
                else
                {
                    // Like Line, the printed arc is multiplied by printScale.
                    printPgEvent.Graphics.DrawArc(printerPen, (float)((scale * (centerX - radius) + deltaX) * zoomScale + shiftX) * printScale, (float)((viewerHeight - scale * (centerY + radius) - deltaY) * zoomScale + shiftY) * printScale,
                                 (float)(2 * radius * scale * zoomScale) * printScale, (float)(2 * radius * scale * zoomScale) * printScale, startAngle, sweepAngle);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws the whole ellipse of the bounding square, from 0 through 360 degrees, and does not
        /// record it.
        /// </summary>
        public void Circle(float centerX, float centerY, float radius)
        {
            try
            {
                if ((printPgEvent == null) && (drawingIsOn))
                {
                    using (Graphics g = panel.CreateGraphics())
                    {
                        using (Pen penBlack = new System.Drawing.Pen(Color.Black))
                        {
                            if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }
                            g.DrawArc(penBlack, (float)((scale * (centerX - radius) + deltaX) * zoomScale + shiftX), (float)((viewerHeight - scale * (centerY + radius) - deltaY) * zoomScale + shiftY),
                            (float)(2 * radius * scale * zoomScale), (float)(2 * radius * scale * zoomScale), 0, 360);
                        }
                    }
                }
                else
                {
                    printPgEvent.Graphics.DrawArc(printerPen, (float)((scale * (centerX - radius) + deltaX) * zoomScale + shiftX) * printScale, (float)((viewerHeight - scale * (centerY + radius) - deltaY) * zoomScale + shiftY) * printScale,
                    (float)(2 * radius * scale * zoomScale) * printScale, (float)(2 * radius * scale * zoomScale) * printScale, 0, 360);
                 }

            }
            catch
            {
            }     
        }

        /// <summary>
        /// Parses "x,y" and outlines a 4 by 4 pixel square whose top-left corner is the transformed
        /// point. It always draws on the panel, whatever drawingIsOn and printPgEvent are, and
        /// nothing is recorded.
        /// </summary>
        public void Point(string entity)
        {
            string[] splitStr = entity.Split(',');
             
            
            double x1 = Convert.ToDouble(splitStr[0]);
            double y1 = Convert.ToDouble(splitStr[1]);

            double _x1 = 0;
            double _y1 = 0;
            
            if (scale == 1)
            {
               _x1 = x1 * scale + deltaX;
               _y1 = viewerHeight - y1 * scale - deltaY;
            }

            else
            {
                
                _x1 = x1 * scale + deltaX;
                _y1 = viewerHeight - y1 * scale - deltaY;
            }

            double x1t = (_x1 * zoomScale + shiftX);
            double y1t = (_y1 * zoomScale + shiftY);             

            // The int casts truncate toward zero, so 12.9 becomes pixel 12.
            Point p1 = new Point((int)(x1t), (int)(y1t));
           
            
            Size s1 = new Size(4, 4);
            Rectangle r1 = new Rectangle(p1, s1);

            using (Graphics g = panel.CreateGraphics())
            {
                if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }
                // This using has no braces, so it governs only the DrawRectangle statement that
                // follows.
                using (Pen penBlack = new System.Drawing.Pen(Color.Black))

                g.DrawRectangle(penBlack, r1);
            }
        }

        /// <summary>
        /// This needs at least 8 numeric strings in the order x1,y1 … x4,y4. The curve goes onto
        /// the bezier layer while drawing is on, and it is recorded either way.
        /// </summary>
        public void Bezier(string [] entity)
        { 
            float x1 = (float)Convert.ToDouble(entity[0]);
            float y1 = (float)Convert.ToDouble(entity[1]);
            float x2 = (float)Convert.ToDouble(entity[2]);
            float y2 = (float)Convert.ToDouble(entity[3]);
            float x3 = (float)Convert.ToDouble(entity[4]);
            float y3 = (float)Convert.ToDouble(entity[5]);
            float x4 = (float)Convert.ToDouble(entity[6]);
            float y4 = (float)Convert.ToDouble(entity[7]);
            

            if (drawingIsOn)
            {
                using (Graphics g = Graphics.FromImage(bezierPartialImage))
                {
                    using (Pen bezierPen = new Pen(drawingPenColor, 3))
                    {
                        if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }

                        // The curve is stroked with the shared actualPen field.
                        g.DrawBezier(actualPen, (float)(x1 * (float)scale + (float)deltaX) * (float)zoomScale + (float)shiftX, (float)((viewerHeight - (float)y1 * scale - deltaY) * zoomScale + shiftY),
                                (float)(x2 * scale + deltaX) * (float)zoomScale + (float)shiftX, (float)((viewerHeight - y2 * scale - deltaY) * zoomScale + shiftY),
                                (float)(x3 * scale + deltaX) * (float)zoomScale + (float)shiftX, (float)((viewerHeight - y3 * scale - deltaY) * zoomScale + shiftY),
                                (float)(x4 * scale + deltaX) * (float)zoomScale + (float)shiftX, (float)((viewerHeight - y4 * scale - deltaY) * zoomScale + shiftY));
                    }
                }
            }
         
                // The record stores the untransformed model values, in the order [BEZIER, x1, y1,
                // x2, y2, x3, y3, x4, y4].
                bezier = new List<float>();
                bezier.Add((float)geomType.BEZIER);
                bezier.Add(x1);
                bezier.Add(y1);
                bezier.Add(x2);
                bezier.Add(y2);
                bezier.Add(x3);
                bezier.Add(y3);
                bezier.Add(x4);
                bezier.Add(y4);
                count++;
                primitiveGeometry.Add(entityCount, bezier);
                entityCount++;
                }

         /// <summary>
         /// Reads the array in groups of four (x1, y1, x2, y2), and each group becomes its own
         /// segment and record. If the length is not a multiple of 4, the last partial group
         /// throws, after the earlier groups have already been drawn and recorded.
         /// </summary>
         public void Line(string [] entity)
        {
            for (uint i = 0; i < entity.Length; i += 4)
            {
                float x1 = (float)Convert.ToDouble(entity[i]);
                float y1 = (float)Convert.ToDouble(entity[i + 1]);
                float x2 = (float)Convert.ToDouble(entity[i + 2]);
                float y2 = (float)Convert.ToDouble(entity[i + 3]);

                float x1t = (float)((x1 * scale + deltaX) * zoomScale + shiftX);
                // Only this overload scales y by an extra 0.9999. For example, y 1000 at scale 1
                // maps as 999.9 rather than 1000.
                float y1t = (float)((viewerHeight - y1 * scale*0.9999 - deltaY) * zoomScale + shiftY);
                float x2t = (float)((x2 * scale + deltaX) * zoomScale + shiftX);
                float y2t = (float)((viewerHeight - y2 * scale*0.9999 - deltaY) * zoomScale + shiftY);

                if (drawingIsOn)
                {
                    using (Graphics g = Graphics.FromImage(linePartialImage))
                    {
                        // This local pen hides the actualPen field: it is 3 pixels wide and uses
                        // drawingPenColor.
                        using (Pen actualPen = new Pen(drawingPenColor, 3))
                        {
                            if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }


                            // Antialiasing is switched on unconditionally, so lines from this
                            // overload are smoothed whatever bool_smoothingMode is.
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                            g.DrawLine(actualPen, x1t, y1t, x2t, y2t);
                        }
                    }
                }
                
                line = new List<float>();
                line.Add((float)geomType.LINE);
                line.Add(x1);
                line.Add(y1);
                line.Add(x2);
                line.Add(y2);
                count++;
                primitiveGeometry.Add(entityCount, line);
                entityCount++;
            }   
        }
          
        /// <summary>
        /// The entity fields are startAngle, endAngle, radius, centerX, centerY. The arc is
        /// recorded even when drawing is off.
        /// </summary>
        public void Arc(string[] entity)
        {
 
            float centerX = 0;
            float centerY = 0;
            float startAngle = 0;
            float sweepAngle = 0;
            float radius = 0;
            // arcValues converts the input angles into the GDI+ form before the arc is drawn.
            arcValues(entity, ref centerX, ref centerY, ref startAngle, ref sweepAngle, ref radius);

            if (drawingIsOn)
            {
                using (Graphics g = Graphics.FromImage(arcPartialImage))
                {
                    using (Pen actualPen = new Pen(Color.Black))
                    {
                        if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }

                        g.DrawArc(actualPen, (float)((scale * (centerX - radius) + deltaX) * zoomScale + shiftX), (float)((viewerHeight - scale * (centerY + radius) - deltaY) * zoomScale + shiftY),
                                    (float)(2 * radius * scale * zoomScale), (float)(2 * radius * scale * zoomScale), startAngle, sweepAngle);
                        // Normalizes the whole layer after each arc. Black strokes, including
                        // antialiased edges (red 0, non-zero alpha), become opaque black. The cost
                        // grows with the panel area on every call.
                        arcPartialImage = setBackgroundBmpToXparent(arcPartialImage);
                    }
                }
            }

               // The record holds the converted start and sweep angles, not the raw input angles,
               // in the order [ARC, centerX, centerY, startAngle, sweepAngle, radius].
               arc = new List<float>();
                arc.Add((float)geomType.ARC);
                arc.Add(centerX);
                arc.Add(centerY);
                arc.Add(startAngle);
                arc.Add(sweepAngle);
                arc.Add(radius);
                primitiveGeometry.Add(entityCount, arc);
                entityCount++;
        }

        /// <summary>
        /// The fields are centerX, centerY, radius. Like Arc, the circle is recorded even when
        /// drawing is off.
        /// </summary>
        public void Circle(string [] comp)
        {
            // The fields are read in the order centerX, centerY, radius, and a parse failure
            // throws before anything is drawn.
            float centerX = (float)Convert.ToDouble(comp[0]);
            float centerY = (float)Convert.ToDouble(comp[1]);
            float radius  = (float)Convert.ToDouble(comp[2]);

            if (drawingIsOn)
            {
                using (Graphics g = Graphics.FromImage(circlePartialImage))
                {
                    //Now for the subject circle
                    using (Pen subjectPen = new Pen(Color.Black))
                    {
                        if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }
                        using (Pen actualPen = new Pen(Color.Black))
                        {
                            g.DrawArc(actualPen, (float)((scale * (centerX - radius) + deltaX) * zoomScale + shiftX), (float)((viewerHeight - scale * (centerY + radius) - deltaY) * zoomScale + shiftY),
                              (float)(2 * radius * scale * zoomScale), (float)(2 * radius * scale * zoomScale), 0, 360);
                            
                        }
                        // Normalizes the circle layer in the same way as the arc layer.
                        circlePartialImage = setBackgroundBmpToXparent(circlePartialImage);
                    }
                }
            }
                // The record is [CIRCLE, centerX, centerY, radius], in model units.
                circle = new List<float>();
                circle.Add((float)geomType.CIRCLE);
                circle.Add(centerX);
                circle.Add(centerY);
                circle.Add(radius);
                primitiveGeometry.Add(entityCount, circle);
            entityCount++;
        }

        /// <summary>
        /// Disposes the shared pens. Because actualPen refers to penBlack, Bezier(string[]) and
        /// Polyline(string) cannot draw afterward, and printing cannot use printerPen. Call this
        /// only when drawing is finished.
        /// </summary>
        public void closeGraphicsObjects()
        {
            penBlack.Dispose();
            penRed.Dispose();
            penWhiteSmoke.Dispose();
            penTransparent.Dispose();
            printerPen.Dispose();
        }

        /// <summary>
        /// Reads startAngle from index 0, endAngle from 1, radius from 2, centerX from 3 and
        /// centerY from 4, then flips both angles with 360-a. For example, start 300 and end 10
        /// become 60 and 350. Since 350 &gt; 60, the sweep is 360-350+60 = 70 and the start becomes
        /// 350. Start 0 and end 90 become 360 and 270, which gives sweep -90 from 360.
        /// </summary>
        public void arcValues(string [] comp, 
            ref float centerX, ref float centerY, ref float startAngle, ref float sweepAngle, ref float radius)
        {
            startAngle = (float)Convert.ToDouble(comp[0]);
            float endAngle = (float)Convert.ToDouble(comp[1]);

            startAngle = transformAngle(startAngle);
            endAngle = transformAngle(endAngle);
            centerX = (float)Convert.ToDouble(comp[3]);
            centerY = (float)Convert.ToDouble(comp[4]);
            radius = (float)Convert.ToDouble(comp[2]);

            // An input end of 0 flips to 360, which is folded back to 0 here.
            if (endAngle == 360) { endAngle = 0; }

            if (endAngle > startAngle)
            {
                sweepAngle = 360 - endAngle + startAngle;
                startAngle = endAngle;
            }

            else
                sweepAngle = endAngle - startAngle;
        }

        public void setCountToZero()
        {
            count = 0;
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers that change it change this
        /// object's records.
        /// </summary>
        public SortedDictionary <long, List<float>> getDictionary()
        {
            return primitiveGeometry;
        }

        public PictureBox returnPictureBox ()
        {
            return pb;
        }

        /// <summary>
        /// Records one LINE per consecutive pair of points, so n points give n-1 records, and a
        /// single point records nothing. The first point opens a list and the second completes it.
        /// Each later point starts a new list from the previous point. Each record is stored only
        /// once both of its endpoints are in it.
        /// </summary>
        public void Polyline(List<System.Drawing.PointF> points, bool render = false, int glbCount=0)
        {
            List<System.Drawing.Point> lp = new List<System.Drawing.Point> ();
            long entCount = 0;
            float prevX, prevY;
            prevX = prevY = 0;
            int recLeft = (int)(rectF.Left * scale + deltaX);
            int recRight = (int)(rectF.Right * scale + deltaX);
            int recTop = (int)(rectF.Top * scale + deltaY);
            int recBottom = (int)(rectF.Bottom * scale + deltaY);
            Rectangle rec = new Rectangle(recLeft, recTop,
                recRight - recLeft, recBottom - recTop);
            
            foreach (System.Drawing.PointF pf in points)
            {
                float X = pf.X;
                float Y = pf.Y;               

                // Points are converted to whole pixels in the same order as the input, which is
                // the order DrawLines uses.
                lp.Add(new Point((int)((pf.X * scale + deltaX)*zoomScale + shiftX), (int)((viewerHeight - pf.Y * scale - deltaY) * zoomScale + shiftY)));
                
                if (entCount == 0)
                {        
                    line = new List<float>();
                    line.Add((float)geomType.LINE);
                    line.Add(X);
                    line.Add(Y);
                    entCount++;
                }

                else if ((entCount % 2) == 0)
                {
                    line = new List<float>();
                    line.Add((float)geomType.LINE);
                    line.Add(prevX);
                    line.Add(prevY);
                    line.Add(X);
                    line.Add(Y);
                    
                    prevX = X;
                    prevY = Y;
                    
                    primitiveGeometry.Add(entityCount, line);
                    entityCount++;
                    entCount++;
                }

                else
                {
                    if((entCount == 1))
                    {
                        line.Add(X);
                        line.Add(Y);
                        prevX = X;
                        prevY = Y;
                        
                    }
                    else
                    {
                        line = new List<float>();
                        line.Add((float)geomType.LINE);
                        line.Add(prevX);
                        line.Add(prevY);
                        line.Add(X);
                        line.Add(Y);
                        prevX = X;
                        prevY = Y;
                        
                    }
                        
                        entCount++;
                        primitiveGeometry.Add(entityCount, line);
                        entityCount++;
                }

           }
            // A polyline whose pixel bounds are under 250 by 250 is not painted once glbCount
            // exceeds 10,000,000. It is still recorded.
            bool flag = false;
            if (drawingIsOn)
            {
                // getExtents throws on an empty point list, so an empty polyline fails here while
                // drawing is on.
                rec = getExtents(lp);
                if(rec.Width<250 && rec.Height <250 && glbCount>10000000) flag = true;

                if (!flag)
                {
                    
                    using (Graphics g = Graphics.FromImage(polyPartialImage))
                    {
                        using (Pen actualPen = new Pen(Color.Black))
                        {
                            if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }

                            g.DrawLines(actualPen, lp.ToArray());
                            // Normalizes the polyline layer after each polyline, as the arc and
                            // circle layers are.
                            polyPartialImage = setBackgroundBmpToXparent(polyPartialImage);
                        }
                    }

                    
                    polylinesSinceRender++;
                    // polylinesSinceRender counts the polylines painted since the last call made
                    // with render set to true.
                    if (render)
                    {
                        polylinesSinceRender = 0;
                    }
                    lp.Clear();
                }
            }

        }

        /// <summary>
        /// Builds a new bitmap the size of bmp, draws bmp first and then the line layer over it,
        /// and shows the result in the shared PictureBox. BringToFront raises the panel among its
        /// own siblings.
        /// </summary>
        public void combineMoveAndPanels (Bitmap bmp)
        {

            Bitmap tempInitialBmp = new Bitmap(bmp.Width, bmp.Height);

            using (Graphics g = Graphics.FromImage(tempInitialBmp))
            {
                g.DrawImage(bmp, new Point(0, 0));
                g.DrawImage(linePartialImage, new Point(0, 0));

                
            }


            pb.Image = tempInitialBmp;
            panel.Controls.Add(pb);
            try
            {
                panel.BringToFront();
            }
            catch { }
        }

        /// <summary>
        /// Also removes the key-0 scale record. entityCount is not reset, so new keys continue from
        /// the old count.
        /// </summary>
        public void clearPrimitiveGeometry()
        {
            primitiveGeometry.Clear();
        }

        /// <summary>
        /// Sizes the PictureBox to the panel, then stacks the circle, polyline, arc and Bezier
        /// layers in that order, each later layer over the earlier ones. The line layer is not part
        /// of this composite, while combineMoveAndPanels includes it.
        /// </summary>
        public void combinePanels()
        {
            
            pb.Width = panel.Width;
            pb.Height = panel.Height;
            Bitmap tempInitialBmp = new Bitmap(pb.Width, pb.Height);

            using (Graphics g = Graphics.FromImage(tempInitialBmp))
            {
                
                g.DrawImage(circlePartialImage, new Point(0, 0));
                g.DrawImage(polyPartialImage, new Point(0, 0));
                g.DrawImage(arcPartialImage, new Point(0, 0));                
                g.DrawImage(bezierPartialImage, new Point(0, 0));
            }

            pb.Image = tempInitialBmp;
            panel.Controls.Add(pb);

        }

        

        /// <summary>
        /// Shows a caller's bitmap in the shared PictureBox and swallows any failure.
        /// </summary>
        public void addBMPtoPanel(Bitmap bmp)
        {
            try
            {
                pb.Image = bmp;
                panel.Controls.Add(pb);
                panel.BringToFront();
            }
            catch { }
        }

        
        /// <summary>
        /// With clearAll, every pixel becomes fully transparent. Otherwise, pixels with red 245
        /// become transparent WhiteSmoke, pixels with red 0 become opaque black unless they are
        /// fully transparent (libgdiplus reads a transparent pixel as 0,0,0,0), and everything
        /// else becomes transparent. The branch that tests green 255 with red 0 can never be
        /// reached, because red 0 is handled earlier.
        /// </summary>
        private Bitmap setBackgroundBmpToXparent (Bitmap image, bool clearAll=false)
        {
            int y = image.Height;
            int x = image.Width;            
            using (pixelProcessor.pixProcessor bmpProcess = new pixelProcessor.pixProcessor(ref image))
            {
                // Visits every pixel, so an 800 by 600 layer takes 480,000 getPixel and setPixel
                // calls per invocation.
                for (int iy = 0; iy < y; iy++)
                {

                    for (int ix = 0; ix < x; ix++)
                    {

                        Color pointCol = bmpProcess.getPixel(ix, iy);


                        if (clearAll)
                        {

                            bmpProcess.setPixel(ix, iy, 0, 255, 255, 255);
                        }
                        else if ((pointCol.R == 245))
                        bmpProcess.setPixel(ix, iy, 0, 245, 245, 245);   //WhiteSmoke

                        else if(pointCol.R==0 && pointCol.A!=0)
                            bmpProcess.setPixel(ix, iy, 255, 0, 0, 0);

                        else  if ((pointCol.G == 255) && (pointCol.R == 0))
                            bmpProcess.setPixel(ix, iy, 125, 245, 245, 245);
                      

                       else
                            bmpProcess.setPixel(ix, iy, 0, 245, 245,245);
                    }
                }
            }
            // cnt counts how many times a layer has been normalized.
            cnt++;
            return image;
            
        }
        /// <summary>
        /// The input is comma-separated X,Y pairs followed by trailing fields. The loop stops 4
        /// values before the end, and the last end point is recorded as the closing segment back
        /// to the first point.
        /// </summary>
        public void Polyline(string entity)
        {
            // Splits on commas only, so the values must use a culture whose decimal separator is
            // not a comma.
            string[] domain = entity.Split(',');

            double x1t=0, y1t=0, x2t=0, y2t=0;
            double x1 , y1 , x2, y2;
            // Indexed by i and i + 1 with i stepping by 2, so the array holds an even count: the
            // slots that the loop fills, and no (0,0) left for DrawLines to draw through.
            long points = (domain.Length - 3) / 2 * 2;
            System.Drawing.Point[] p = new System.Drawing.Point[points];
            // Each shared vertex is written twice, as the end of one segment and the start of the
            // next. For example, "x0,y0,x1,y1,x2,y2,t" records x0y0 to x1y1 and x1y1 to x2y2,
            // fills p[0..3], and ignores t. With fewer than five fields the loop never runs, and
            // the closing record holds zeros.
            for (long i = 0; i < domain.Length - 4; i += 2)
            {
                if (i == 0)
                {
                    // The first point is kept in x1t and y1t so the closing segment can return to
                    // it after the loop.
                    x1t = Convert.ToDouble(domain[i]);
                    y1t = Convert.ToDouble(domain[i + 1]);
                }
                
                x1 = Convert.ToDouble(domain[i]);
                y1 = Convert.ToDouble(domain[i + 1]);
                x2 = Convert.ToDouble(domain[i + 2]);
                y2 = Convert.ToDouble(domain[i + 3]);

                x2t = x2;
                y2t = y2;

                p[i].X = (int)((x1 * scale + deltaX) * zoomScale + shiftX);
                p[i].Y = (int)((viewerHeight - y1 * scale - deltaY) * zoomScale + shiftY);
                p[i + 1].X = (int)((x2 * scale + deltaX) * zoomScale + shiftX);
                p[i + 1].Y = (int)((viewerHeight - y2 * scale - deltaY) * zoomScale + shiftY);

                
                
                line = new List<float>();
                line.Add((float)geomType.LINE);
                line.Add((float)x1);
                line.Add((float)y1);
                line.Add((float)x2);
                line.Add((float)y2);
                count++;
                primitiveGeometry.Add(entityCount, line);
                entityCount++;   

            }

            // The closing record runs from the last end point back to the first point. p has no
            // closing point, so the on-screen stroke stays open.
            line = new List<float>();
            line.Add((float)geomType.LINE);
            line.Add((float)x2t);
            line.Add((float)y2t);
            line.Add((float)x1t);
            line.Add((float)y1t);
            primitiveGeometry.Add(entityCount, line);
            entityCount++;

            if (drawingIsOn)
            {
                using (Graphics g = panel.CreateGraphics())
                {
                    if (bool_smoothingMode) { g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; }
                    // Draws straight onto the panel with the shared actualPen, not onto a layer,
                    // and ignores printPgEvent.
                    g.DrawLines(actualPen, p);
                }
            }
            
        }

        /// <summary>
        /// Replaces the dictionary reference without resetting entityCount, so the next Add throws
        /// if the new dictionary already holds that key.
        /// </summary>
        public void setPrimitiveGeometry(SortedDictionary<long, List<float>> geomDict)
        {
            primitiveGeometry = geomDict;
        }


        public void returnWMF (String path)
        {
            
        }

        public Panel returnPanelObject()
        {
            return panel;
        }
        /// <summary>
        /// For example, 30 becomes 330, 0 becomes 360 and 360 becomes 0.
        /// </summary>
        float transformAngle (float angle)
        {
            angle = 360 - angle;
            return angle;
        }

        /// <summary>
        /// Only replaces the PictureBox image. The PictureBox is not added to the panel here.
        /// </summary>
        public void setBitmapImage(Bitmap b)
        {
            pb.Image = b;
        }

        public void setStructScaleDelta (string sd)
        {
            tII.setScaleDelta(sd);
        }

        public string getStructScaleDelta()
        {
            return tII.getScaleDelta();
        }

        /// <summary>
        /// Saves the six values in the order sc, zs, dx, sx, dy, sy. restoreConstants reads Item1
        /// through Item6 back in the same order, into scale, zoomScale, deltaX, shiftX, deltaY and
        /// shiftY.
        /// </summary>
        public void setConstants(double sc, double zs, double dx, double sx, double dy, double sy)
        {
            tII.setValues(sc, zs, dx, sx, dy, sy);
        }

        /// <summary>
        /// Overwrites the current transform with the last values saved through setConstants on any
        /// instance, since tII is static.
        /// </summary>
        public void restoreConstants()
        {
            Tuple<double, double, double, double, double, double> tempT = tII.getValues();
            scale = tempT.Item1;
            zoomScale = tempT.Item2;
            deltaX = tempT.Item3;
            shiftX = tempT.Item4;
            deltaY = tempT.Item5;
            shiftY = tempT.Item6;

        }
    }

}
