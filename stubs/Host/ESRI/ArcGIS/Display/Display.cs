// Stand-in for the host's display library (ESRI.ArcGIS.Display): colours and symbols as plain
// values, and a screen display that draws polylines, points and text with System.Drawing
// through its display transformation (map extent to the pixels of the map panel).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ESRI.ArcGIS.Geometry;
using stdole;

namespace ESRI.ArcGIS.Display
{
    public enum esriScreenCache : short { esriNoScreenCache = -1, esriAllScreenCaches = -2 }
    public enum esriSimpleMarkerStyle { esriSMSCircle = 0, esriSMSSquare = 1, esriSMSCross = 2, esriSMSX = 3, esriSMSDiamond = 4 }
    public enum esriTextVerticalAlignment { esriTVATop = 0, esriTVACenter = 1, esriTVABaseline = 2, esriTVABottom = 3 }

    public interface IColor { int RGB { get; set; } }
    public interface IRgbColor : IColor { int Red { get; set; } int Green { get; set; } int Blue { get; set; } }

    public class RgbColorClass : IRgbColor
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public int RGB
        {
            get { return Red | Green << 8 | Blue << 16; }
            set { Red = value & 0xFF; Green = value >> 8 & 0xFF; Blue = value >> 16 & 0xFF; }
        }
    }

    public interface ISymbol { }
    public interface ILineSymbol : ISymbol { double Width { get; set; } IColor Color { get; set; } }
    public interface ISimpleLineSymbol : ILineSymbol { }
    public interface IMarkerSymbol : ISymbol { double Size { get; set; } IColor Color { get; set; } }
    public interface ISimpleMarkerSymbol : IMarkerSymbol { esriSimpleMarkerStyle Style { get; set; } }
    public interface ITextPath { }
    public interface ISimpleTextSymbol { ITextPath TextPath { get; set; } }

    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("C7A1E5B3-6A2F-4C0B-9E41-7D2B8F3A6C03"),
     System.Runtime.InteropServices.CoClass(typeof(TextSymbolClass))]
    public interface TextSymbol : ISymbol
    {
        IFontDisp Font { get; set; }
        IColor Color { get; set; }
        esriTextVerticalAlignment VerticalAlignment { get; set; }
    }

    public class SimpleLineSymbolClass : ISimpleLineSymbol
    {
        public double Width { get; set; } = 1;
        public IColor Color { get; set; }
    }

    public class SimpleMarkerSymbolClass : ISimpleMarkerSymbol
    {
        public double Size { get; set; } = 8;
        public IColor Color { get; set; }
        public esriSimpleMarkerStyle Style { get; set; }
    }

    public class TextSymbolClass : TextSymbol, ISimpleTextSymbol
    {
        public IFontDisp Font { get; set; }
        public IColor Color { get; set; }
        public esriTextVerticalAlignment VerticalAlignment { get; set; }
        public ITextPath TextPath { get; set; }
    }

    public class BezierTextPathClass : ITextPath { }

    public interface IDisplayTransformation
    {
        IEnvelope VisibleBounds { get; set; }
        IPoint ToMapPoint(int X, int Y);
        void FromMapPoint(IPoint mapPoint, out int X, out int Y);
    }

    public interface IDisplay
    {
        int hDC { get; }
        IDisplayTransformation DisplayTransformation { get; }
        void StartDrawing(int hDC, short cacheID);
        void FinishDrawing();
        void SetSymbol(ISymbol sym);
        void DrawPolyline(IGeometry polyline);
        void DrawPoint(IGeometry point);
        void DrawText(IGeometry shape, string text);
    }

    public interface IScreenDisplay : IDisplay
    {
        void Invalidate(IEnvelope rect, bool erase, short cacheIndex);
    }

    /// <summary>
    /// Maps the visible map extent onto a pixel frame: x grows right, y grows down on the screen
    /// and up on the map; the scale is the same both ways, the extent centred in the frame.
    /// </summary>
    public class DisplayTransformationClass : IDisplayTransformation
    {
        public IEnvelope VisibleBounds { get; set; } = new EnvelopeClass { XMin = 0, YMin = 0, XMax = 1, YMax = 1 };
        public Size DeviceFrame { get; set; } = new Size(400, 300);

        double scale
        {
            get
            {
                double w = Math.Max(VisibleBounds.Width, 1e-12), h = Math.Max(VisibleBounds.Height, 1e-12);
                return Math.Min(DeviceFrame.Width / w, DeviceFrame.Height / h);
            }
        }

        double cx { get { return (VisibleBounds.XMin + VisibleBounds.XMax) / 2; } }
        double cy { get { return (VisibleBounds.YMin + VisibleBounds.YMax) / 2; } }

        public IPoint ToMapPoint(int X, int Y)
        {
            return new PointClass { X = cx + (X - DeviceFrame.Width / 2.0) / scale, Y = cy - (Y - DeviceFrame.Height / 2.0) / scale };
        }

        public void FromMapPoint(IPoint mapPoint, out int X, out int Y)
        {
            PointF p = toPixels(mapPoint.X, mapPoint.Y);
            X = (int)Math.Round(p.X); Y = (int)Math.Round(p.Y);
        }

        public PointF toPixels(double x, double y)
        {
            return new PointF((float)(DeviceFrame.Width / 2.0 + (x - cx) * scale), (float)(DeviceFrame.Height / 2.0 - (y - cy) * scale));
        }
    }

    /// <summary>
    /// Draws on the Graphics that the host gives it while it paints the map; outside a paint it
    /// only records invalidations.
    /// </summary>
    public class ScreenDisplayClass : IScreenDisplay
    {
        ISymbol m_symbol;
        public Graphics Graphics { get; set; }
        public DisplayTransformationClass Transformation { get; } = new DisplayTransformationClass();
        public IDisplayTransformation DisplayTransformation { get { return Transformation; } }
        /// <summary>
        /// hDC is always 1 in this stub, not a device context handle as in ArcGIS.
        /// </summary>
        public int hDC { get { return 1; } }
        public event Action<IEnvelope> Invalidated;

        /// <summary>
        /// StartDrawing and FinishDrawing do nothing here, so the Draw methods paint whether or not
        /// they are called, while ArcGIS draws only between the two calls.
        /// </summary>
        public void StartDrawing(int hDC, short cacheID) { }
        public void FinishDrawing() { }
        public void SetSymbol(ISymbol sym) { m_symbol = sym; }
        /// <summary>
        /// The erase flag and cache index are ignored here; ArcGIS uses them to choose whether to
        /// erase and which screen cache to redraw.
        /// </summary>
        public void Invalidate(IEnvelope rect, bool erase, short cacheIndex) { Invalidated?.Invoke(rect); }

        static Color color(IColor c)
        {
            var rgb = c as IRgbColor;
            return rgb == null ? Color.Black : Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue);
        }

        public void DrawPolyline(IGeometry polyline)
        {
            var line = m_symbol as ILineSymbol;
            var parts = polyline as IGeometryCollection;
            if (Graphics == null || parts == null) return;
            using (var pen = new Pen(color(line?.Color), (float)(line?.Width ?? 1)))
                for (int i = 0; i < parts.GeometryCount; i++)
                {
                    var pc = (IPointCollection)parts.get_Geometry(i);
                    var pts = Enumerable.Range(0, pc.PointCount).Select(k => Transformation.toPixels(pc.get_Point(k).X, pc.get_Point(k).Y)).ToArray();
                    if (pts.Length > 1) Graphics.DrawLines(pen, pts);
                }
        }

        public void DrawPoint(IGeometry point)
        {
            var marker = m_symbol as IMarkerSymbol;
            var p = point as IPoint;
            if (Graphics == null || p == null) return;
            // Every marker is drawn as a filled square of Size pixels whatever its Style, unlike
            // ArcGIS, which draws circles, crosses, diamonds and the rest by the style.
            float s = (float)(marker?.Size ?? 4);
            PointF c = Transformation.toPixels(p.X, p.Y);
            using (var brush = new SolidBrush(color(marker?.Color)))
                Graphics.FillRectangle(brush, c.X - s / 2, c.Y - s / 2, s, s);
        }

        public void DrawText(IGeometry shape, string text)
        {
            var sym = m_symbol as TextSymbol;
            var p = shape as IPoint;
            if (Graphics == null || p == null) return;
            var fd = sym?.Font as StdFontClass;
            using (var font = new Font(fd?.Name ?? "Arial", fd?.Size ?? 9f))
            using (var brush = new SolidBrush(color(sym?.Color)))
            {
                PointF c = Transformation.toPixels(p.X, p.Y);
                SizeF size = Graphics.MeasureString(text, font);
                // The text is always centred on the point; the symbol's VerticalAlignment and
                // TextPath are ignored here, though ArcGIS places text by them.
                Graphics.DrawString(text, font, brush, c.X - size.Width / 2, c.Y - size.Height / 2);
            }
        }
    }
}

namespace stdole
{
    /// <summary>A font as the host's OLE font: its name and size.</summary>
    public class StdFontClass : IFontDisp
    {
        public string Name { get; set; }
        public float Size { get; set; }
    }
}

namespace ESRI.ArcGIS.ADF.COMSupport
{
    public static class OLE
    {
        public static IFontDisp GetIFontDispFromFont(Font font) { return new StdFontClass { Name = font.Name, Size = font.SizeInPoints }; }
    }
}
