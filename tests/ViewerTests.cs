using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using pixelProcessor;
using simpleViewer;
using Xunit;

public class ViewerTests
{
    static string records(Draw draw)
    {
        return string.Join(" ", draw.getDictionary().Where(kv => kv.Key != 0).Select(kv => string.Join(",", kv.Value)).OrderBy(r => r));
    }

    [Fact]
    public void startsWithItsPanelAndOneOptionsDialog()
    {
        Helpers.viewer(form =>
        {
            Panel panel = form.returnPanel();
            Assert.Equal(new Point(0, 0), panel.Location);
            Assert.Equal(Color.White, panel.BackColor);

            Helpers.click(form, "btnOptions");
            Helpers.click(form, "btnOptions");
            List<Form3> dialogs = Application.OpenForms.OfType<Form3>().ToList();
            Assert.Single(dialogs);
            Helpers.get<Button>(dialogs[0], "btnCancelOpt").PerformClick();
        });
    }

    [Fact]
    public void opensADrawingThroughTheHelpers()
    {
        Helpers.viewer(form =>
        {
            Draw draw = Helpers.get<Draw>(form, "draw");
            form.openFile(Helpers.sampleDxf());

            // The fit for the panel (extents 0..55), its last row and column inside it, then the sorter's chain and lone line, the
            // circle, the arc (angles turned for the screen: start 360, sweep -90) and the curve.
            Panel panel = form.returnPanel();
            Assert.Equal((Math.Min(panel.Width, panel.Height) - 1) / 55.0, draw.getDictionary()[0][0], 4);
            Assert.Equal("0,0,0,10,0 0,10,0,10,10 0,20,20,30,30 1,0,40,5,45,10,35,15,40 2,40,10,360,-90,2.5 3,50,50,5", records(draw));

            // Black strokes on a picture that is transparent elsewhere, over the white panel.
            Bitmap picture = (Bitmap)draw.returnPictureBox().Image;
            int strokes = Helpers.darkPixels(picture, new Rectangle(0, 0, picture.Width, picture.Height));
            Assert.InRange(strokes, 100, picture.Width * picture.Height / 20);
            Assert.Equal(0, picture.GetPixel(picture.Width / 2, picture.Height / 2).A);
            // The line along y = 0, 10 units long, on the panel's last row.
            Assert.InRange(Helpers.darkPixels(picture, new Rectangle(0, panel.Height - 1, panel.Width, 1)), 100, 120);

            // A second file replaces the first, its line through the next sorter.
            form.openFile(Helpers.dxf("second.dxf", Helpers.line(0, 0, 5, 5)));
            Assert.Equal("0,0,0,5,5", records(draw));

            // A polyline longer than fileSplitter's chunk of 40,000 lines, drawn whole: 20,000
            // segments along y = 0.
            form.openFile(Helpers.dxf("long.dxf", new object[] { 0, "LWPOLYLINE", 70, 0 }.Concat(Enumerable.Range(0, 20001).SelectMany(x => new object[] { 10, x, 20, 0 })).ToArray()));
            List<List<float>> segments = draw.getDictionary().Where(kv => kv.Key != 0).Select(kv => kv.Value).ToList();
            Assert.Equal(20000, segments.Count);
            Assert.All(segments, r => Assert.Equal(new float[] { 0, r[1], 0, r[1] + 1, 0 }, r));
        });
    }

