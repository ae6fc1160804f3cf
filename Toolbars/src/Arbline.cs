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
    [Guid("915ebce9-0493-4ab5-b0d5-72dacb916210")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.Arbline")]
    public sealed class Arbline : BaseCommand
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

        public Arbline()
        {

            m_category = "Cyvelio"; //localizable text
            m_caption = "Display seismic intersection";  //localizable text
            m_message = "Intersect all 3D seismics in the scene with the selected line feature and display the resulting 2D seismics.";

            //localizable text 
            m_toolTip = "Display Arbitrary Line Trough 3D Seismics";  //localizable text
            // Contains spaces, unlike the other command names; other code may look the command up
            // by this exact string.
            m_name = "Seismics Display intersection";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")

            try
            {
                //Add resource bitmap name
                string bitmapResourceName = GetType().Name + ".bmp";
                m_bitmap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        /// <summary>
        /// Only the licence check applies. m_enabled set in OnCreate is not consulted because this
        /// property overrides it.
        /// </summary>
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

            m_application = hook as IApplication;
            m_enabled = true;
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            Logger.log("Arbline.OnClick()");
            try
            {
                // If the controller is missing, the call throws. That exception is caught below and
                // only traced, so the user sees nothing.
                STController.Instance.DisplayArb();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Display Arbitrary Line Trough 3D Seismics");
            }
        }
    }
}
