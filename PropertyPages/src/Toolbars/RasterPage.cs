/*
 * Implements a property page that the mapping application can show for raster layers, to edit how
 * a layer is drawn in 3D. When the page is opened, SetObjects fills the elevation-raster list from
 * the layers in the current map and loads any stored RasterMetaData from the layer's extensions
 * into the controls. Every control change goes through SetPageDirty, which tells the page site
 * that something changed. Apply either removes the metadata, when every control is back at its
 * default, or writes the controls back into it, then redraws the view and marks the layer
 * modified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ESRI.ArcGIS;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Output;

using ToolbarProxy;

namespace Toolbars {
    [Guid("29744DFD-49B7-4131-B437-B13DD2E6CED7"), ClassInterface(ClassInterfaceType.None), ProgId("Toolbars.RasterPage")]
	public partial class RasterPage : UserControl, IComPropertyPage {
        /// <summary>
        /// Called when the assembly is registered for COM, so the page is also registered with the
        /// application's layer property pages.
        /// </summary>
        [ComRegisterFunction, ComVisible(false)]
        static void RegisterFunction(Type registerType) {
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction, ComVisible(false)]
        static void UnregisterFunction(Type registerType) {
            ArcGISCategoryUnregistration(registerType);
        }

        /// <summary>
        /// The doubled braces in the format string produce literal braces, giving a key of the form
        /// HKEY_CLASSES_ROOT\CLSID\{guid} built from the Guid attribute on this class.
        /// </summary>
        private static void ArcGISCategoryRegistration(Type registerType) {
            UtilCS.Logger.log("RasterPage.ArcGISCategoryRegistration()");
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            LayerPropertyPages.Register(regKey);
        }

        private static void ArcGISCategoryUnregistration(Type registerType) {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            LayerPropertyPages.Unregister(regKey);
        }
        
        /// <summary>
        /// Set by control events and cleared by Activate, Apply and Cancel; the page site reads it
        /// through IsPageDirty.
        /// </summary>
        private bool m_dirtyFlag;
        private string m_pageTitle;
        private IComPropertyPageSite m_pageSite;
        /// <summary>
        /// The raster layer being edited; it is set in SetObjects and cleared in Deactivate.
        /// </summary>
        IRasterLayer m_targetLayer;
        IActiveView m_activeView;
        /// <summary>
        /// Runs parallel to elevationRasterCombo without its blank first item, so combo index i
        /// pairs with m_workspaces[i - 1].
        /// </summary>
        List<IWorkspace> m_workspaces = new List<IWorkspace>();

		public RasterPage() {
			InitializeComponent();
            m_pageTitle = "Raster 3D Settings";
        }

        /// <summary>
        /// The site is notified only when the flag actually flips, so a run of TextChanged events
        /// while typing raises a single PageChanged call.
        /// </summary>
        private void SetPageDirty(bool dirty) {
            if (m_dirtyFlag != dirty) {
                m_dirtyFlag = dirty;
                if (m_pageSite != null)
                    m_pageSite.PageChanged();
            }
        }

        #region IComPropertyPage interface implementation

        string IComPropertyPage.Title {
            get { return m_pageTitle; }
            // The setter ignores the value, so the title is always the one set in the constructor.
            set { } //do nothing
        }

        int IComPropertyPage.Width {
            get { return this.Width; }
        }

        int IComPropertyPage.Height {
            get { return this.Height; }
        }

        IComPropertyPageSite IComPropertyPage.PageSite {
            set { m_pageSite = value; }
        }

        /// <summary>
        /// Returns true as soon as any object in the selection is a raster layer; a null or empty
        /// set returns false without being enumerated.
        /// </summary>
        bool IComPropertyPage.Applies(ESRI.ArcGIS.esriSystem.ISet objects) {
            UtilCS.Logger.log("RasterPage.Applies()");
            if (objects == null || objects.Count == 0)
                return false;

            bool isEditable = false;

            objects.Reset();
            object obj;
            while ((obj = objects.Next()) != null) {
                if (obj is IRasterLayer) {
                    isEditable = true;
                    break;
                }
            }

            UtilCS.Logger.log("isEditable", isEditable);
            return isEditable;
        }

        /// <summary>
        /// Joins the workspace path and dataset name with a backslash; getRasterPath then collapses
        /// any doubled separators.
        /// </summary>
        private string getFullPath(IDataset ds) {
            return ds.Workspace.PathName + "\\" + ds.Name;
        }

        /// <summary>
        /// Rebuilds the combo and m_workspaces together. Item 0 is always the blank entry, which
        /// means "no elevation raster".
        /// </summary>
        private void updateElevationRasters() {
            UtilCS.Logger.log("Entered updateElevationRasters()");
            elevationRasterCombo.Items.Clear();
            elevationRasterCombo.Items.Add("");
            m_workspaces.Clear();

            // Add elevation rasters from current map:
            IMap map = UtilCS.Util.map();
            foreach (IRasterLayer rasterLayer in UtilCS.FindLayers.findLayers<IRasterLayer>(map)) {
                IDataset rasterDataset = rasterLayer as IDataset;
                string name = rasterDataset.Name;
                // Raster layers with an empty FilePath are skipped in both lists at once, so the
                // lists stay aligned.
                if (rasterLayer.FilePath != "") {
                    elevationRasterCombo.Items.Add(name);
                    m_workspaces.Add(rasterDataset.Workspace);
                }
            }

            // Add potential elevation rasters from current map:
            foreach (IMosaicLayer mosaicLayer in UtilCS.FindLayers.findLayers<IMosaicLayer>(map)) {
                IDataset mosaicDataset = mosaicLayer as IDataset;
                string name = mosaicDataset.Name;
                elevationRasterCombo.Items.Add(name);
                m_workspaces.Add(mosaicDataset.Workspace);
            }

            UtilCS.Logger.log("Added elevationRasters", elevationRasterCombo.Items.Count);

            UtilCS.Logger.log("Leaving updateElevationRasters()");
        }

        /// <summary>
        /// Returns false for a null or empty name without touching the workspace. Otherwise it
        /// scans raster datasets and then mosaic datasets, stopping at the first match.
        /// </summary>
        private bool doesElevationRasterExist(IWorkspace elevationRasterWorkspace, string elevationRasterName) {
            UtilCS.Logger.log("Entered doesElevationRasterExist()");
            if (elevationRasterName == null)
                return false;
            if (elevationRasterName.Length == 0)
                return false;
            UtilCS.Logger.log("elevationRasterName", elevationRasterName);
            bool exists = false;
            IEnumDatasetName datasetNames = null;
            IDatasetName datasetName = null;

            datasetNames = elevationRasterWorkspace.get_DatasetNames(esriDatasetType.esriDTRasterDataset);
            datasetName = datasetNames.Next();
            while (datasetName != null) {
                UtilCS.Logger.log("RasterDataset", datasetName.Name);
                // Raster dataset names match regardless of case, so "DEM" finds "dem".
                if (datasetName.Name.Equals(elevationRasterName, StringComparison.InvariantCultureIgnoreCase)) {
                    exists = true;
                    break;
                }
                datasetName = datasetNames.Next();
            }

            datasetNames = elevationRasterWorkspace.get_DatasetNames(esriDatasetType.esriDTMosaicDataset);
            datasetName = datasetNames.Next();
            while (datasetName != null) {
                UtilCS.Logger.log("MosaicDataset", datasetName.Name);
                // Mosaic dataset names must match exactly, including case.
                if (datasetName.Name == elevationRasterName) {
                    exists = true;
                    break;
                }
                datasetName = datasetNames.Next();
            }

            UtilCS.Logger.log("exists", exists);
            UtilCS.Logger.log("Leaving doesElevationRasterExist()");
            return exists;
        }

        /// <summary>
        /// If no metadata is stored, the controls get their defaults: blank raster, factor 1,
        /// offset 0, visible.
        /// </summary>
        private void updateGuiFromDisk(ILayerExtensions extensions) {
            UtilCS.Logger.log("RasterPage.updateGuiFromDisk()");
            int idx = -1;
            RasterMetaData rmd = LayerExts.findMetaData<RasterMetaData>(extensions, out idx);
            if (rmd != null) {
                // A stored raster that no longer exists in its workspace is blanked on the loaded
                // metadata object, so the raster and band selection below is skipped.
                if (!doesElevationRasterExist(rmd.ElevationRasterWorkspace, rmd.ElevationRasterName)) {
                    UtilCS.Logger.log("Blanking rmd.ElevationRasterPath since it do not exist.");
                    rmd.ElevationRasterName = "";
                }
                UtilCS.Logger.log("ElevationRasterName", rmd.ElevationRasterName);
                UtilCS.Logger.log("BandName", rmd.BandName);
                UtilCS.Logger.log("ZScale", rmd.ZScale);
                UtilCS.Logger.log("ZOffset", rmd.ZOffset);
                UtilCS.Logger.log("Visible", rmd.Visible);
                UtilCS.Logger.log("VerticalDomain", rmd.VerticalDomain);
                if (rmd.ElevationRasterName != null && rmd.ElevationRasterName.Length > 0) {
                    // A stored raster that is not a layer in the map is still added to the list,
                    // with its stored workspace, so that it can be selected.
                    if (!elevationRasterCombo.Items.Contains(rmd.ElevationRasterName)) {
                        elevationRasterCombo.Items.Add(rmd.ElevationRasterName);
                        m_workspaces.Add(rmd.ElevationRasterWorkspace);
                    }
                    elevationRasterCombo.SelectedItem = rmd.ElevationRasterName;
                    // The band list depends on the selected raster, so it has to be refilled
                    // before the stored band name can be matched. A band that is no longer present
                    // leaves the first band selected.
                    updateBandComboBox();
                    if (bandComboBox.Items.Contains(rmd.BandName))
                        bandComboBox.SelectedItem = rmd.BandName;
                }
                zScaleTextBox.Text = rmd.ZScale.ToString();
                zOffsetTextBox.Text = rmd.ZOffset.ToString();
                visibleCheckBox.Checked = rmd.Visible;
                // The stored value is an index into the designer's list: 0 Any, 1 Depth, 2 Time
                // (TWT).
                verticalDomainComboBox.SelectedIndex = rmd.VerticalDomain;
            } else {
                elevationRasterCombo.SelectedIndex = 0;
                zScaleTextBox.Text = "1";
                zOffsetTextBox.Text = "0";
                visibleCheckBox.Checked = true;
            }
        }

        /// <summary>
        /// Apply uses this to decide whether to drop the metadata. For example, a blank or no
        /// raster, "1", "0", checked and a blank or first vertical domain gives true.
        /// </summary>
        private bool isGuiDefaultValues() {
            double zScale = Convert.ToDouble(zScaleTextBox.Text);
            double zOffset = Convert.ToDouble(zOffsetTextBox.Text);
            bool visible = visibleCheckBox.Checked;
            return elevationRasterCombo.SelectedIndex <= 0 && zScale == 1 && zOffset == 0 && visible == true
                && verticalDomainComboBox.SelectedIndex <= 0;
        }

        /// <summary>
        /// Creates the RasterMetaData extension when the layer has none, then copies every control
        /// into it.
        /// </summary>
        private void saveGuiToDisk(ILayerExtensions extensions) {
            UtilCS.Logger.log("RasterPage.saveGuiToDisk()");
            int idx = -1;
            RasterMetaData rmd = LayerExts.findMetaData<RasterMetaData>(extensions, out idx);
            if (rmd == null) {
                rmd = new RasterMetaData();
                extensions.AddExtension(rmd);
            }
            // When the blank item is selected, the stored raster name is cleared; its workspace is
            // left as it was.
            if (elevationRasterCombo.SelectedItem != null && elevationRasterCombo.SelectedIndex > 0) {
                // For example, combo index 3 reads m_workspaces[2].
                idx = elevationRasterCombo.SelectedIndex - 1; // -1 because of the empty element at index 0
                rmd.ElevationRasterWorkspace = m_workspaces[idx];
                rmd.ElevationRasterName = elevationRasterCombo.SelectedItem.ToString();
            } else
                rmd.ElevationRasterName = "";
            // The band combo is enabled only for rasters with more than one band, so single-band
            // rasters store an empty band name.
            if (bandComboBox.Enabled)
                rmd.BandName = bandComboBox.Text;
            else
                rmd.BandName = "";
            rmd.ZScale = Convert.ToDouble(zScaleTextBox.Text);
            rmd.ZOffset = Convert.ToDouble(zOffsetTextBox.Text);
            rmd.Visible = visibleCheckBox.Checked;
            rmd.VerticalDomain = verticalDomainComboBox.SelectedIndex;

            UtilCS.Logger.log("ElevationRasterName", rmd.ElevationRasterName);
            UtilCS.Logger.log("BandName", rmd.BandName);
            UtilCS.Logger.log("ZScale", rmd.ZScale);
            UtilCS.Logger.log("ZOffset", rmd.ZOffset);
            UtilCS.Logger.log("Visible", rmd.Visible);
            UtilCS.Logger.log("VerticalDomain", rmd.VerticalDomain);
        }

        /// <summary>
        /// Each raster layer in the set reloads the lists and controls, so the last one found
        /// becomes the target; the map in the set is the view that Apply refreshes. Exceptions are
        /// logged and not passed to the caller.
        /// </summary>
        void IComPropertyPage.SetObjects(ESRI.ArcGIS.esriSystem.ISet objects) {
            UtilCS.Logger.log("Entered RasterPage.SetObjects()");
            try {
                if (objects == null || objects.Count == 0)
                    return;

                m_activeView = null;
                m_targetLayer = null;

                objects.Reset();
                object obj;
                while ((obj = objects.Next()) != null) {
                    if (obj is IRasterLayer) {
                        m_targetLayer = obj as IRasterLayer;
                        // The raster list must be rebuilt before loading, because
                        // updateGuiFromDisk selects items in it and reads m_workspaces through the
                        // band refresh.
                        updateElevationRasters();
                        updateGuiFromDisk(m_targetLayer as ILayerExtensions);
                    }
                    if (obj is IActiveView)
                        m_activeView = obj as IActiveView;
                }
            } catch (Exception ex) {
                UtilCS.Logger.log("Caught exception", ex.Message);
            }
            UtilCS.Logger.log("Leaving RasterPage.SetObjects()");
        }

        bool IComPropertyPage.IsPageDirty {
            get { return m_dirtyFlag; }
        }

        int IComPropertyPage.Activate() {
            // Filling the controls fires change events that set the dirty flag; clearing it here
            // starts the page clean, and the returned handle is the control's window.
            SetPageDirty(false);
            return this.Handle.ToInt32();
        }

        void IComPropertyPage.Deactivate() {
            m_targetLayer = null;
            m_activeView = null;
            // The control is disposed on deactivation, so each showing of the page needs a new
            // instance.
            Dispose(true);
        }

        /// <summary>
        /// Does nothing unless a control changed since the last Activate, Apply or Cancel.
        /// </summary>
        void IComPropertyPage.Apply() {
            UtilCS.Logger.log("RasterPage.Apply()");
            if (m_dirtyFlag) {
                if (isGuiDefaultValues())
                    LayerExts.removeMetaData<RasterMetaData>(m_targetLayer as ILayerExtensions);
                else
                    saveGuiToDisk(m_targetLayer as ILayerExtensions);
                if (m_activeView != null) {
                    m_activeView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                    m_activeView.ContentsChanged();
                }
                // Marks the layer as modified after the metadata has been removed or written.
                LayerIdentificationExtClass.setModified(m_targetLayer, true);
                SetPageDirty(false);
            }
        }

        void IComPropertyPage.Cancel() {
            if (m_dirtyFlag) {
                SetPageDirty(false);
            }
        }

        void IComPropertyPage.Show() {
            // do nothing            
        }

        void IComPropertyPage.Hide() {
            // do nothing
        }

        string IComPropertyPage.HelpFile
        {
            get { return string.Empty; }
        }

        int IComPropertyPage.get_HelpContextID(int controlID) {
            return 0;
        }

        int IComPropertyPage.Priority {
            get { return 0; }
            set {
            }
        }
        #endregion

        /// <summary>
        /// Disables and empties the band controls first, so any early return leaves them disabled
        /// and empty.
        /// </summary>
        private void updateBandComboBox() {
            UtilCS.Logger.log("RasterPage.updateBandComboBox()");
            bandComboBox.Enabled = bandLabel.Enabled = false;
            bandComboBox.Items.Clear();
            string elevationRaster = elevationRasterCombo.SelectedItem.ToString();
            UtilCS.Logger.log("ElevationRaster", elevationRaster);
            if (elevationRaster.Length == 0)
                return;

            // For example, combo index 2 reads m_workspaces[1]. The blank item returns before this
            // line, so the index is never -1.
            int idx = elevationRasterCombo.SelectedIndex - 1; // -1 because of the empty element 0
            IWorkspace workspace = m_workspaces[idx];
            IRasterDataset rasterDataset = null;

            IRasterWorkspace rasterWorkspace = workspace as IRasterWorkspace;
            if (rasterWorkspace != null) {
                rasterDataset = rasterWorkspace.OpenRasterDataset(elevationRaster);
            }
            // Both workspace interfaces are tried; when a workspace implements both, the
            // IRasterWorkspaceEx result is the one kept.
            IRasterWorkspaceEx rasterWorkspaceEx = workspace as IRasterWorkspaceEx;
            if (rasterWorkspaceEx != null) {
                rasterDataset = rasterWorkspaceEx.OpenRasterDataset(elevationRaster);
            }

            if (rasterDataset == null)
                return;

            IRasterBandCollection rasterBands = rasterDataset as IRasterBandCollection;
            if (rasterBands != null) {
                UtilCS.Logger.log("#bands", rasterBands.Count);
                // Bands are offered only when there is a choice; a single-band raster keeps the
                // controls disabled.
                if (rasterBands.Count > 1) {
                    bandComboBox.Enabled = bandLabel.Enabled = true;
                    for (int i = 0; i < rasterBands.Count; i++) {
                        IRasterBand rasterBand = rasterBands.Item(i);
                        bandComboBox.Items.Add(rasterBand.Bandname);
                    }
                    bandComboBox.SelectedIndex = 0; // Default to first band
                }
            }
        }

        /// <summary>
        /// Changing the raster always rebuilds the band list, which resets the band selection to
        /// the first band.
        /// </summary>
        private void elevationRasterCombo_SelectedIndexChanged(object sender, EventArgs e) {
            SetPageDirty(true);
            updateBandComboBox();
        }

        /// <summary>
        /// Shows a catalog dialog limited to raster datasets. It returns the picked dataset, whose
        /// path it logs with doubled backslashes reduced to one, for example C:\data\\dem becomes
        /// C:\data\dem, or null when the dialog is cancelled.
        /// </summary>
        private IDataset getRasterDataset() {
            GxDialog dlg = new GxDialog();
            dlg.AllowMultiSelect = false;
            dlg.ObjectFilter = new GxFilterRasterDatasetsClass();
            IEnumGxObject gxObjects;
            if (dlg.DoModalOpen(0, out gxObjects)) {
                IGxDataset gxDataset = gxObjects.Next() as IGxDataset;
                string rasterPath = getFullPath(gxDataset.Dataset);
                rasterPath = rasterPath.Replace(@"\\", @"\");
                UtilCS.Logger.log("rasterPath", rasterPath);
                return gxDataset.Dataset;
            } else
                return null;
        }

        private void selectERasterButton_MouseClick(object sender, MouseEventArgs e) {
            IDataset dataset = getRasterDataset();
            // After a cancel the name is "", which matches the blank item 0, so the blank entry
            // gets selected. A new name goes into the list together with its workspace.
            string rasterName = dataset == null ? "" : dataset.Name;
            if (!elevationRasterCombo.Items.Contains(rasterName)) {
                elevationRasterCombo.Items.Add(rasterName);
                m_workspaces.Add(dataset.Workspace);
            }
            elevationRasterCombo.SelectedItem = rasterName;
            SetPageDirty(true);
        }

        /// <summary>
        /// Text that does not parse as a double under the current culture is reset to "1"; valid
        /// text marks the page dirty.
        /// </summary>
        private void zScaleTextBox_Validating(object sender, CancelEventArgs e) {
            string text = zScaleTextBox.Text;
            double scale = 1;
            if (Double.TryParse(text, out scale)) 
                SetPageDirty(true);
            else
                zScaleTextBox.Text = "1";
        }

        /// <summary>
        /// Text that does not parse is reset to "0".
        /// </summary>
        private void zOffsetTextBox_Validating(object sender, CancelEventArgs e) {
            string text = zOffsetTextBox.Text;
            double offset = 1;
            if (Double.TryParse(text, out offset))
                SetPageDirty(true);
            else
                zOffsetTextBox.Text = "0";
        }

        private void zScaleTextBox_TextChanged(object sender, EventArgs e) {
            SetPageDirty(true);
        }

        private void zOffsetTextBox_TextChanged(object sender, EventArgs e) {
            SetPageDirty(true);
        }

        private void visibleCheckBox_CheckedChanged(object sender, EventArgs e) {
            SetPageDirty(true);
        }

        private void verticalDomainComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            SetPageDirty(true);
        }
    }
}
