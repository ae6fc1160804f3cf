using System;
using System.Runtime.InteropServices;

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
    [Guid("786a6985-acb1-4a47-907b-0b54298c07a8")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.Analyze2D")]
    public sealed class Analyze2D : BaseCommand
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

        public Analyze2D()
        {
            m_category = "Cyvelio"; //localizable text
            m_caption = "Analyze SEG-Y 2D File";  //localizable text
            m_message = "Analyze SEG-Y 2D File";  //localizable text
            m_toolTip = "Analyze SEG-Y 2D File";  //localizable text
            m_name = "Cyvelio.AnalyzeSEG-Y2D";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")
            // No icon, so the caption identifies the command.
            m_bitmap = null;
        }

        /// <summary>
        /// The native library must be findable on the DLL search path. Otherwise the first click
        /// throws DllNotFoundException, which this class does not catch.
        /// </summary>
        [DllImport("CppLibrary.dll")]
        private static extern void segy2D();

        /// <summary>
        /// Disabled unless the Cyvelio licence is in use; the hook is not consulted.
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
            // A null hook leaves m_application unset; OnClick does not use it.
            if (hook == null)
                return;

            m_application = hook as IApplication;
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            segy2D();
        }
    }
}
