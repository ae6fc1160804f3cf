using System;
using System.IO;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using UtilCS;
using Xunit;

namespace Tests
{
    public class UtilTests
    {
        [Fact]
        public void SeismicLineRasterLoadsTheRasterOfAFileUrl()
        {
            TestHost.start();
            string dir = TestHost.folder("rasters");
            File.WriteAllText(Path.Combine(dir, "Line7.asc"), TestHost.LineRaster);
            var ws = Util.rasterWorkspaceFactory().OpenFromFile(dir, 0);

            var raster = new SeismicLineRaster(ws, "ignored", new Uri(Path.Combine(dir, "Line7.asc")).AbsoluteUri);

            Assert.Equal(Path.Combine(dir, "Line7.asc"), raster.rasterPath);
            var band = ((IRasterBandCollection)raster.rasterDataset).Item(0);
            band.ComputeStatsAndHist();
            Assert.Equal(-8, band.Statistics.Minimum);
            Assert.Equal(5, band.Statistics.Maximum);
        }
    }
}
