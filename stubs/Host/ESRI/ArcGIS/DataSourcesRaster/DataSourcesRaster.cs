// Stand-in for the host's raster data (ESRI.ArcGIS.DataSourcesRaster): a raster dataset read from
// an ESRI ASCII grid file, one grid a band, with statistics and a histogram computed from the
// cells, and the factory that opens any folder as a raster workspace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public interface IRasterWorkspace { IRasterDataset OpenRasterDataset(string Name); }
    public interface IRasterDataset { IRaster CreateDefaultRaster(); }
    public interface IRaster { }
    public interface IRasterBandCollection { int Count { get; } IRasterBand Item(int Index); }
    public interface IRasterStatistics { double Minimum { get; } double Maximum { get; } double Mean { get; } }
    public interface IRasterHistogram { object Counts { get; } }

    public interface IRasterBand
    {
        string Bandname { get; }
        void ComputeStatsAndHist();
        IRasterStatistics Statistics { get; }
        IRasterHistogram Histogram { get; }
    }

    [ProgId("esriDataSourcesRaster.RasterWorkspaceFactory")]
    public class RasterWorkspaceFactoryClass : FolderWorkspaceFactory
    {
        public override esriWorkspaceType WorkspaceType { get { return esriWorkspaceType.esriFileSystemWorkspace; } }
    }

    class RasterStatistics : IRasterStatistics
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double Mean { get; set; }
    }

    class RasterHistogram : IRasterHistogram { public object Counts { get; set; } }

    /// <summary>One grid of cells; NODATA cells are left out of statistics and histogram.</summary>
    public class AsciiGridBand : IRasterBand
    {
        internal readonly double[] m_cells;
        readonly double m_noData;
        RasterStatistics m_stats;
        RasterHistogram m_hist;

        internal AsciiGridBand(string name, double[] cells, double noData) { Bandname = name; m_cells = cells; m_noData = noData; }

        public string Bandname { get; }
        public IRasterStatistics Statistics { get { return m_stats; } }
        public IRasterHistogram Histogram { get { return m_hist; } }

        /// <summary>256 bins spread evenly from the minimum to the maximum.</summary>
        public void ComputeStatsAndHist()
        {
            var v = m_cells.Where(c => c != m_noData).ToArray();
            if (v.Length == 0) throw new COMException("Band " + Bandname + " has no data");
            m_stats = new RasterStatistics { Minimum = v.Min(), Maximum = v.Max(), Mean = v.Average() };
            var counts = new double[256];
            double span = m_stats.Maximum - m_stats.Minimum;
            foreach (var c in v)
                counts[span == 0 ? 0 : Math.Min(255, (int)((c - m_stats.Minimum) / span * 256))]++;
            m_hist = new RasterHistogram { Counts = counts };
        }
    }

    public class AsciiGridRasterDataset : IRasterDataset, IRaster, IRasterBandCollection, IDataset, IGeoDataset
    {
        readonly List<AsciiGridBand> m_bands = new List<AsciiGridBand>();
        readonly IWorkspace m_workspace;
        readonly EnvelopeClass m_extent = new EnvelopeClass();

        internal AsciiGridRasterDataset(string file, IWorkspace ws)
        {
            m_workspace = ws;
            Name = Path.GetFileNameWithoutExtension(file);
            var tokens = File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int t = 0;
            while (t < tokens.Length)
            {
                var header = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                while (t < tokens.Length && char.IsLetter(tokens[t][0]))
                {
                    header[tokens[t]] = double.Parse(tokens[t + 1], CultureInfo.InvariantCulture);
                    t += 2;
                }
                int n = (int)header["ncols"] * (int)header["nrows"];
                var cells = tokens.Skip(t).Take(n).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                t += n;
                double noData;
                if (!header.TryGetValue("NODATA_value", out noData)) noData = -9999;
                m_bands.Add(new AsciiGridBand("Band_" + (m_bands.Count + 1), cells, noData));
                // A header that gives xllcenter and yllcenter instead of the corners leaves the
                // origin at 0 here, while ArcGIS reads those centre coordinates as well.
                double x0 = header.ContainsKey("xllcorner") ? header["xllcorner"] : 0, y0 = header.ContainsKey("yllcorner") ? header["yllcorner"] : 0;
                double cs = header.ContainsKey("cellsize") ? header["cellsize"] : 1;
                m_extent.PutCoords(x0, y0, x0 + cs * header["ncols"], y0 + cs * header["nrows"]);
            }
        }

        public string Name { get; }
        public string BrowseName { get { return Name; } }
        public esriDatasetType Type { get { return esriDatasetType.esriDTRasterDataset; } }
        public IWorkspace Workspace { get { return m_workspace; } }
        /// <summary>
        /// The spatial reference is always unknown in this stub; ArcGIS takes it from a .prj file
        /// beside the grid when one is there.
        /// </summary>
        public ISpatialReference SpatialReference { get { return new UnknownCoordinateSystemClass(); } }
        public IEnvelope Extent { get { return m_extent; } }
        public IRaster CreateDefaultRaster() { return this; }
        public int Count { get { return m_bands.Count; } }
        public IRasterBand Item(int Index) { return m_bands[Index]; }
    }
}
