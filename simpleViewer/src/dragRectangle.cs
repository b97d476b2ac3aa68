/*
 * Turns a borderless form embedded in another control into a drag surface over a picture box. The
 * host picks a mode with setCursor. In pan, zoom or zoom-out mode a press records a start point,
 * each move updates a signed width and height, and the release raises mouseButtonReleased with
 * that rectangle and the release point. The three mouse handlers share boundingRect and the flip
 * flags, and vvPaint reads them to draw a dashed red box in the zoom modes or a red line in pan
 * mode. Press and release coordinates are shifted by 5 pixels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using pixelProcessor;




namespace simpleViewer
{
    /// <summary>
    /// The form is non-top-level and borderless so a host can place it inside another control; the
    /// picture box it holds receives all mouse and paint events.
    /// </summary>
    public class dragRectangle : Form
    {
        /// <summary>
        /// Modes set through setCursor; getCursor returns the last one stored in bp.
        /// </summary>
        public enum ButtonPressed
        {
            panButton,
            zoomButton,
            zoomOutButton,
            zoomAllButton,
            selectButton,
            normal
        }

        public delegate void vvMouseUpHandler(object sender, boundingRectEvent e);
        private PictureBox pb;
        /// <summary>
        /// Origin is the press point minus 5 on each axis; width and height are the signed drag
        /// distance from the press, negative when dragging left or up.
        /// </summary>
        private Rectangle boundingRect;
        /// <summary>
        /// Scratch copy of boundingRect with its origin moved so that width and height are
        /// positive, used only while painting.
        /// </summary>
        private Rectangle flipRC;
        private Point endPT;
        private bool mouseLeftButtonDown;
        private bool panButtonPressed;
        private bool zoomButtonPressed;
        private bool zoomOutButtonPressed;
        private bool selectButtonPressed;
        private bool zoomAllButtonPressed;
        private ButtonPressed bp = ButtonPressed.normal;
        /// <summary>
        /// True while the latest move ended left of the press (flipWidth) or above it (flipHeight);
        /// a move with zero extent on an axis leaves that flag unchanged.
        /// </summary>
        private bool flipWidth = false;
        private bool flipHeight = false;
        private Form mainForm;
        public event vvMouseUpHandler mouseButtonReleased;

        private IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public dragRectangle(int width, int height, Form form, Panel panel)
        {

            mainForm = form;
            InitializeComponent();
            pb = new PictureBox();
            pb.MouseDown += vvMouseDown;
            pb.MouseMove += vvMouseMove;
            pb.MouseUp += vvMouseUp;
            pb.Paint += vvPaint;
            pb.Left = 0;
            pb.Top = 0;
            pb.Width = width;
            pb.Height = height;
            boundingRect = new Rectangle();
            boundingRect.X = 0;
            boundingRect.Y = 0;
            flipRC = new Rectangle();

            Height = height;
            Width = width;
            Left = 0;
            Top = 0;
            // TopLevel must be false before this form can be added to another control's Controls
            // collection.
            TopLevel = false;
            Controls.Add(pb);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            mouseLeftButtonDown = false;
        }

        public void setPictureBoxImage(Bitmap bmp)
        {
            pb.Image = bmp;
        }

        void vvMouseDown(object sender, MouseEventArgs e)
        {
            // The chain groups as (zoom == zoomOut) == pan. With the flag sets setCursor leaves,
            // it is true only when exactly one of pan, zoom or zoom-out is set. In normal, select
            // or zoom-all mode every flag is false, (false == false) == false gives false, and the
            // press is ignored.
            if (!(zoomButtonPressed == zoomOutButtonPressed == panButtonPressed))
                return;
            // Set by a press of any mouse button; vvMouseMove and vvPaint act only while it is
            // true.
            mouseLeftButtonDown = true;
            // Example: a press at (100, 100) stores origin (95, 95).
            boundingRect.X = checked(e.X - 5);
            boundingRect.Y = checked(e.Y - 5);
            // A click without a move reports no size, not the last drag's.
            boundingRect.Size = Size.Empty;
            pb.Invalidate();
        }
        /// <summary>
        /// Copies the panel's position and size, which are relative to the panel's own parent, onto
        /// the picture box inside this form.
        /// </summary>
        public void setPictureBoxDim(Panel pnl)
        {
            pb.Left = pnl.Left;
            pb.Top = pnl.Top;
            pb.Width = pnl.Width;
            pb.Height = pnl.Height;
        }

        /// <summary>
        /// Each case clears the other mode flags so that at most one stays true, which the press
        /// and release gate depends on. Cursor files are loaded from paths relative to the working
        /// directory.
        /// </summary>
        public void setCursor(ButtonPressed bp)
        {
            switch (bp)
            {
                case ButtonPressed.panButton:
                    this.Cursor = new Cursor("resources/pan5.cur");
                    panButtonPressed = true;
                    zoomButtonPressed = zoomOutButtonPressed = zoomAllButtonPressed = false;
                    this.bp = ButtonPressed.panButton;
                    break;
                case ButtonPressed.zoomButton:
                    this.Cursor = new Cursor("resources/zoom2.cur");
                    zoomButtonPressed = true;
                    panButtonPressed = zoomOutButtonPressed = zoomAllButtonPressed = false;
                    this.bp = ButtonPressed.zoomButton;
                    break;
                case ButtonPressed.zoomOutButton:
                    this.Cursor = new Cursor("resources/zoomout.cur");
                    zoomOutButtonPressed = true;
                    zoomButtonPressed = panButtonPressed = zoomAllButtonPressed = false;
                    this.bp = ButtonPressed.zoomOutButton;
                    break;
                case ButtonPressed.zoomAllButton:

                    zoomAllButtonPressed = true;
                    zoomOutButtonPressed = zoomButtonPressed = panButtonPressed = false;
                    this.bp = ButtonPressed.zoomAllButton;
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    break;
                case ButtonPressed.selectButton:
                    this.Cursor = new Cursor("resources/pick7.cur");
                    zoomAllButtonPressed = zoomOutButtonPressed = zoomButtonPressed = panButtonPressed = false;
                    break;
                case ButtonPressed.normal:
                    zoomAllButtonPressed = zoomOutButtonPressed = zoomButtonPressed = panButtonPressed = false;
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    this.bp = ButtonPressed.normal;
                    break;
                default:
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    this.bp = ButtonPressed.normal;
                    break;
            }
        }

        public ButtonPressed getCursor()
        {
            return bp;
        }
        /// <summary>
        /// Same gate as vvMouseDown, so a release is reported only in pan, zoom or zoom-out mode.
        /// </summary>
        void vvMouseUp(object sender, MouseEventArgs e)
        {
            if (!(zoomButtonPressed == zoomOutButtonPressed == panButtonPressed))
                return;
            mouseLeftButtonDown = false;
            flipHeight= false;
            flipWidth = false;
            boundingRectEvent b = new boundingRectEvent();
            b.brect = boundingRect;
            b.X = checked(e.X - 5);
            b.Y = checked(e.Y - 5);
            // The event is invoked directly, so a handler must be subscribed before the first
            // release in those modes.
            mouseButtonReleased(sender, b);
        }
        void vvMouseMove(object sender, MouseEventArgs e)
        {
            if (!mouseLeftButtonDown)
                return;
            endPT = e.Location;
            // Subtracting 5 again cancels the offset stored at press, giving the raw distance.
            // Example: origin (95, 95), move to (130, 80): width 130 - 95 - 5 = 30, height 80 - 95
            // - 5 = -20, so flipHeight becomes true.
            boundingRect.Width = checked(endPT.X - boundingRect.X - 5);
            boundingRect.Height = checked(endPT.Y - boundingRect.Y - 5);
            if (boundingRect.Width< 0)
            {
                flipWidth = true;
            }
            if (boundingRect.Height < 0)
            {
                flipHeight = true;
            }
            if (boundingRect.Width > 0)
            {
                flipWidth = false;
            }
            if (boundingRect.Height >0)
            {
                flipHeight = false;
            }
            pb.Invalidate();
        }

        void vvPaint(object sender, PaintEventArgs e)
        {
            // Restricts drawing to this form's client area.
            e.Graphics.SetClip(this.ClientRectangle);
            // The dashed box is drawn only during a drag in zoom or zoom-out mode.
            if (mouseLeftButtonDown && !panButtonPressed && (!zoomAllButtonPressed) && (zoomOutButtonPressed || zoomButtonPressed)) {
                using (Pen pen = new Pen(Color.Red, 1f))
                {
                // Two-pixel dashes separated by two-pixel gaps.
                pen.DashPattern = new float[4]
                {
            2f,
            2f,
            2f,
            2f
                };
                // A flipped axis has its origin moved back by the extent's magnitude so the
                // rectangle is drawn with positive size. Example: origin (95, 95) with size 30 by
                // -20 becomes origin (95, 75) with size 30 by 20.
                if (flipWidth || flipHeight)
                {
                    flipRC = boundingRect;
                    if (flipWidth && flipHeight)
                    {
                        flipRC.X = checked(boundingRect.X - Math.Abs(boundingRect.Width));
                        flipRC.Y = checked(boundingRect.Y - Math.Abs(boundingRect.Height));
                        flipRC.Width = Math.Abs(boundingRect.Width);
                        flipRC.Height = Math.Abs(boundingRect.Height);
                        e.Graphics.DrawRectangle(pen, flipRC);
                    }
                    else if (flipWidth)
                    {
                        flipRC.X = checked(boundingRect.X - Math.Abs(boundingRect.Width));
                        flipRC.Width = Math.Abs(boundingRect.Width);
                        e.Graphics.DrawRectangle(pen, flipRC);
                    }
                    else if (flipHeight)
                    {
                        flipRC.Y = checked(boundingRect.Y - Math.Abs(boundingRect.Height));
                        flipRC.Height = Math.Abs(boundingRect.Height);
                        e.Graphics.DrawRectangle(pen, flipRC);
                    }
                  }
                else
                {
                    e.Graphics.DrawRectangle(pen, boundingRect);
                }
                }
             }
                 else if (mouseLeftButtonDown && panButtonPressed && (boundingRect.Left != boundingRect.Right))
                {
                    // In pan mode a line runs from the press point toward the current point. It is
                    // skipped while the width is zero, because the condition compares Left with
                    // Right.
                    using (Pen pen = new Pen(Color.Red, 1f))
                    {
                checked {
                     // The endpoints are shifted 5 left and 3 down from the stored values.
                     // Example: origin (95, 95) with size 30 by -20 gives a line from (90, 98) to
                     // (120, 78).
                     e.Graphics.DrawLine(pen, boundingRect.Left - 5, boundingRect.Top + 3, boundingRect.Right - 5, boundingRect.Bottom + 3);
                      
                }
                    }
             }
                 
            // Passes the picture box's paint arguments to the form's own OnPaint, which raises
            // this form's Paint event.
            base.OnPaint(e);
            }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion


     }

    /// <summary>
    /// Raised by dragRectangle on release: brect is the press point with the signed width and height
    /// of the drag, X and Y the release point.
    /// </summary>
    public class boundingRectEvent : EventArgs
    {
        public Rectangle brect;
        /// <summary>
        /// Carries the same 5-pixel offset as brect's origin, so X minus brect.X equals brect.Width
        /// when the release happens where the last move ended.
        /// </summary>
        public int X;
        public int Y;
    }
}
