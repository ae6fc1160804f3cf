/*
 * Opens the three property pages through COM by ProgID and drives them in the host's order:
 * Applies, PageSite, SetObjects and Activate, then edits on the page's controls and Apply or
 * Cancel. Settings land as extensions on the layer, RasterMetaData or FeatureClassMetaData, which
 * meta reads back, or on the 3D extension the host registers under its CLSID. The Site counts
 * PageChanged calls so a test can tell the page reported its edit. Raster tests write small ASCII
 * grids into a test folder and open them through a raster workspace.
 */
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using LandeRex;
using Microsoft.VisualBasic;
using Toolbars;
using ToolbarProxy;
using UtilCS;
using Xunit;

namespace Tests
{
    /// <summary>The three property pages, as the host shows them: Applies, SetObjects, an edit, Apply or Cancel.</summary>
    public class PageTests
    {
        class Site : IComPropertyPageSite
        {
            /// <summary>
            /// Counts PageChanged calls made by the page.
            /// </summary>
            public int Changes;
            public void PageChanged() { Changes++; }
        }

        static IComPropertyPage open(string progId, Site site, params object[] objects)
        {
            var page = (IComPropertyPage)Interaction.CreateObject(progId);
            var set = new SetClass();
            foreach (var o in objects) set.Add(o);
            // A page that does not apply to the set would never be shown by the host, so the test
            // stops here in that case.
            Assert.True(page.Applies(set));
            // The site is given before SetObjects, as in the host, so the page can report changes
            // while it loads.
            page.PageSite = site;
            page.SetObjects(set);
            page.Activate();
            return page;
        }

        static T meta<T>(ILayerExtensions x) where T : class
        {
            // Returns the first extension of type T, or null when the layer holds none.
            for (int i = 0; i < x.ExtensionCount; i++)
                if (x.get_Extension(i) is T) return (T)x.get_Extension(i);
            return null;
        }

        static T control<T>(IComPropertyPage page, string name) where T : Control
        {
            // Searches nested controls too and takes the first match; a missing name throws from
            // the empty array.
            return (T)((Control)page).Controls.Find(name, true)[0];
        }

        [Fact]
        public void FeatureLayerPageShowsItsMetadataAndApplyWritesTheEdit()
        {
            var s = TestHost.session();
            var wells = (FeatureLayerClass)s.layer("Wells");
            wells.AddExtension(new FeatureClassMetaData { Visible = false, ShowLabels = true, VerticalDomain = 2 });
            var site = new Site();

            var page = open("Toolbars.FeatureClassPage", site, wells, s.Map);
            Assert.False(control<CheckBox>(page, "visibleCheckBox").Checked);
            Assert.Equal(2, control<ComboBox>(page, "verticalDomainComboBox").SelectedIndex);
            control<CheckBox>(page, "visibleCheckBox").Checked = true;
            // A single checkbox edit marks the page dirty before Apply.
            Assert.True(page.IsPageDirty);
            int refreshes = s.Map.RefreshCount;
            page.Apply();

            Assert.True(meta<FeatureClassMetaData>(wells).Visible);
            // Apply also refreshes the map and tells the site the page changed.
            Assert.True(s.Map.RefreshCount > refreshes);
            Assert.True(site.Changes > 0);
            var raster = new RasterLayerClass();
            var set = new SetClass();
            set.Add(raster);
            // A raster layer is not offered the feature class page.
            Assert.False(((IComPropertyPage)Interaction.CreateObject("Toolbars.FeatureClassPage")).Applies(set));
        }

        [Fact]
        public void FeatureLayerPageCancelWritesNothing()
        {
            var s = TestHost.session();
            var wells = (FeatureLayerClass)s.layer("Wells");

            var page = open("Toolbars.FeatureClassPage", new Site(), wells, s.Map);
            control<CheckBox>(page, "showLabelsCheckBox").Checked = false;
            page.Cancel();

            // Wells started without metadata, and Cancel discards the edit, so no extension is
            // added.
            Assert.Equal(0, wells.ExtensionCount);
            Assert.False(page.IsPageDirty);
        }

