/*
 * Lets the property sheet edit three 3D settings of a feature layer (visibility, labels and
 * vertical domain), which are kept in a FeatureClassMetaData object stored among the layer's
 * extensions. Applies accepts any set that holds a feature layer. SetObjects remembers the last
 * feature layer and any active view, and fills the controls from the layer's metadata or from
 * defaults. Control edits mark the page dirty through SetPageDirty. Apply writes the controls back
 * only when the page is dirty, refreshes the remembered view and flags the layer as modified.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;

using UtilCS;
using ToolbarProxy;

namespace Toolbars {
    [Guid("95924040-597e-44e6-a5f5-513fa730b976")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.FeatureClassPage")]
    public partial class FeatureClassPage : UserControl, IComPropertyPage
    {
        ///<summary>own global variables</summary>
        private bool m_dirtyFlag;
        private string m_pageTitle; 
        private IComPropertyPageSite m_pageSite;
        /// <summary>
        /// This is the last feature layer seen by SetObjects; Apply saves into its extensions and
        /// Deactivate clears it.
        /// </summary>
        private ILayer m_targetLayer;
        private IActiveView m_activeView;

        ///<summary>manage page registration in ArcMap [DO NOT REMOVE]</summary>

        [ComRegisterFunction()]
        [ComVisible(false)]
        private static void RegisterFunction(Type registerType)
        {
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        private static void UnregisterFunction(Type registerType)
        {
            ArcGISCategoryUnregistration(registerType);
        }

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces are literal, so the GUID 95924040-597e-44e6-a5f5-513fa730b976
            // gives HKEY_CLASSES_ROOT\CLSID\{95924040-597e-44e6-a5f5-513fa730b976}.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);

            // The page is listed in three layer property page categories; the unregistration below
            // must name the same three.
            ESRI.ArcGIS.ADF.CATIDs.LayerPropertyPages.Register(regKey);
            ESRI.ArcGIS.ADF.CATIDs.SxLayerPropertyPages.Register(regKey);
            ESRI.ArcGIS.ADF.CATIDs.GMxLayerPropertyPages.Register( regKey );
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);

            ESRI.ArcGIS.ADF.CATIDs.LayerPropertyPages.Unregister(regKey);
            ESRI.ArcGIS.ADF.CATIDs.SxLayerPropertyPages.Unregister(regKey);
            ESRI.ArcGIS.ADF.CATIDs.GMxLayerPropertyPages.Unregister(regKey);
        }

        #region UserControl methods

        public FeatureClassPage()
        {
            InitializeComponent();
            this.m_pageTitle = "3D Settings"; 
        }

        /// <summary>
        /// Only a real change of the flag updates it and calls PageChanged, so several edits in a
        /// row notify the site once.
        /// </summary>
        private void SetPageDirty( bool dirty )
        {
            if (this.m_dirtyFlag != dirty)
            {
                this.m_dirtyFlag = dirty;
                if (this.m_pageSite != null)
                    this.m_pageSite.PageChanged();
            }
        }

        #endregion

        #region IComPropertyPage Members

        string IComPropertyPage.Title {
            get {
                return m_pageTitle;
            }
            set {
            }
        }

        int IComPropertyPage.Width {
            get {
                return Width;
            }
        }

        int IComPropertyPage.Height {
            get {
                return Height;
            }
        }

        IComPropertyPageSite IComPropertyPage.PageSite {
            set {
                m_pageSite = value;
            }
        }

        /// <summary>
        /// Returns true as soon as one object is a feature layer; a null set, an empty set or a set
        /// of other objects gives false.
        /// </summary>
        bool IComPropertyPage.Applies(ISet objects) {
            if (null == objects)
            {
                return false; 
            }

            if (0 == objects.Count)
            {
                return false; 
            }

            bool bIsFeatureLayer = false; 

            objects.Reset(); 
            object obj = objects.Next(); 
            while (null != obj)
            {
                IFeatureLayer featureLayer = obj as IFeatureLayer;
                if (null != featureLayer)
                {
                    bIsFeatureLayer = true;
                    break;
                }

                obj = objects.Next();
            }

            return bIsFeatureLayer;
        }

        void IComPropertyPage.SetObjects(ISet objects) {
            if (null == objects)
            {
                return; 
            }

            if (0 == objects.Count)
            {
                return; 
            }

            // Both references are cleared first so that nothing from an earlier call survives into
            // this one.
            m_activeView = null; 
            m_targetLayer = null; 

            objects.Reset(); 
            object obj = objects.Next(); 
            // Every feature layer reloads the controls, so when the set holds several layers, the
            // last one wins and is the one Apply saves into.
            while (null != obj)
            {
                IFeatureLayer featureLayer = obj as IFeatureLayer;
                if (null != featureLayer)
                {
                    m_targetLayer = obj as ILayer;
                    updateGuiFromDisk(m_targetLayer as ILayerExtensions);
                }
                else
                {
                    IActiveView activeView = obj as IActiveView;
                    if (null != activeView)
                    {
                        m_activeView = activeView;
                    }
                }

                obj = objects.Next();
            }
        }

        /// <summary>
        /// Setting the controls here fires their change handlers, which mark the page dirty;
        /// Activate clears the flag again so that loading does not count as an edit.
        /// </summary>
        private void updateGuiFromDisk(ILayerExtensions extensions)
        {
            Logger.log("FeatureClassPage.updateGuiFromDisk()"); 

            
            int index = -1; 
            FeatureClassMetaData metaData = LayerExts.findMetaData<FeatureClassMetaData>(extensions, out index); 
            if (null != metaData)
            {
                Logger.log("Visible", metaData.Visible); 
                this.visibleCheckBox.Checked = metaData.Visible;
                this.showLabelsCheckBox.Checked = metaData.ShowLabels;
                // The stored number is used directly as the combo index, in the designer's item
                // order: 0 Any, 1 Depth, 2 Time (TWT).
                this.verticalDomainComboBox.SelectedIndex = metaData.VerticalDomain;
            }
            else
            {
                // A layer without metadata shows as visible, labelled and Depth (index 1); these
                // defaults reach the layer only if Apply runs with the page dirty.
                this.visibleCheckBox.Checked = true;
                this.showLabelsCheckBox.Checked = true;
                this.verticalDomainComboBox.SelectedIndex = 1; 
            }

            bool bIsSeismic = false; 
            IFeatureLayer featureLayer = extensions as IFeatureLayer;
            if (null != featureLayer)
            {
                // FindField returns -1 for an absent field, so a class with a SeismicZDomain field
                // greys out the domain controls; the combo value is still saved on Apply.
                bIsSeismic = 0 <= featureLayer.FeatureClass.FindField("SeismicZDomain"); 
            }

            verticalDomainLabel.Enabled = !bIsSeismic; 
            verticalDomainComboBox.Enabled = !bIsSeismic; 
        }

        bool IComPropertyPage.IsPageDirty {
            get {
                return m_dirtyFlag;
            }
        }

        int IComPropertyPage.Activate() {
            SetPageDirty(false); // false to initialize so no apply command will be issue unless page changes
            return this.Handle.ToInt32();
        }

        /// <summary>
        /// After Dispose, this instance cannot be activated again.
        /// </summary>
        void IComPropertyPage.Deactivate() {
            m_targetLayer = null; 
            m_activeView = null; 
            Dispose(true);
        }

        /// <summary>
        /// The order is: save into the layer, redraw the geography phase and contents of the
        /// remembered view (skipped when the set held no view), mark the layer modified, then clear
        /// the flag.
        /// </summary>
        void IComPropertyPage.Apply() {
            if (true == this.m_dirtyFlag)
            {
                saveGuiToDisk(this.m_targetLayer as ILayerExtensions);

                if (null != this.m_activeView)
                {
                    this.m_activeView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                    this.m_activeView.ContentsChanged();
                }

                LayerIdentificationExtClass.setModified(m_targetLayer, true); 

                this.SetPageDirty(false);
            }
        }

        /// <summary>
        /// Reuses the first FeatureClassMetaData among the extensions or appends a new one, then
        /// overwrites all three of its values from the controls.
        /// </summary>
        private void saveGuiToDisk(ILayerExtensions extensions)
        {
            Logger.log("FeatureClassPage.saveGuiToDisk()");

            // retrive or create metadata 
            int index = -1; 
            FeatureClassMetaData metaData = LayerExts.findMetaData<FeatureClassMetaData>(extensions, out index); 
            if (null == metaData)
            {
                metaData = new FeatureClassMetaData(); 
                extensions.AddExtension(metaData); 
            }

            metaData.Visible = this.visibleCheckBox.Checked; 
            metaData.ShowLabels = this.showLabelsCheckBox.Checked; 
            metaData.VerticalDomain = this.verticalDomainComboBox.SelectedIndex;
        }

        /// <summary>
        /// The layer's metadata is left untouched; only the pending-change flag is cleared.
        /// </summary>
        void IComPropertyPage.Cancel() {
            if (this.m_dirtyFlag == true)
            {
                SetPageDirty(false);
            }
        }

        void IComPropertyPage.Show() {
        }

        void IComPropertyPage.Hide() {
        }

        string IComPropertyPage.HelpFile {
            get {
                return String.Empty;
            }
        }

        int IComPropertyPage.get_HelpContextID(int controlID) {
            return 0;
        }

        int IComPropertyPage.Priority {
            get {
                return 0;
            }
            set {
            }
        }
        #endregion

        private void visibleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            SetPageDirty(true); 
        }

        private void showLabelsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            SetPageDirty(true); 
        }

        private void verticalDomainComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetPageDirty(true);
        }        

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelPlaceholder;
        private System.Windows.Forms.CheckBox visibleCheckBox;
        private System.Windows.Forms.CheckBox showLabelsCheckBox;
        private System.Windows.Forms.Label verticalDomainLabel;
        private System.Windows.Forms.ComboBox verticalDomainComboBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The item order fixes the numbers stored as VerticalDomain, so reordering the items would
        /// change the meaning of saved layers.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelPlaceholder = new System.Windows.Forms.Label();
            this.visibleCheckBox = new System.Windows.Forms.CheckBox();
            this.showLabelsCheckBox = new System.Windows.Forms.CheckBox();
            this.verticalDomainLabel = new System.Windows.Forms.Label();
            this.verticalDomainComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // labelPlaceholder
            // 
            this.labelPlaceholder.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelPlaceholder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelPlaceholder.Location = new System.Drawing.Point(0, 0);
            this.labelPlaceholder.Name = "labelPlaceholder";
            this.labelPlaceholder.Size = new System.Drawing.Size(305, 173);
            this.labelPlaceholder.TabIndex = 1;
            this.labelPlaceholder.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // visibleCheckBox
            // 
            this.visibleCheckBox.AutoSize = true;
            this.visibleCheckBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.visibleCheckBox.Location = new System.Drawing.Point(16, 16);
            this.visibleCheckBox.Name = "visibleCheckBox";
            this.visibleCheckBox.Size = new System.Drawing.Size(56, 17);
            this.visibleCheckBox.TabIndex = 2;
            this.visibleCheckBox.Text = "Visible";
            this.visibleCheckBox.UseVisualStyleBackColor = false;
            this.visibleCheckBox.CheckedChanged += new System.EventHandler(this.visibleCheckBox_CheckedChanged);
            // 
            // showLabelsCheckBox
            // 
            this.showLabelsCheckBox.AutoSize = true;
            this.showLabelsCheckBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.showLabelsCheckBox.Location = new System.Drawing.Point(16, 47);
            this.showLabelsCheckBox.Name = "showLabelsCheckBox";
            this.showLabelsCheckBox.Size = new System.Drawing.Size(83, 17);
            this.showLabelsCheckBox.TabIndex = 3;
            this.showLabelsCheckBox.Text = "Show labels";
            this.showLabelsCheckBox.UseVisualStyleBackColor = false;
            this.showLabelsCheckBox.CheckedChanged += new System.EventHandler(this.showLabelsCheckBox_CheckedChanged);
            // 
            // verticalDomainLabel
            // 
            this.verticalDomainLabel.AutoSize = true;
            this.verticalDomainLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.verticalDomainLabel.Location = new System.Drawing.Point(13, 80);
            this.verticalDomainLabel.Name = "verticalDomainLabel";
            this.verticalDomainLabel.Size = new System.Drawing.Size(84, 13);
            this.verticalDomainLabel.TabIndex = 18;
            this.verticalDomainLabel.Text = "Vertical Domain:";
            // 
            // verticalDomainComboBox
            // 
            this.verticalDomainComboBox.AutoCompleteCustomSource.AddRange(new string[] {
            "Any",
            "Depth",
            "Time (TWT)"});
            this.verticalDomainComboBox.CausesValidation = false;
            this.verticalDomainComboBox.FormattingEnabled = true;
            this.verticalDomainComboBox.Items.AddRange(new object[] {
            "Any",
            "Depth",
            "Time (TWT)"});
            this.verticalDomainComboBox.Location = new System.Drawing.Point(131, 77);
            this.verticalDomainComboBox.Name = "verticalDomainComboBox";
            this.verticalDomainComboBox.Size = new System.Drawing.Size(80, 21);
            this.verticalDomainComboBox.TabIndex = 17;
            this.verticalDomainComboBox.TabStop = false;
            this.verticalDomainComboBox.SelectedIndexChanged += new System.EventHandler(this.verticalDomainComboBox_SelectedIndexChanged);
            // 
            // FeatureClassPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.verticalDomainLabel);
            this.Controls.Add(this.verticalDomainComboBox);
            this.Controls.Add(this.showLabelsCheckBox);
            this.Controls.Add(this.visibleCheckBox);
            this.Controls.Add(this.labelPlaceholder);
            this.Name = "FeatureClassPage";
            this.Size = new System.Drawing.Size(305, 173);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
