/*
 * Checks that seismic layers and layer metadata survive a save and load through the host's stream
 * classes, and that custom layers draw on the map. roundTrip saves into a memory stream, rewinds
 * it and loads a new object of the same type from the same bytes. Metadata objects write straight
 * onto the stream, so two of them share one stream and must be loaded in the order they were
 * saved. The drawing test sets a 300-pixel frame over a 30-unit extent and reads one pixel of the
 * result.
 */
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ToolbarProxy;
using UtilCS;
using Xunit;

namespace Tests
{
    /// <summary>Custom layers and layer metadata saved and loaded back through the host's streams, and drawn.</summary>
    public class PersistenceTests
    {
        static T roundTrip<T>(IPersistVariant layer) where T : IPersistVariant, new()
        {
            var bytes = new MemoryStreamClass();
            layer.Save(new VariantStreamIOClass(bytes));
            // Without the rewind the load would start at the end of what was just written.
            bytes.Rewind();
            var copy = new T();
            copy.Load(new VariantStreamIOClass(bytes));
            return copy;
        }

        [Fact]
        public void SliceAndLineLayersSaveAndLoadWithTheirWorkspace()
        {
            var s = TestHost.session();
            TestHost.selectAndDisplay(s, "Cubes");
            TestHost.selectAndDisplay(s, "Lines");
            var crossline = (SliceLayer)((ICompositeLayer)s.layer("Cube1")).get_Layer(1);
            // The crossline is moved off its starting slice and given a non-default ramp, so a
            // reload cannot pass on defaults.
            crossline.SliceNumber = 12;
            crossline.ColorRamp = "Gray";

            var slice = roundTrip<SliceLayer>(crossline);
            var line = roundTrip<LineLayer>((LineLayer)s.layer("Line1"));

            Assert.Equal(SliceLayer.SliceTypeE.CROSSLINE, slice.SliceType);
            Assert.Equal(12, slice.SliceNumber);
            Assert.Equal(crossline.XC, slice.XC);
            Assert.Equal(crossline.Extent.XMax, slice.Extent.XMax);
            Assert.Equal("Gray", slice.ColorRamp);
            // A loaded slice is not active, whatever the saved one was.
            Assert.False(slice.IsActive);
            Assert.Equal("Cube1", slice.CubeName);
            // The workspace is reopened from its saved path, the session's geodatabase.
            Assert.Equal(s.Gdb, slice.Workspace.PathName);
            Assert.Equal("Line1", line.Name);
            Assert.Equal(100, line.Navigation.Envelope.XMax);
            Assert.Equal(((LineLayer)s.layer("Line1")).SampleMinEffective, line.SampleMinEffective);
        }

        [Fact]
        public void AnUnknownColourRampFallsBackToTheDefaultOnLoad()
        {
            var s = TestHost.session();
            TestHost.selectAndDisplay(s, "Lines");
            var layer = (LineLayer)s.layer("Line1");
            layer.ColorRamp = "No Such Ramp";

            // A ramp name the library does not know is replaced by the default ramp when the layer
            // is loaded.
            Assert.Equal(ColorRamps.getDefaultColorRampName(), roundTrip<LineLayer>(layer).ColorRamp);
        }

        [Fact]
        public void LayerMetadataSavesAndLoadsThroughAStream()
        {
            var s = TestHost.session();
            var raster = new RasterMetaData
            {
                ElevationRasterWorkspace = Util.gdbWorkspaceFactory().OpenFromFile(s.Gdb, 0),
                ElevationRasterName = "Line1", BandName = "Band_1", ZScale = 2, ZOffset = -3, Visible = false, VerticalDomain = 2
            };
            var fc = new FeatureClassMetaData { Visible = true, ShowLabels = false, VerticalDomain = 2 };
            var bytes = new MemoryStreamClass();

            // Both objects go into one stream back to back.
            raster.Save(bytes, 1);
            fc.Save(bytes, 1);
            bytes.Rewind();
            var raster2 = new RasterMetaData();
            // Loading in the saving order reads each object's own fields; swapping the two loads
            // would read the wrong ones.
            raster2.Load(bytes);
            var fc2 = new FeatureClassMetaData();
            fc2.Load(bytes);

            Assert.Equal(s.Gdb, raster2.ElevationRasterWorkspace.PathName);
            // The elevation workspace comes back as a local database workspace on the same path.
            Assert.Equal(esriWorkspaceType.esriLocalDatabaseWorkspace, raster2.ElevationRasterWorkspace.Type);
            Assert.Equal(new object[] { "Line1", "Band_1", 2.0, -3.0, false, 2 },
                new object[] { raster2.ElevationRasterName, raster2.BandName, raster2.ZScale, raster2.ZOffset, raster2.Visible, raster2.VerticalDomain });
            Assert.Equal(new object[] { true, false, 2 }, new object[] { fc2.Visible, fc2.ShowLabels, fc2.VerticalDomain });
        }

        [Fact]
        public void CustomLayersDrawTheirOutlinesOnTheMap()
        {
            var s = TestHost.session();
            TestHost.selectAndDisplay(s, "Cubes");
            s.Map.Extent = new ESRI.ArcGIS.Geometry.EnvelopeClass { XMin = -5, YMin = -5, XMax = 25, YMax = 25 };
            // 300 pixels over the 30-unit extent gives 10 pixels a map unit.
            s.Map.Display.Transformation.DeviceFrame = new System.Drawing.Size(300, 300);
            using (var bmp = new System.Drawing.Bitmap(300, 300))
            {
                using (var g = System.Drawing.Graphics.FromImage(bmp))
                {
                    s.Map.Display.Graphics = g;
                    s.Map.Draw();
                }
                // the active inline slice runs from (10,0) to (10,20), drawn in green
                int x, y;
                // Map point (10,5) lies on the inline, so its pixel must be pure green with no
                // red.
                s.Map.Display.Transformation.FromMapPoint(new ESRI.ArcGIS.Geometry.PointClass { X = 10, Y = 5 }, out x, out y);
                Assert.Equal(255, bmp.GetPixel(x, y).G);
                Assert.Equal(0, bmp.GetPixel(x, y).R);
            }
        }
    }
}
