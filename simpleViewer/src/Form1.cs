using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace simpleViewer
{
    /// <summary>
    /// The viewer's main window. It starts dllProxy, which reads a drawing through the reader
    /// library, and sortvectorentities, which chains its lines into polylines; both answer
    /// requests on named pipes and hand their data over in mmap.dat. Draw paints the result on the
    /// panel.
    /// </summary>
    public class Form1 : Form
    {
        // Inset of the fitted drawing when Options' "Use Margin Padding" is on.
        const int marginPadding = 20;
        Draw draw;
        Form3 optionsForm;
        dragRectangle overlay;
        NamedPipeServerStream dllPipe;
        NamedPipeServerStream sortPipe;
        MMF mmf;
        // What the last open gave, kept for every redraw: the file, the fit, the reader's records
        // and the sorter's polylines.
        string fileName = "";
        string delta = "";
        List<string[]> records = new List<string[]>();
        string sorted = "";

        public Form1()
        {
            InitializeComponent();
            draw = new Draw(ref panel);
            overlay = new dragRectangle(panel.Width, panel.Height, this, panel);
            overlay.mouseButtonReleased += overlay_mouseButtonReleased;
            overlay.BackColor = panel.BackColor;
            panel.Controls.Add(overlay);
            mmf = new MMF();
            dllPipe = startHelper("dllProxy.exe", "dxfreader.dll");
            sortPipe = startHelper("sortvectorentities.exe", "");
        }

        public Panel returnPanel()
        {
            return panel;
        }

        public void setOptionsFormToNull()
        {
            optionsForm = null;
        }

        /// <summary>
        /// Starts a helper and opens the server end of the pipe whose name the helper writes into
        /// namedpipe.dat for its peer.
        /// </summary>
        private NamedPipeServerStream startHelper(string exeName, string arguments)
        {
            File.WriteAllText("namedpipe.dat", "");
            new startProcess(exeName, arguments);
            string pipeName = "";
            while (pipeName.Length == 0)
            {
                Thread.Sleep(50);
                pipeName = File.ReadAllText("namedpipe.dat");
            }
            return new NamedPipeServerStream(pipeName);
        }

        /// <summary>
        /// The helper reads the request until this end disconnects, then connects again and writes
        /// its reply (" datacreated", " quitting") until it closes its end.
        /// </summary>
        private void request(NamedPipeServerStream pipe, string message)
        {
            byte[] buffer = Encoding.Unicode.GetBytes(message);
            pipe.WaitForConnection();
            pipe.Write(buffer, 0, buffer.Length);
            pipe.Disconnect();
            pipe.WaitForConnection();
            while (pipe.Read(buffer, 0, buffer.Length) > 0)
            {
            }
            pipe.Disconnect();
        }

        /// <summary>
        /// "left,top,right,bottom" of the panel, inset when Options asks for margin padding.
        /// </summary>
        private string panelRectangle()
        {
            Rectangle rect = new Rectangle(0, 0, panel.Width, panel.Height);
            if (Form3.useMargins)
                rect.Inflate(-marginPadding, -marginPadding);
            return rect.Left + "," + rect.Top + "," + rect.Right + "," + rect.Bottom;
        }

        /// <summary>
        /// Reads the drawing through dllProxy, has the sorter chain its lines and polylines, and
        /// draws it fitted to the panel.
        /// </summary>
        public void openFile(string path)
        {
            // dllProxy splits a request at spaces and the path from the rectangle at its first
            // comma, and drops a path it then cannot find without a reply, so such a path would be
            // waited on forever.
            if (path.IndexOfAny(new[] { ' ', ',' }) >= 0)
            {
                MessageBox.Show("The path must not hold a space or a comma: " + path, "Open");
                return;
            }
            fileName = path;
            request(dllPipe, "filepath " + path + "," + panelRectangle());
            // "<n> <scale,dx,dy> <m> <records>"
            string[] fields = mmf.readMMFString().Split(' ');
            delta = fields[1];
            records = splitRecords(fields[3].Split(','));
            string lines = string.Concat(records.Where(r => r[0] == "Line").Concat(records.Where(r => r[0] == "Polyline")).Select(r => string.Join(",", r) + ","));
            sorted = "";
            if (lines.Length > 0)
            {
                mmf.writeMMF(new StringBuilder(lines.Length + " " + lines));
                request(sortPipe, "sort " + lines.Length);
                // "<len> <Polyline,...>"
                sorted = mmf.readMMFString().Split(' ')[1];
                // The sorter ends after one sort, so the next one is started at once.
                sortPipe.Dispose();
                sortPipe = startHelper("sortvectorentities.exe", "");
            }
            draw.setZoomScale(1);
            draw.setShift(0, 0);
            drawing();
        }

        /// <summary>
        /// Splits "Tag,value,...,Tag,value,..." into records, each its tag followed by its values.
        /// </summary>
        private static List<string[]> splitRecords(IEnumerable<string> tokens)
        {
            List<string[]> result = new List<string[]>();
            List<string> record = new List<string>();
            foreach (string token in tokens.Where(t => t.Length > 0))
            {
                if (char.IsLetter(token[0]) && record.Count > 0)
                {
                    result.Add(record.ToArray());
                    record.Clear();
                }
                record.Add(token);
            }
            if (record.Count > 0)
                result.Add(record.ToArray());
            return result;
        }

        /// <summary>
        /// Draws the kept drawing with Draw's current transform: the sorter's polylines in
        /// fileSplitter's chunks, then the reader's arcs, circles and Bezier curves.
        /// </summary>
        private void drawing()
        {
            draw.clearScreen(Color.White);
            draw.clearPrimitiveGeometry();
            draw.setScaleDelta(delta);
            string[] tokens = sorted.Split(',');
            List<string>[] chunks = new fileSplitter(tokens).returnList();
            // Below one chunk every slot is null, and the string is drawn whole.
            IEnumerable<List<string>> parts = chunks.Any(c => c != null) ? chunks.Where(c => c != null) : new[] { tokens.ToList() };
            // A record that a chunk's last line cuts runs on into the next chunk.
            foreach (string[] record in splitRecords(parts.SelectMany(part => part)))
            {
                List<string> values = record.Skip(1).ToList();
                draw.setExtents(draw.getExtents(values));
                List<PointF> points = new List<PointF>();
                for (int i = 0; i + 1 < values.Count; i += 2)
                    points.Add(new PointF((float)Convert.ToDouble(values[i]), (float)Convert.ToDouble(values[i + 1])));
                draw.Polyline(points, false, tokens.Length);
            }
            foreach (string[] record in records)
            {
                string[] values = record.Skip(1).ToArray();
                if (record[0] == "Arc")
                    draw.Arc(values);
                if (record[0] == "Circle")
                    draw.Circle(values);
                if (record[0] == "Bezier")
                    draw.Bezier(values);
            }
            draw.combinePanels();
            overlay.setPictureBoxImage((Bitmap)draw.returnPictureBox().Image);
        }

        /// <summary>
        /// Fits the drawing to the panel again: dllProxy gives the fit for the panel's rectangle.
        /// </summary>
        private void zoomAll()
        {
            request(dllPipe, "paneldimensions " + panelRectangle());
            // "<n> <scale,dx,dy>"
            delta = mmf.readMMFString().Split(' ')[1];
            draw.setZoomScale(1);
            draw.setShift(0, 0);
            drawing();
        }

        /// <summary>
        /// Lays the overlay over the panel, to drag on with the tool; drawing() keeps the current
        /// picture in it.
        /// </summary>
        private void setTool(dragRectangle.ButtonPressed tool)
        {
            overlay.setCursor(tool);
            overlay.Show();
            overlay.BringToFront();
        }

        /// <summary>
        /// Screen points are (world * scale + delta) * zoomScale + shift, so a tool changes
        /// zoomScale and shift and the drawing is drawn again.
        /// </summary>
        private void overlay_mouseButtonReleased(object sender, boundingRectEvent e)
        {
            double zoomScale = draw.getZoomScale();
            Tuple<double, double> shift = draw.getShift();
            switch (overlay.getCursor())
            {
                case dragRectangle.ButtonPressed.zoomButton:
                    if (e.brect.Width == 0 || e.brect.Height == 0)
                        return;
                    // The box fills the panel: a screen point p becomes (p - corner) * f.
                    double f = Math.Min(panel.Width / (double)Math.Abs(e.brect.Width), panel.Height / (double)Math.Abs(e.brect.Height));
                    int left = Math.Min(e.brect.Left, e.brect.Right);
                    int top = Math.Min(e.brect.Top, e.brect.Bottom);
                    draw.setZoomScale((float)(zoomScale * f));
                    draw.setShift((float)((shift.Item1 - left) * f), (float)((shift.Item2 - top) * f));
                    break;
                case dragRectangle.ButtonPressed.zoomOutButton:
                    // Halves about the release point, which stays where it is.
                    draw.setZoomScale((float)(zoomScale / 2));
                    draw.setShift((float)((shift.Item1 + e.X) / 2), (float)((shift.Item2 + e.Y) / 2));
                    break;
                case dragRectangle.ButtonPressed.panButton:
                    draw.setShift((float)(shift.Item1 + e.X - e.brect.X), (float)(shift.Item2 + e.Y - e.brect.Y));
                    break;
            }
            drawing();
        }

        /// <summary>
        /// Draws every entity that Draw recorded onto the page, by its geomType value (0 LINE,
        /// 1 BEZIER, 2 ARC, 3 CIRCLE), with the file's name as header.
        /// </summary>
        private void printPage(object sender, PrintPageEventArgs e)
        {
            draw.setPrintEvent(e);
            foreach (KeyValuePair<long, List<float>> entity in draw.getDictionary().Where(kv => kv.Key != 0))
            {
                List<float> r = entity.Value;
                switch ((int)r[0])
                {
                    case 0:
                        draw.Line(r[1], r[2], r[3], r[4]);
                        break;
                    case 1:
                        draw.Bezier(r[1], r[2], r[3], r[4], r[5], r[6], r[7], r[8]);
                        break;
                    case 2:
                        draw.Arc(r[1], r[2], r[3], r[4], r[5]);
                        break;
                    case 3:
                        draw.Circle(r[1], r[2], r[3]);
                        break;
                }
            }
            draw.printHeaderMetadata(Path.GetFileName(fileName), 10, 10);
            draw.clearPrintEvent();
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "DXF files (*.dxf)|*.dxf";
            if (dialog.ShowDialog() == DialogResult.OK)
                openFile(dialog.FileName);
        }

        private void btnZoom_Click(object sender, EventArgs e)
        {
            setTool(dragRectangle.ButtonPressed.zoomButton);
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            setTool(dragRectangle.ButtonPressed.zoomOutButton);
        }

        private void btnZoomAll_Click(object sender, EventArgs e)
        {
            overlay.setCursor(dragRectangle.ButtonPressed.zoomAllButton);
            overlay.Hide();
            zoomAll();
        }

        private void btnPan_Click(object sender, EventArgs e)
        {
            setTool(dragRectangle.ButtonPressed.panButton);
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            PrintDocument document = new PrintDocument();
            document.PrintPage += printPage;
            try
            {
                document.Print();
            }
            catch (InvalidPrinterException ex)
            {
                MessageBox.Show(ex.Message, "Print");
            }
        }

        private void btnOptions_Click(object sender, EventArgs e)
        {
            // One options dialog at a time; Form3 clears the field when it closes.
            if (optionsForm == null)
            {
                optionsForm = new Form3(this);
                optionsForm.Show();
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            request(dllPipe, "quit");
            request(sortPipe, "quit");
            dllPipe.Dispose();
            sortPipe.Dispose();
            draw.closeGraphicsObjects();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnOpen = new System.Windows.Forms.ToolStripButton();
            this.btnZoom = new System.Windows.Forms.ToolStripButton();
            this.btnZoomOut = new System.Windows.Forms.ToolStripButton();
            this.btnZoomAll = new System.Windows.Forms.ToolStripButton();
            this.btnPan = new System.Windows.Forms.ToolStripButton();
            this.btnPrint = new System.Windows.Forms.ToolStripButton();
            this.btnOptions = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.BackColor = System.Drawing.Color.White;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(800, 600);
            this.panel.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOpen,
            this.btnZoom,
            this.btnZoomOut,
            this.btnZoomAll,
            this.btnPan,
            this.btnPrint,
            this.btnOptions});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabIndex = 1;
            // 
            // btnOpen
            // 
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Text = "Open";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnZoom
            // 
            this.btnZoom.Name = "btnZoom";
            this.btnZoom.Text = "Zoom";
            this.btnZoom.Click += new System.EventHandler(this.btnZoom_Click);
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.Text = "Zoom Out";
            this.btnZoomOut.Click += new System.EventHandler(this.btnZoomOut_Click);
            // 
            // btnZoomAll
            // 
            this.btnZoomAll.Name = "btnZoomAll";
            this.btnZoomAll.Text = "Zoom All";
            this.btnZoomAll.Click += new System.EventHandler(this.btnZoomAll_Click);
            // 
            // btnPan
            // 
            this.btnPan.Name = "btnPan";
            this.btnPan.Text = "Pan";
            this.btnPan.Click += new System.EventHandler(this.btnPan_Click);
            // 
            // btnPrint
            // 
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Text = "Print";
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnOptions
            // 
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Text = "Options";
            this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 625);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "simpleViewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnOpen;
        private System.Windows.Forms.ToolStripButton btnZoom;
        private System.Windows.Forms.ToolStripButton btnZoomOut;
        private System.Windows.Forms.ToolStripButton btnZoomAll;
        private System.Windows.Forms.ToolStripButton btnPan;
        private System.Windows.Forms.ToolStripButton btnPrint;
        private System.Windows.Forms.ToolStripButton btnOptions;
    }
}
