using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;

using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using UtilCS;


namespace Toolbars
{
    /// <summary>
    /// Command that works in ArcMap/Map/PageLayout
    /// </summary>
    [Guid("1f60f0e0-f326-4ae8-bb4e-ec319525f22f")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.ColorRampCommand")]
    public sealed class ColorRampCommand : BaseCommand,IToolControl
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
        /// <summary>
        /// Created with the command, so the slider exists before ArcMap asks for hWnd.
        /// </summary>
        private RangeSlider rangeSlider = new RangeSlider();

        public ColorRampCommand()
        {
            m_category = "Cyvelio"; //localizable text
            m_caption = "Stretch Along Color Ramp";  //localizable text
            m_message = "Set Low and High by dragging the sliders or scrolling the mouse. All seismic amplitudes below Low will get the leftmost color. All seismic amplitudes above High will get the rightmost color.";  //localizable text 
            m_toolTip = "Stretch Along Color Ramp";  //localizable text
            m_name = "ColorRamp";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")

            rangeSlider.Size = new Size(200, 20);
        }

        public override bool Enabled
        {
            get { return Util.isUsingCyvelioLicense(); }
        }

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            // With a null hook the slider is never handed to ColorRampController, so moving it has
            // no effect.
            if (hook == null)
                return;
            m_application = hook as IApplication;

            ColorRampController.instance().RangeSlider = rangeSlider;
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
		    // ArcMap embeds the range slider in the toolbar through this handle.
		    get { return rangeSlider.Handle.ToInt32(); }
		}
		#endregion
    }
}
