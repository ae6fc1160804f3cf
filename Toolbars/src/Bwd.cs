/*
 * Toolbar command that steps the active seismic back by one slice through the shared controller.
 * It is enabled only when a controller exists, the Cyvelio licence is in use and the controller
 * reports a 3D active layer; a click passes a step of -1 to PlaySlice.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using UtilCS;

namespace Toolbars
{
    /// <summary>
    /// Command that works in ArcMap/Map/PageLayout
    /// </summary>
    [Guid("e3033446-b738-4055-adcf-387acb561b2f")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.Bwd")]
    public sealed class Bwd : BaseCommand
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
            // The doubled braces give literal braces, producing HKEY_CLASSES_ROOT\CLSID\{guid} for
            // this class.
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

        public Bwd()
        {

            m_category = "Cyvelio"; //localizable text
            m_caption = "Move 1 slice backwards";  //localizable text
            m_message = "Move 1 slice backwards (left).";  //localizable text 
            m_toolTip = "Move 1 Slice Backwards";  //localizable text
            m_name = "Cyvelio.Bwd";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")

            try
            {

                // Loads the icon from the embedded resource Bwd.bmp; a failure is only traced and
                // leaves m_bitmap unset.
                string bitmapResourceName = GetType().Name + ".bmp";
                m_bitmap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        public override bool Enabled
        {
            get
            {
                // The null check comes first so the getter does not throw before a controller
                // exists; the licence test then short-circuits before the controller is asked
                // about 3D.
                if (STController.Instance == null)
                    return false;

                return Util.isUsingCyvelioLicense() && STController.Instance.activeIs3D();
            }
        }

        public override void OnCreate(object hook)
        {

            m_application = hook as IApplication;

            // The Enabled override decides from the controller and licence and does not read this
            // field.
            m_enabled = true;
        }

        /// <summary>
        /// There is no try block here, so a missing controller makes the click throw.
        /// </summary>
        public override void OnClick()
        {
            // A step of -1 moves one slice backwards.
            STController.Instance.PlaySlice(-1);
        }
    }
}
