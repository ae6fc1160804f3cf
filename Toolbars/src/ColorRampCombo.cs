/*
 * Provides a toolbar drop-down of colour ramps, each row showing a ramp's name above a 164 by 15
 * pixel preview strip drawn from its colour table. The list is rebuilt from the ramp library on
 * construction and on every click, keeping the selected index where it still fits. A user's pick
 * is passed to the ColorRampController singleton, which this combo registers with; setColorRamp
 * raises isSettingColorRamp so its changes update the combo and tooltip without being sent back.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.SystemUI;
using ToolbarProxy;
using UtilCS;

namespace Toolbars
{
    /// <summary>
    /// Pairs a ramp preview with its name; ToString returns the name, which the drop-down draws as
    /// the row label.
    /// </summary>
    public class MyBitmap
    {
        public Bitmap bitmap_;
        private String name_;
        public MyBitmap(Bitmap bm, String name)
        {
            bitmap_ = bm;
            name_ = name;
        }

        public override String ToString()
        {
            return name_;
        }
    }

    /// <summary>
    /// Command that works in ArcMap/Map/PageLayout
    /// </summary>
    [Guid("349fadac-4d2e-4f62-bb63-78a8369dc5bd")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.ColorRampCombo")]
    public sealed class ColorRampCombo : BaseCommand, IToolControl
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);

        }
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);

        }
        #endregion
        private IApplication m_application;
        private ComboBox comboBox_;
        private bool isSettingColorRamp;

        /// <summary>
        /// Goes through the packed RGB value, so the resulting colour is always fully opaque.
        /// </summary>
        private System.Drawing.Color IColor2Color(IColor ic)
        {
            IRgbColor rgb = new RgbColorClass();
            rgb.RGB = ic.RGB;
            return System.Drawing.Color.FromArgb(rgb.Red, rgb.Green, rgb.Blue); 
        }
        /// <summary>
        /// Column i is filled top to bottom with table[i], so table needs at least w entries;
        /// example: w 164 and h 15 give a 164 by 15 image with one column per table entry.
        /// </summary>
        private Bitmap createBitMap(int[] table, int w, int h)
        {
            Bitmap bm = new Bitmap(w, h);
            for (int i = 0; i < w; ++i)
            {
                int cc = table[i];
                byte r = 0, g = 0, b = 0, a = 0;
                ColorRamps.Color_int2rgba(cc, ref r, ref g, ref b, ref a);
                System.Drawing.Color color = System.Drawing.Color.FromArgb(a, r, g, b);
                for (int j = 0; j < h; j++)
                {
                    bm.SetPixel(i, j, color);
                }
            }
            return bm;
        }

        private void reloadColorRamps()
        {
            ColorRamps.reloadSystemColorRamps();  
            // Clearing resets SelectedIndex to -1, so the selection is put back once the list is
            // refilled; the previews it held are released.
            int selected = comboBox_.SelectedIndex;
            foreach (MyBitmap item in comboBox_.Items)
                item.bitmap_.Dispose();
            comboBox_.Items.Clear();
            // One item per ramp, each table fetched as 164 colours and drawn 164 pixels wide and
            // 15 high.
            int num = ColorRamps.numColorRamps();
            for (int i = 0; i < num; ++i)
            {
                String s = ColorRamps.getColorRampName(i);
                int[] colors = new int[164];
                ColorRamps.getColorRampTable(i, colors);
                comboBox_.Items.Add(new MyBitmap(createBitMap(colors, 164, 15), s));
            }
            // Restores the old index through setColorRamp so the controller is not notified;
            // example: index 3 with 10 ramps is kept, while with 2 ramps the combo stays
            // unselected. An old index of -1 also passes and leaves no selection.
            if (selected < num)
                setColorRamp(selected);

        }

        public ColorRampCombo()
        {
            Logger.log("Entered ColorRampCombo.ColorRampCombo()");

            m_category = "Cyvelio"; //localizable text
            m_caption = "Select Color Ramp";  //localizable text
            m_message = "Select color ramp for active seismic from a drop-down list.";  //localizable text 
            m_toolTip = "Select Color Ramp";  //localizable text
            m_name = "ColorRampCombo";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")

            try
            {
                //Add resource bitmap name
                string bitmapResourceName = GetType().Name + ".bmp";
                m_bitmap = new Bitmap(GetType(), bitmapResourceName);

                comboBox_ = new ComboBox();
                // Owner-drawn variable mode makes the combo raise MeasureItem and DrawItem, which
                // size each row and paint its label and preview.
                comboBox_.DrawMode = DrawMode.OwnerDrawVariable;
                comboBox_.MeasureItem += new MeasureItemEventHandler(comboBox__MeasureItem);
                comboBox_.DrawItem += new DrawItemEventHandler(comboBox__DrawItem);
                // The closed box is only 18 pixels wide, while the opened list is 190 wide to fit
                // the previews.
                comboBox_.Size = new Size(18, 20);
                comboBox_.DropDownHeight = 500;
                comboBox_.DropDownWidth = 190;
                comboBox_.SelectedIndexChanged += new EventHandler(comboBox__SelectedIndexChanged);
                comboBox_.Click += new EventHandler(comboBox__Click);
                // Registers this instance with the controller singleton before the list is first
                // filled.
                ColorRampController.instance().ColorRampCombo = this;
                reloadColorRamps();
                Logger.log("Leaving ColorRampCombo.ColorRampCombo()");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        /// <summary>
        /// Every click reloads the ramps and keeps the current selection.
        /// </summary>
        void comboBox__Click(object sender, EventArgs e)
        {
            reloadColorRamps();
        }

        void comboBox__SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Logger.log("comboBox__SelectedIndexChanged()");
                // An index of -1 makes the item lookup throw; the catch below logs it and the
                // tooltip stays unchanged.
                int index = comboBox_.SelectedIndex;
                MyBitmap bitmap = comboBox_.Items[index] as MyBitmap;
                // The tooltip names the chosen ramp in parentheses after the caption.
                m_toolTip = "Select Color Ramp (" + bitmap.ToString() + ")";
                if (!isSettingColorRamp) // not programatically set
                {
                    // must propagate change to other layers
                    ColorRampController.instance().colorRampSelectedInComboBox(index);
                }
            }
            catch (Exception ex)
            {
                Logger.log("comboBox__SelectedIndexChanged: caught exception", ex.Message);
            }                     
        }
        
        void comboBox__MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // Each row is 34 pixels high: the label starts 5 pixels down and the 15-pixel strip at
            // 19, ending at 19 + 15 = 34; the width matches DropDownWidth.
            e.ItemHeight = 34;
            e.ItemWidth = 190;
        }

        void comboBox__DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            // A negative index draws only the selected ramp's preview at the top-left corner, or
            // nothing when no ramp is selected.
            if (e.Index < 0)
            {
                Logger.log("e.Index", e.Index);
                int index = combo.SelectedIndex;
                if (index >= 0)
                {
                    MyBitmap bitmap = combo.Items[index] as MyBitmap;
                    Point point = new Point(0, 0);
                    e.Graphics.DrawImage(bitmap.bitmap_, point);
                }
                return;
            }

            MyBitmap item = combo.Items[e.Index] as MyBitmap;

            Point cPoint = new Point(e.Bounds.Left + 3, e.Bounds.Top + 5);
            String label = item.ToString();
            // Creates a font and brush on every draw and disposes them once the label is drawn.
            System.Drawing.Font fFont = new System.Drawing.Font("TimesNewRoman", 8);
            SolidBrush sBrush = new SolidBrush(System.Drawing.Color.Black);

            e.Graphics.DrawString(label, fFont, sBrush, cPoint);
            fFont.Dispose();
            sBrush.Dispose();

            // The strip sits below the label, 3 pixels in from the left edge of the row bounds.
            Point bPoint = new Point(e.Bounds.Left + 3, e.Bounds.Top + 19);
            e.Graphics.DrawImage(item.bitmap_, bPoint);
        }
        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            if (hook == null)
                return;

            m_application = hook as IApplication;
            // Enabled only when hosted by ArcMap's application; a null hook returns early and
            // leaves m_enabled unchanged.
            if (hook is IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
        }

		#region "Tool APIs for CommandBar"
		/// <summary>
		/// Called when the item is dropped on the command bar.
		/// </summary>
		/// <param name="barType"></param>
		public bool OnDrop(esriCmdBarType barType)
		{
		    // Allowed on any command bar type.
		    return true;
		}

		/// <summary>
		/// Called when the tool receives focus
		/// </summary>
		/// <param name="complete"></param>
		public void OnFocus(ESRI.ArcGIS.SystemUI.ICompletionNotify complete)
		{
		}

		/// <summary>
		/// Handle of the control for the tool.
		/// </summary>
		public int hWnd
		{
		    // Reading Handle creates the native combo window if it does not exist yet.
		    get { return comboBox_.Handle.ToInt32(); }
		}
		#endregion
        
        public void setColorRamp(int i)
        {
            Logger.log("Entered ColorRampCombo.setColorRamp()");
            // Set around the index change so comboBox__SelectedIndexChanged updates the tooltip
            // but does not call back into the controller.
            isSettingColorRamp = true;
            comboBox_.SelectedIndex = i;
            isSettingColorRamp = false;
            Logger.log("Leaving ColorRampCombo.setColorRamp()");
        }
        
        /// <summary>
        /// Returns -1 when no ramp is selected, for example before one is chosen.
        /// </summary>
        public int currentColorRamp()
        {
            return comboBox_.SelectedIndex;
        }
    }
}
