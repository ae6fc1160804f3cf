using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ToolbarProxy;

namespace Toolbars
{
    /// <summary>
    /// Paints the active colour ramp with two thumbs on it, at fractions 0 to 1 of its width.
    /// Dragging a thumb, or turning the mouse wheel to widen or narrow the range, reports the new
    /// fractions to ColorRampController; while it zero-centres, the thumbs stay mirrored.
    /// </summary>
    public class RangeSlider : UserControl
    {
        private double nmin_ = 0.0;
        private double nmax_ = 1.0;
        private int colorRamp_ = 0;
        private bool reverse_ = false;
        private int dragging_ = -1; // 0: low thumb, 1: high thumb

        public RangeSlider()
        {
            DoubleBuffered = true;
        }

        public double High { get { return nmax_; } }

        public void setRangeSliderPositions(double nmin, double nmax)
        {
            nmin_ = Math.Max(0.0, Math.Min(1.0, nmin));
            nmax_ = Math.Max(nmin_, Math.Min(1.0, nmax));
            Invalidate();
        }

        public void SetColorRamp(int i)
        {
            colorRamp_ = i;
            Invalidate();
        }

        public string ColorMap
        {
            set
            {
                int i = ColorRamps.getColorRampIndexFromName(value);
                if (i >= 0)
                    SetColorRamp(i);
            }
        }

        public bool Reverse
        {
            set { reverse_ = value; Invalidate(); }
        }

        /// <summary>
        /// The ramp's colours between the thumbs; below Low the first colour, above High the last.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            int w = Math.Max(ClientSize.Width, 2);
            int h = ClientSize.Height;
            List<Color> colors = new List<Color>();
            ColorRamps.getColorRampList(colorRamp_, 256, ref colors);
            if (reverse_)
                colors.Reverse();
            for (int x = 0; x < w; x++)
            {
                double f = (double)x / (w - 1);
                double t = nmax_ > nmin_ ? (f - nmin_) / (nmax_ - nmin_) : (f < nmin_ ? 0.0 : 1.0);
                int i = (int)Math.Round(Math.Max(0.0, Math.Min(1.0, t)) * (colors.Count - 1));
                using (Pen pen = new Pen(colors[i]))
                    e.Graphics.DrawLine(pen, x, 0, x, h);
            }
            drawThumb(e.Graphics, nmin_, w, h);
            drawThumb(e.Graphics, nmax_, w, h);
        }

        private void drawThumb(Graphics g, double n, int w, int h)
        {
            int x = (int)Math.Round(n * (w - 1));
            g.FillRectangle(Brushes.Black, x - 2, 0, 5, h);
            g.FillRectangle(Brushes.White, x - 1, 1, 3, h - 2);
        }

        private double fraction(int x)
        {
            return Math.Max(0.0, Math.Min(1.0, (double)x / Math.Max(ClientSize.Width - 1, 1)));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            double f = fraction(e.X);
            dragging_ = Math.Abs(f - nmin_) <= Math.Abs(f - nmax_) ? 0 : 1;
            // Thumbs on one spot: the side of the click decides which one moves.
            if (nmin_ == nmax_)
                dragging_ = f < nmin_ ? 0 : 1;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (dragging_ >= 0)
            {
                double f = fraction(e.X);
                // Zero-centred: the dragged thumb stays on its own half and the other mirrors it,
                // so the low fraction that the controller reads matches both thumbs.
                if (ColorRampController.instance().isZeroCentered())
                {
                    double n = dragging_ == 0 ? Math.Min(f, 0.5) : 1.0 - Math.Max(f, 0.5);
                    moved(n, 1.0 - n);
                }
                else if (dragging_ == 0)
                    moved(Math.Min(f, nmax_), nmax_);
                else
                    moved(nmin_, Math.Max(f, nmin_));
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            dragging_ = -1;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Each notch away from the user widens the range by 2% on both sides, towards the user
        /// narrows it.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            double d = 0.02 * e.Delta / 120;
            double nmin = Math.Max(0.0, nmin_ - d);
            double nmax = Math.Min(1.0, nmax_ + d);
            if (nmin <= nmax)
                moved(nmin, nmax);
            base.OnMouseWheel(e);
        }

        private void moved(double nmin, double nmax)
        {
            setRangeSliderPositions(nmin, nmax);
            ColorRampController.instance().rangeSlidersMoved(nmin_, nmax_);
        }
    }
}
