/*
 * Lets the property sheet edit the 3D extension's vertical exaggeration, vertical domain and
 * depth-conversion velocity when the object set holds a map. The extension is looked up in the
 * running application by CLSID on every SetObjects and Apply. SetObjects copies the extension's
 * values into the controls, and Apply writes the control values back and then calls TOCChanged on
 * a new viewer. Control change handlers mark the page dirty, and choosing the Any domain greys out
 * the velocity controls.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ToolbarProxy;
using ESRI.ArcGIS.esriSystem;

using UtilCS;

namespace Toolbars {

    [Guid("94f3feb7-d2d1-4bb7-ba49-5752060c1fcd")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.MapPropertyPage")]
    public class MapPropertyPage : UserControl, IComPropertyPage
    {
        #region own global variables
        private string m_pageTitle;
        private bool m_dirtyFlag = false;
        private IComPropertyPageSite m_pageSite;
        #endregion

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
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.PropertyPages.Register(regKey);
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.PropertyPages.Unregister(regKey);
        }
        /// <summary>
        /// This is the CLSID that both SetObjects and Apply look up, so both reach the same
        /// extension.
        /// </summary>
        private const string g3d_id = "{A8550C35-07EE-4EEC-AB60-63A55BAAF5EE}";

        #region UserControl methods
        public MapPropertyPage()
        {
            InitializeComponent();
            this.m_pageTitle = "Cyvelio 3D Window";
            this.ActiveControl = null;
            // A DropDownList combo cannot be typed into, so the domain is always one of the three
            // listed items.
            this.verticalDomainComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Unlike the layer page, this notifies the site on every call, even when the flag does not
        /// change. Before PageSite is set, it returns without touching the flag, so earlier control
        /// changes are not recorded.
        /// </summary>
        private void SetPageDirty(bool dirty)
        {
            if (null == m_pageSite)
            {
                return;
            }

            Logger.log("SetPageDirty()");
            this.m_dirtyFlag = dirty;
            Logger.log("Calling m_pageSite.PageChanged()");
            this.m_pageSite.PageChanged();
        }
        #endregion
        string IComPropertyPage.Title
        {
            get
            {
                return this.m_pageTitle;
            }
            set
            {     
            }
        }

        int IComPropertyPage.Width
        {
            get
            {
                return this.Width;
            }
        }

        int IComPropertyPage.Height
        {
            get
            {
                return this.Height;
            }
        }

        /// <summary>
        /// Returns the window handle for embedding and leaves the dirty flag as SetObjects left it.
        /// </summary>
        int IComPropertyPage.Activate()
        {
            return this.Handle.ToInt32();
        }

        void IComPropertyPage.Deactivate()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Scans the whole set and returns true if any object is an IMap; a null or empty set gives
        /// false.
        /// </summary>
        bool IComPropertyPage.Applies(ISet objects)
        {
            if (null == objects)
            {
                return false;
            }

            if (0 == objects.Count)
            {
                return false;
            }

            bool bIsMap = false;
            objects.Reset();
            object obj;
            while ((obj = objects.Next()) != null)
            {
                if (obj != null && obj is IMap)
                {
                    bIsMap = true;
                }
            }
            return bIsMap;
        }

        void IComPropertyPage.SetObjects(ISet objects)
        {
            Logger.log("MapPropertyPage.SetObjects()");

            if (null == objects)
            {
                return;
            }

            if (0 == objects.Count)
            {
                return;
            }

            objects.Reset();
            object obj;
            while ((obj = objects.Next()) != null)
            {
                Logger.log(obj.ToString());

                if (obj is IMap)
                {
                    Logger.log("Got a IMap!");

                    UID uid = new UID();
                    uid.Value = g3d_id;
                    // When the extension is missing, the method returns at once and the controls
                    // keep their designer values: exaggeration 0 and velocity 1484.
                    LandeRex.ICyvelio3DExtension g3dExt = Util.appRef().FindExtensionByCLSID(uid) as LandeRex.ICyvelio3DExtension;

                    if (null == g3dExt)
                    {
                        Logger.log("Could not find Cyvelio3DExtension!"); 
                        return; 
                    }


                    double zscale = 1.0; 
                    g3dExt.get_vertical_exaggeration(out zscale);
                    // The value is kept as it is, fractions included, so Apply writes it back
                    // unchanged. The control spans 0 to 100, and a value outside that range raises
                    // ArgumentOutOfRangeException.
                    zScaleNumericUpDown.Value = Convert.ToDecimal(zscale);

                    Logger.log("Read zscale from Cyvelio3DExtension", zscale); 

                    int vert_dom = 0; 
                    g3dExt.get_vertical_domain(out vert_dom);

                    Logger.log("Read vertical domain from Cyvelio3DExtension", vert_dom); 

                    // Setting the index fires the change handler, which sets whether the velocity
                    // controls are enabled and marks the page dirty; 0 (Any) disables them.
                    verticalDomainComboBox.SelectedIndex = vert_dom;

                    double depth_conv_velocity = 0.0; 
                    g3dExt.get_depth_conversion_velocity(out depth_conv_velocity);

                    Logger.log("Read depth conversion velocity from Cyvelio3DExtension", depth_conv_velocity); 

                    // The velocity is kept the same way, within the control's range of 0 to
                    // 10000 m/s.
                    dcvNumericUpDown.Value = Convert.ToDecimal(depth_conv_velocity);
                }
            }
        }

        IComPropertyPageSite IComPropertyPage.PageSite
        {
            set
            {
                Logger.log("MapPropertyPage.PageSite.set");
                this.m_pageSite = value;
            }
        }

        bool IComPropertyPage.IsPageDirty
        {
            get
            {
                return this.m_dirtyFlag;
            }
        }

        /// <summary>
        /// Runs on every Apply without checking the dirty flag, and clears it once the values are
        /// written. It writes all three values, even when the velocity controls are disabled
        /// because the domain is Any.
        /// </summary>
        void IComPropertyPage.Apply()
        {
            double zscale = Convert.ToDouble(zScaleNumericUpDown.Value);
            
            UID uid = new UID();
            uid.Value = g3d_id;
            LandeRex.ICyvelio3DExtension g3dExt = Util.appRef().FindExtensionByCLSID(uid) as LandeRex.ICyvelio3DExtension;

            if (null == g3dExt)
            {
                Logger.log("Could not find Cyvelio3DExtension!"); 
                return;
            }

            Logger.log("Writing zscale to Cyvelio3DExtension", zScaleNumericUpDown.Value);
            g3dExt.set_vertical_exaggeration(zscale);

            // The combo index is passed as the domain number: 0 Any, 1 Depth, 2 Time (TWT).
            int vert_dom = verticalDomainComboBox.SelectedIndex; 
            Logger.log("Writing Vertical Domain to Cyvelio3DExtension", vert_dom); 
            g3dExt.set_vertical_domain(vert_dom);

            double depth_conv_velocity = Convert.ToDouble(dcvNumericUpDown.Value);
            g3dExt.set_depth_conversion_velocity(depth_conv_velocity);

            // The Viewer is created here only to call TOCChanged, after the extension already
            // holds the new values.
            LandeRex.Viewer viewer = new LandeRex.Viewer(); 
            viewer.TOCChanged();
            SetPageDirty(false);
        }

        /// <summary>
        /// The extension keeps whatever the last Apply wrote; only the flag is reset.
        /// </summary>
        void IComPropertyPage.Cancel()
        {
            if (this.m_dirtyFlag == true)
                SetPageDirty(false);
        }

        void IComPropertyPage.Show()
        {
        }

        void IComPropertyPage.Hide()
        {
        }

        string IComPropertyPage.HelpFile
        {
            get
            {
                return string.Empty;
            }
        }

        int IComPropertyPage.get_HelpContextID(int controlID)
        {
            return 0;
        }

        int IComPropertyPage.Priority
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// Index 0 (Any) disables the velocity label, box and unit; Depth, Time or no selection
        /// (-1) enables them.
        /// </summary>
        private void verticalDomainComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool enabled = verticalDomainComboBox.SelectedIndex != 0;
            depthConversionLabel.Enabled = enabled;
            dcvNumericUpDown.Enabled = enabled;
            depthConversionUnitLabel.Enabled = enabled;

            SetPageDirty(true);
        }

        private void verticalDomainComboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking every key press as handled stops typed characters from reaching the combo.
            e.Handled=true;
        }
        
        private void dcvNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            Logger.log("dcvNumericUpDown_ValueChanged");
            SetPageDirty(true);
        }

        private void zScaleNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            Logger.log("zScaleNumericUpDown_ValueChanged");
            SetPageDirty(true);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelPlaceholder;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox verticalDomainComboBox;
        private System.Windows.Forms.Label depthConversionUnitLabel;
        private System.Windows.Forms.Label depthConversionLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown dcvNumericUpDown;
        private System.Windows.Forms.NumericUpDown zScaleNumericUpDown;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The velocity box allows 0 to 10000 and starts at 1484, set before its ValueChanged
        /// handler is attached. The exaggeration box keeps the NumericUpDown defaults of 0 to 100,
        /// starting at 0, and shows two decimals.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelPlaceholder = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.verticalDomainComboBox = new System.Windows.Forms.ComboBox();
            this.depthConversionUnitLabel = new System.Windows.Forms.Label();
            this.depthConversionLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.dcvNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.zScaleNumericUpDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.dcvNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zScaleNumericUpDown)).BeginInit();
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
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label1.Location = new System.Drawing.Point(23, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Vertical Exaggeration:";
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
            this.verticalDomainComboBox.Location = new System.Drawing.Point(141, 64);
            this.verticalDomainComboBox.Name = "verticalDomainComboBox";
            this.verticalDomainComboBox.Size = new System.Drawing.Size(80, 21);
            this.verticalDomainComboBox.TabIndex = 2;
            this.verticalDomainComboBox.TabStop = false;
            this.verticalDomainComboBox.SelectedIndexChanged += new System.EventHandler(this.verticalDomainComboBox_SelectedIndexChanged);
            this.verticalDomainComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.verticalDomainComboBox_KeyPress);
            // 
            // depthConversionUnitLabel
            // 
            this.depthConversionUnitLabel.AutoSize = true;
            this.depthConversionUnitLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.depthConversionUnitLabel.Location = new System.Drawing.Point(227, 99);
            this.depthConversionUnitLabel.Name = "depthConversionUnitLabel";
            this.depthConversionUnitLabel.Size = new System.Drawing.Size(25, 13);
            this.depthConversionUnitLabel.TabIndex = 6;
            this.depthConversionUnitLabel.Text = "m/s";
            // 
            // depthConversionLabel
            // 
            this.depthConversionLabel.AutoSize = true;
            this.depthConversionLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.depthConversionLabel.Location = new System.Drawing.Point(23, 99);
            this.depthConversionLabel.Name = "depthConversionLabel";
            this.depthConversionLabel.Size = new System.Drawing.Size(138, 13);
            this.depthConversionLabel.TabIndex = 4;
            this.depthConversionLabel.Text = "Depth Conversion Velocity: ";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label2.Location = new System.Drawing.Point(23, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Vertical Domain:";
            // 
            // dcvNumericUpDown
            // 
            this.dcvNumericUpDown.Location = new System.Drawing.Point(164, 97);
            this.dcvNumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.dcvNumericUpDown.Name = "dcvNumericUpDown";
            this.dcvNumericUpDown.Size = new System.Drawing.Size(57, 20);
            this.dcvNumericUpDown.TabIndex = 10;
            this.dcvNumericUpDown.Value = new decimal(new int[] {
            1484,
            0,
            0,
            0});
            this.dcvNumericUpDown.ValueChanged += new System.EventHandler(this.dcvNumericUpDown_ValueChanged);
            // 
            // zScaleNumericUpDown
            // 
            this.zScaleNumericUpDown.DecimalPlaces = 2;
            this.zScaleNumericUpDown.Location = new System.Drawing.Point(164, 24);
            this.zScaleNumericUpDown.Name = "zScaleNumericUpDown";
            this.zScaleNumericUpDown.Size = new System.Drawing.Size(61, 20);
            this.zScaleNumericUpDown.TabIndex = 11;
            this.zScaleNumericUpDown.ValueChanged += new System.EventHandler(this.zScaleNumericUpDown_ValueChanged);
            // 
            // MapPropertyPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.zScaleNumericUpDown);
            this.Controls.Add(this.dcvNumericUpDown);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.depthConversionUnitLabel);
            this.Controls.Add(this.verticalDomainComboBox);
            this.Controls.Add(this.depthConversionLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelPlaceholder);
            this.Name = "MapPropertyPage";
            this.Size = new System.Drawing.Size(305, 173);
            ((System.ComponentModel.ISupportInitialize)(this.dcvNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zScaleNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
