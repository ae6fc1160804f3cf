using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using UtilCS;

namespace Toolbars
{
    /// <summary>
    /// Summary description for ZeroCenterCommand.
    /// </summary>
    [Guid("785445cf-8485-4542-8396-4d9fc25893a7")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.ZeroCenterCommand")]
    public sealed class ZeroCenterCommand : BaseCommand
    {
        private IApplication m_application;

        #region Component Category Registration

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

        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);

        }
        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);

        }

        #endregion
        #endregion


        public ZeroCenterCommand()
        {
            m_category = "Cyvelio";
            m_caption = "Center Color Ramp On Zero";
            m_message = "Connect color ramp sliders. The value 0 will be displayed with the color in the center of the color ramp.";
            m_toolTip = "Center Color Ramp On Zero";
            m_name = "CenterColorRampOnZero";

            try
            {
                string bitmapResourceName = GetType().Name + ".bmp";
                m_bitmap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
            // The command starts out checked, which means centering on zero is on from the start.
            m_checked = true;
        }

        #region Overridden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            if (hook == null )
                return;
            m_application = hook as IApplication;

            if (hook is IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;
            // Registers this instance with the controller so that it can push checked state back
            // through setChecked.
            ColorRampController.instance().ZeroCenterCommand = this;
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            // Only switching the command on needs the amplitudes to cross zero; switching it off
            // is always allowed.
            if ( !m_checked && !ColorRampController.instance().canZeroCenterActiveSeismic() )
            {
                MessageBox.Show("Can not center color ramp on zero since the amplitudes do not cross zero.","Center Color Ramp On Zero");
                return;
            }
            m_checked = !m_checked;
            ColorRampController.instance().zeroCenterGuiChecked(m_checked);
        }

        /// <summary>
        /// Called by the controller to sync the button state without going through OnClick checks.
        /// </summary>
        public void setChecked(bool is_checked)
        {
            UtilCS.Logger.log("ZeroCenterCommand.setChecked()");
            m_checked = is_checked;
        }

        #endregion
    }
}
