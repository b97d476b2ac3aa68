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
            Bitmap page = new Bitmap(panel.Width, panel.Height);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                Helpers.call(form, "printPage", null, new PrintPageEventArgs(g, Rectangle.Empty, Rectangle.Empty, null));
            }

            double scale = draw.getScale();
            int height = panel.Height;
            Func<double, double, Rectangle> near = (x, y) => new Rectangle((int)(x * scale) - 2, (int)(height - y * scale) - 2, 5, 5);
            Assert.NotEqual(0, Helpers.darkPixels(page, near(25, 25)));     // the lone line
            Assert.NotEqual(0, Helpers.darkPixels(page, near(50, 45)));     // the circle's bottom
            Assert.NotEqual(0, Helpers.darkPixels(page, near(42.5, 10)));   // the arc's start
            Assert.Equal(0, Helpers.darkPixels(page, near(40, 25)));
            Assert.NotEqual(0, Helpers.darkPixels(page, new Rectangle(10, 10, 100, 20)));  // "sample.dxf"
        });
    }

    [Fact]
    public void fileSplitterChunksFollowEachOther()
    {
        string[] tokens = Enumerable.Repeat("Polyline,1,2,3,4", 20000).SelectMany(r => r.Split(',')).ToArray();
        object splitter = Activator.CreateInstance(typeof(Draw).Assembly.GetType("simpleViewer.fileSplitter"), new object[] { tokens });
        List<string>[] chunks = (List<string>[])Helpers.call(splitter, "returnList");
        Assert.True(chunks.Count(c => c != null) > 1);
        Assert.Equal(tokens, chunks.Where(c => c != null).SelectMany(c => c));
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
