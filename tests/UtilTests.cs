/*
 * Tests the utility code: loading a seismic line raster from a file URL, a plain name, a name urn
 * or a geodatabase URL; finding seismic layers below nested group layers; turning paths relative
 * or absolute against the document's folder; and clamping and snapping a slice's number and
 * position. Each test calls TestHost.start first so a running application is set, and builds its
 * inputs in a fresh temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ToolbarProxy;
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

            // The name argument does not match the file, so the raster has to come from the URL,
            // which is turned back into a local path.
            var raster = new SeismicLineRaster(ws, "ignored", new Uri(Path.Combine(dir, "Line7.asc")).AbsoluteUri);

            Assert.Equal(Path.Combine(dir, "Line7.asc"), raster.rasterPath);
            var band = ((IRasterBandCollection)raster.rasterDataset).Item(0);
            band.ComputeStatsAndHist();
            // The grid's cells run from -8 to 5; the -9999 cell is the grid's NODATA value, so it
            // is left out of the statistics.
            Assert.Equal(-8, band.Statistics.Minimum);
            Assert.Equal(5, band.Statistics.Maximum);
        }
    
        [Fact]
        public void SeismicLineRasterFindsRastersByNameUrnAndGeodatabaseUrlAndRejectsABadUrn()
        {
            TestHost.start();
            string gdb = TestHost.seismicGdb();
            var ws = Util.gdbWorkspaceFactory().OpenFromFile(gdb, 0);

            // With an empty URL the raster is looked up by the given name in the geodatabase.
            Assert.NotNull(new SeismicLineRaster(ws, "Line1", "").rasterDataset);
            Assert.NotNull(new SeismicLineRaster(ws, "ignored", "urn:name:Line1").rasterDataset);
            var fromUrl = new SeismicLineRaster(ws, "ignored", new Uri(Path.Combine(gdb, "Line1")).AbsoluteUri);
            Assert.NotNull(fromUrl.rasterDataset);
            Assert.Equal(Path.Combine(gdb, "Line1"), fromUrl.rasterPath);
            // A missing raster gives no dataset but still a path, built with a backslash whatever
            // the platform.
            var missing = new SeismicLineRaster(ws, "Line9", "");
            Assert.Null(missing.rasterDataset);
            Assert.Equal(gdb + "\\Line9", missing.rasterPath);
            // An urn that is not of the name form throws, and the message shows the expected
            // urn:name form.
            Assert.Contains("urn:name:MyRaster", Assert.Throws<Exception>(() => new SeismicLineRaster(ws, "x", "urn:id:Line1")).Message);
        }

        [Fact]
        public void LayerSearchesFindLayersBelowNestedGroups()
        {
            var app = TestHost.start();
            var inner = new GroupLayerClass { Name = "inner" };
            var slice = new SliceLayer();
            inner.Add(slice);
            var outer = new GroupLayerClass { Name = "outer" };
            outer.Add(new FeatureLayerClass());
            outer.Add(inner);
            outer.Add(new GroupLayerClass { Name = "after" });
            var line = new LineLayer();
            app.MxDocument.Map.AddLayer(outer);
            app.MxDocument.Map.AddLayer(line);

            // The expected order puts the top-level line before the nested slice. The plain
            // feature layer and the empty group named after add nothing to the result.
            Assert.Equal(new ISeismicLayer[] { line, slice }, FindLayers.findLayers<ISeismicLayer>(app.MxDocument.Map));
            Assert.Equal(new ISeismicLayer[] { line, slice }, Util.findLayers<ISeismicLayer>());
            Assert.Equal(new ISeismicLayer[] { line, slice }, Toolbars.UtilGSX.findLayers<ISeismicLayer>());
            Assert.Same(inner, Toolbars.UtilGSX.findParent(slice));
            // The findPath checks run only after the viewer's TOCChanged has been called.
            new LandeRex.Viewer().TOCChanged();
            Assert.Equal(new ILayer[] { outer, inner, slice }, Toolbars.UtilGSX.findPath(slice));
            Assert.Equal(new ILayer[] { outer, inner, slice }, Toolbars.Visitor.findPath(slice));
        }

        [Fact]
        public void PathsConvertBetweenRelativeAndAbsolute()
        {
            var app = TestHost.start();
            string gdb = TestHost.seismicGdb();
            string data = Path.GetDirectoryName(gdb);
            app.MxDocument.Folder = data;
            var ws = Util.gdbWorkspaceFactory().OpenFromFile(gdb, 0);

            // A relative path is resolved against the folder that holds the .gdb, whether the
            // geodatabase is given as a path or as an opened workspace.
            Assert.Equal(Path.Combine(data, "cube1.brick"), Util.convertPathToAbsolutePath(gdb, "cube1.brick"));
            Assert.Equal(Path.Combine(data, "cube1.brick"), Util.convertPathToAbsolutePath(ws, "cube1.brick"));
            // With no workspace, the path is resolved against the document's folder.
            Assert.Equal(Path.Combine(data, "x", "y.sgy"), Util.convertPathToAbsolutePath("x/y.sgy"));
            Assert.Equal("/abs/y.sgy", Util.convertPathToAbsolutePath(gdb, "/abs/y.sgy"));
            // A workspace that is a plain raster folder rather than a geodatabase gives null.
            Assert.Null(Util.convertPathToAbsolutePath(Util.rasterWorkspaceFactory().OpenFromFile(data, 0), "rel"));

            // While RelativePaths is off, the path stays absolute; once it is on, the path becomes
            // ./-relative to the document folder and converts back.
            Assert.Equal(Path.Combine(data, "x", "y.sgy"), Util.convertPathToRelativeOrAbsolutePath(Path.Combine(data, "x", "y.sgy")));
            app.MxDocument.RelativePaths = true;
            string rel = Util.convertPathToRelativeOrAbsolutePath(Path.Combine(data, "x", "y.sgy"));
            Assert.Equal("./x/y.sgy", rel);
            Assert.Equal(Path.Combine(data, "x", "y.sgy"), Util.convertPathToAbsolutePath(rel));
        }

        [Fact]
        public void SliceNumberAndPositionAreClampedAndSnappedToWholeSteps()
        {
            TestHost.start();
            var slice = new SliceLayer
            {
                Rng = new double[] { 100, 300, 2 },
                XC = new double[] { 0, 0, 20, 20 },
                YC = new double[] { 0, 20, 20, 0 },
                SliceType = SliceLayer.SliceTypeE.INLINE
            };

            // Rng is low, high and step. Here 0.503 of the 200-wide range is 100.6, giving 200.6,
            // which snaps to the whole step 200. Likewise 1.2 gives 340, clamped to 300, and
            // 0.2501 gives 150.02, which snaps to 150.
            slice.Position = 0.503;
            Assert.Equal(200, slice.SliceNumber);
            slice.Position = 1.2;
            Assert.Equal(300, slice.SliceNumber);
            slice.Position = 0.2501;
            Assert.Equal(150, slice.SliceNumber);
            slice.SliceNumber = 1000;
            Assert.Equal(300, slice.SliceNumber);
            slice.SliceNumber = -5;
            Assert.Equal(100, slice.SliceNumber);
            // The slice number -5 is clamped to the low end, so the position becomes 0.
            Assert.Equal(0, slice.Position);
            slice.Rng = new double[] { 100, 300, -2 };
            // a negative step counts the steps down from the high end
            slice.Position = 0.25;
            // With the step of -2, a position of 0.25 gives 300 - 0.25 × 200 = 250.
            Assert.Equal(250, slice.SliceNumber);
            Assert.Equal(10, slice.distanceToPoint(new ESRI.ArcGIS.Geometry.PointClass { X = 5, Y = 7 }), 6);
        }
    }
}