    [Fact]
    public void refusesAPathWithASpaceWithoutARequest()
    {
        Helpers.viewer(form =>
        {
            List<string> messages = new List<string>();
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages.Add(box.Text);
                    box.Close();
                }
            };
            closer.Start();
            form.openFile(Helpers.dxf("with space.dxf", Helpers.line(0, 0, 5, 5)));
            closer.Stop();
            Assert.Equal(new[] { "Open" }, messages);

            // dllProxy got nothing it would drop: the next open is answered.
            form.openFile(Helpers.dxf("after.dxf", Helpers.line(0, 0, 5, 5)));
            Assert.Equal("0,0,0,5,5", records(Helpers.get<Draw>(form, "draw")));
        });
    }

    [Fact]
    public void zoomsPansAndZoomsAll()
    {
        Helpers.viewer(form =>
        {
            Draw draw = Helpers.get<Draw>(form, "draw");
            dragRectangle overlay = Helpers.get<dragRectangle>(form, "overlay");
            Panel panel = form.returnPanel();
            form.openFile(Helpers.dxf("zoom.dxf", Helpers.line(10, 20, 60, 20).Concat(Helpers.line(60, 20, 60, 45)).ToArray()));
            double[] fitted = { draw.getScale(), draw.getDeltaX(), draw.getDeltaY() };

            // A box half the panel's size, its corner at (100,100) (dragRectangle keeps press and
            // release 5 pixels up and left of the pointer), doubles the zoom.
            Helpers.click(form, "btnZoom");
            Assert.True(overlay.Visible);
            Helpers.drag(overlay, 105, 105, 105 + panel.Width / 2, 105 + panel.Height / 2);
            Assert.Equal(2, draw.getZoomScale(), 2);
            Assert.Equal(Tuple.Create(-200.0, -200.0), draw.getShift());
            // A click after it is no box: the zoom stays.
            Helpers.drag(overlay, 300, 300, 300, 300);
            Assert.Equal(2, draw.getZoomScale(), 2);

            Helpers.click(form, "btnPan");
            Helpers.drag(overlay, 50, 60, 80, 40);
            Assert.Equal(Tuple.Create(-170.0, -220.0), draw.getShift());

            // Zoom Out halves the zoom about the release point (300,200), which stays in place.
            Helpers.click(form, "btnZoomOut");
            Helpers.drag(overlay, 305, 205, 305, 205);
            Assert.Equal(1, draw.getZoomScale(), 2);
            Assert.Equal(Tuple.Create(65.0, -10.0), draw.getShift());

            Helpers.click(form, "btnZoomAll");
            Assert.Equal(1, draw.getZoomScale());
            Assert.Equal(Tuple.Create(0.0, 0.0), draw.getShift());
            Assert.Equal(fitted, new[] { draw.getScale(), draw.getDeltaX(), draw.getDeltaY() });

            // With margin padding the extents (10..60, 20..45) fit the panel less 20 each side.
            Form3.useMargins = true;
            try
            {
                Helpers.click(form, "btnZoomAll");
            }
            finally
            {
                Form3.useMargins = false;
            }
            double scale = Math.Min((panel.Width - 41) / 50.0, (panel.Height - 41) / 25.0);
            Assert.Equal(scale, draw.getScale(), 4);
            Assert.Equal(20 - 10 * scale, draw.getDeltaX(), 3);
            Assert.Equal(21 - 20 * scale, draw.getDeltaY(), 3);
        });
    }

    [Fact]
    public void printsTheDrawingWithItsFileName()
    {
        Helpers.viewer(form =>
        {
            form.openFile(Helpers.sampleDxf());
            Draw draw = Helpers.get<Draw>(form, "draw");
            Panel panel = form.returnPanel();
            double scale = draw.getScale();
            int height = panel.Height;
            // Every shape follows the print scale, the lines' as much as the curves'.
            foreach (float printScale in new[] { 1f, 0.5f })
            {
                Bitmap page = new Bitmap(panel.Width, panel.Height);
                draw.setPrintScale(printScale);
                try
                {
                    using (Graphics g = Graphics.FromImage(page))
                    {
                        g.Clear(Color.White);
                        Helpers.call(form, "printPage", null, new PrintPageEventArgs(g, Rectangle.Empty, Rectangle.Empty, null));
                    }
                }
                finally
                {
                    draw.setPrintScale(1);
                }

                Func<double, double, Rectangle> near = (x, y) => new Rectangle((int)(x * scale * printScale) - 2, (int)((height - y * scale) * printScale) - 2, 5, 5);
                Assert.NotEqual(0, Helpers.darkPixels(page, near(25, 25)));     // the lone line
                Assert.NotEqual(0, Helpers.darkPixels(page, near(50, 45)));     // the circle's bottom
                Assert.NotEqual(0, Helpers.darkPixels(page, near(42.5, 10)));   // the arc's start
                Assert.NotEqual(0, Helpers.darkPixels(page, near(7.5, 40)));    // the curve's middle
                Assert.Equal(0, Helpers.darkPixels(page, near(40, 25)));
                Assert.NotEqual(0, Helpers.darkPixels(page, new Rectangle(10, 10, 100, 20)));  // "sample.dxf"
            }
        });
    }

    [Fact]
    public void drawKeepsEveryShapeItIsGiven()
    {
        Helpers.viewer(form =>
        {
            Draw draw = Helpers.get<Draw>(form, "draw");
            Panel panel = form.returnPanel();
            draw.setScaleDelta(1, 0, 0);
            // Before any clearScreen, the layer round a circle stays transparent.
            draw.Circle(new[] { "50", "50", "5" });
            Assert.Equal(0, Helpers.get<Bitmap>(draw, "circlePartialImage").GetPixel(0, 0).A);

            draw.drawingOff();
            draw.Arc(new[] { "0", "90", "2.5", "40", "10" });
            draw.Bezier(new[] { "0", "40", "5", "45", "10", "35", "15", "40" });
            draw.drawingOn();

            // A polyline as text with an even count of fields, then one more shape: its segments
            // and the closing one are kept, and no stroke runs to the panel's corner.
            Application.DoEvents();
            draw.Polyline("100,100,200,100,200,200,300,200");
            draw.Circle(new[] { "60", "60", "5" });
            Assert.Equal("0,100,100,200,100 0,200,100,200,200 0,200,200,100,100 1,0,40,5,45,10,35,15,40 2,40,10,360,-90,2.5 3,50,50,5 3,60,60,5", records(draw));
            Bitmap screen = draw.getBitmapImage(panel);
            Assert.NotEqual(0, Helpers.darkPixels(screen, new Rectangle(140, panel.Height - 103, 20, 6)));
            Assert.Equal(0, Helpers.darkPixels(screen, new Rectangle(0, 0, 30, 30)));
        });
    }

    [Fact]
    public void onlyPanZoomAndZoomOutFollowADrag()
    {
        dragRectangle overlay = new dragRectangle(100, 100, null, null);
        int released = 0;
        overlay.mouseButtonReleased += (s, e) => released++;
        foreach (dragRectangle.ButtonPressed tool in new[] { dragRectangle.ButtonPressed.zoomAllButton, dragRectangle.ButtonPressed.selectButton, dragRectangle.ButtonPressed.normal })
        {
            overlay.setCursor(dragRectangle.ButtonPressed.panButton);
            overlay.setCursor(tool);
            Helpers.drag(overlay, 10, 10, 50, 50);
        }
        Assert.Equal(0, released);
    }

    [Fact]
    public void fileSplitterChunksFollowEachOther()
    {
        // Many short polylines, then one of 25,000 points with no shape name where a cut may go.
        foreach (string[] tokens in new[] {
            Enumerable.Repeat("Polyline,1,2,3,4", 20000).SelectMany(r => r.Split(',')).ToArray(),
            new[] { "Polyline" }.Concat(Enumerable.Repeat("1", 50000)).ToArray() })
        {
            object splitter = Activator.CreateInstance(typeof(Draw).Assembly.GetType("simpleViewer.fileSplitter"), new object[] { tokens });
            List<string>[] chunks = (List<string>[])Helpers.call(splitter, "returnList");
            Assert.True(chunks.Count(c => c != null) > 1);
            Assert.Equal(tokens, chunks.Where(c => c != null).SelectMany(c => c));
        }
    }

    [Fact]
    public void pixProcessorWritesAndReadsPixels()
    {
        Bitmap bmp = new Bitmap(4, 3);
        using (pixProcessor pixels = new pixProcessor(ref bmp))
        {
            pixels.setPixel(2, 1, 255, 10, 20, 30);
            Assert.Equal(Color.FromArgb(255, 10, 20, 30), pixels.getPixel(2, 1));
        }
        Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), bmp.GetPixel(2, 1).ToArgb());
    }
}