        [Fact]
        public void RasterPageWritesItsSettingsAndRemovesThemWhenBackAtTheDefaults()
        {
            var s = TestHost.session();
            string dir = TestHost.folder("rasters");
            // Dem is a two-band raster, which the band list below shows as two entries.
            File.WriteAllText(Path.Combine(dir, "Dem.asc"), TestHost.LineRaster + TestHost.LineRaster);
            var dem = new RasterLayerClass();
            dem.CreateFromDataset(((IRasterWorkspace)Util.rasterWorkspaceFactory().OpenFromFile(dir, 0)).OpenRasterDataset("Dem"));
            s.Map.AddLayer(dem);

            var page = open("Toolbars.RasterPage", new Site(), dem, s.Map);
            var rasters = control<ComboBox>(page, "elevationRasterCombo");
            // The empty first entry stands for no elevation raster; other entries are the raster
            // layers in the map.
            Assert.Equal(new object[] { "", "Dem" }, new System.Collections.ArrayList(rasters.Items).ToArray());
            rasters.SelectedIndex = 1;
            // Choosing a raster fills the band list from that raster's bands.
            Assert.Equal(2, control<ComboBox>(page, "bandComboBox").Items.Count);
            control<TextBox>(page, "zScaleTextBox").Text = "2.5";
            int refreshes = s.Map.RefreshCount;
            page.Apply();
            Assert.True(s.Map.RefreshCount > refreshes);
            var rmd = meta<RasterMetaData>(dem);
            Assert.Equal("Dem", rmd.ElevationRasterName);
            Assert.Equal("Band_1", rmd.BandName);
            Assert.Equal(2.5, rmd.ZScale);

            page = open("Toolbars.RasterPage", new Site(), dem, s.Map);
            Assert.Equal("Dem", control<ComboBox>(page, "elevationRasterCombo").SelectedItem);
            control<ComboBox>(page, "elevationRasterCombo").SelectedIndex = 0;
            // The name is cleared but the scale of 2 is not the default, so the metadata is kept
            // with an empty name.
            control<TextBox>(page, "zScaleTextBox").Text = "2";
            page.Apply();
            Assert.Equal("", meta<RasterMetaData>(dem).ElevationRasterName);
            page = open("Toolbars.RasterPage", new Site(), dem, s.Map);
            control<TextBox>(page, "zScaleTextBox").Text = "1";
            page.Apply();
            // With the scale back at 1 as well, every setting is at its default and the extension
            // is removed rather than kept empty.
            Assert.Null(meta<RasterMetaData>(dem));

            // the vertical domain alone is a setting too
            page = open("Toolbars.RasterPage", new Site(), dem, s.Map);
            // Only the vertical domain differs from the default here, and that alone keeps the
            // metadata on the layer.
            control<ComboBox>(page, "verticalDomainComboBox").SelectedIndex = 2;
            page.Apply();
            page = open("Toolbars.RasterPage", new Site(), dem, s.Map);
            Assert.Equal(2, control<ComboBox>(page, "verticalDomainComboBox").SelectedIndex);
        }

        [Fact]
        public void RasterPageAppliesACatalogPickAndShowsItAgainWhenItIsNotInTheMap()
        {
            var s = TestHost.session();
            string dir = TestHost.folder("rasters");
            File.WriteAllText(Path.Combine(dir, "Dem.asc"), TestHost.LineRaster + TestHost.LineRaster);
            File.WriteAllText(Path.Combine(dir, "Flat.asc"), TestHost.LineRaster);
            var ws = (IRasterWorkspace)Util.rasterWorkspaceFactory().OpenFromFile(dir, 0);
            var flat = new RasterLayerClass();
            flat.CreateFromDataset(ws.OpenRasterDataset("Flat"));
            s.Map.AddLayer(flat);

            var page = open("Toolbars.RasterPage", new Site(), flat, s.Map);
            // Queues the dataset that the catalog dialog stub returns on the next browse, standing
            // in for the user's pick.
            ESRI.ArcGIS.CatalogUI.GxDialog.QueuePick((IDataset)ws.OpenRasterDataset("Dem"));
            ColorRampTests.raise(control<Button>(page, "selectERasterButton"), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            // Dem is not in the map, yet the pick is added to the list and selected.
            Assert.Equal("Dem", control<ComboBox>(page, "elevationRasterCombo").SelectedItem);
            control<TextBox>(page, "zScaleTextBox").Text = "3";
            page.Apply();
            Assert.Equal("Dem", meta<RasterMetaData>(flat).ElevationRasterName);

            page = open("Toolbars.RasterPage", new Site(), flat, s.Map);
            // Reopening must show the saved Dem even though the list is otherwise built from the
            // map's layers.
            Assert.Equal("Dem", control<ComboBox>(page, "elevationRasterCombo").SelectedItem);
            Assert.Equal(2, control<ComboBox>(page, "bandComboBox").Items.Count);
            Assert.Equal("3", control<TextBox>(page, "zScaleTextBox").Text);
        }

        [Fact]
        public void MapPageShowsThe3DExtensionAndApplyWritesIt()
        {
            var s = TestHost.session();
            var ext = (ICyvelio3DExtension)s.App.FindExtensionByCLSID(new UIDClass { Value = Extension3DClass.CLSID });
            ext.set_vertical_exaggeration(3);

            var page = open("Toolbars.MapPropertyPage", new Site(), s.Map);
            Assert.Equal(3, control<NumericUpDown>(page, "zScaleNumericUpDown").Value);
            // 1484 is the 3D extension's default depth conversion velocity.
            Assert.Equal(1484, control<NumericUpDown>(page, "dcvNumericUpDown").Value);
            control<NumericUpDown>(page, "zScaleNumericUpDown").Value = 5;
            control<ComboBox>(page, "verticalDomainComboBox").SelectedIndex = 2;
            page.Cancel();
            double zs;
            ext.get_vertical_exaggeration(out zs);
            // Cancel leaves the extension at 3.
            Assert.Equal(3, zs);
            // Apply after Cancel still writes the values left in the controls: 5 and domain 2.
            page.Apply();

            ext.get_vertical_exaggeration(out zs);
            int vd;
            ext.get_vertical_domain(out vd);
            Assert.Equal(5, zs);
            Assert.Equal(2, vd);
            // Applying ends by telling the viewer the table of contents changed.
            Assert.Equal("TOCChanged", ViewerClass.Calls[ViewerClass.Calls.Count - 1]);

            // a fractional exaggeration survives the page
            ext.set_vertical_exaggeration(1.5);
            // Opening and applying with no edit must write back 1.5 and not a rounded value.
            open("Toolbars.MapPropertyPage", new Site(), s.Map).Apply();
            ext.get_vertical_exaggeration(out zs);
            Assert.Equal(1.5, zs);
        }
    }
}
