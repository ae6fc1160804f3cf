/*
 * Defines an ArcGIS command, exposed to COM under a fixed GUID and ProgId, whose click hands
 * license installation to a native export in CppLibrary.dll. The registration functions run when
 * the assembly is registered or unregistered for COM and add or remove the class in the ArcGIS
 * component categories through the UtilCS helper.
 */
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesFile;

namespace Help
{
    [Guid("aa0367be-efb8-4365-82e6-218e691dcb70")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Help.InstallLicense")]
    public sealed class InstallLicense : BaseCommand
    {
        /// <summary>
        /// Resolved from CppLibrary.dll on first call and takes and returns nothing, so any outcome
        /// is handled inside the native code.
        /// </summary>
        [DllImport("CppLibrary.dll")] extern static void License_InstallLicense();

        #region COM Registration Function(s)
        /// <summary>
        /// Invoked by COM registration tools, not by ArcGIS; ComVisible(false) keeps it off the COM
        /// interface.
        /// </summary>
        [ComRegisterFunction(), ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Registration(registerType);
        }

        [ComUnregisterFunction(), ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Unregistration(registerType);
        }
        #endregion

        public InstallLicense()
        {
	        // The framework reads these BaseCommand fields for grouping, menu caption, status text
	        // and tooltip; a null bitmap leaves the command without an icon.
	        m_category  = "Cyvelio";
            m_caption   = "Install License ...";
            m_message   = "Install License ...";
            m_toolTip   = "Install License ...";
            m_name      = "Help.InstallLicense";
            m_bitmap    = null;
        }

        /// <summary>
        /// The hook is ignored, so the command keeps no reference to the host application.
        /// </summary>
        public override void OnCreate(object hook)
        {
        }

        public override void OnClick()
        {
			// Logging comes first so the click is recorded even if the native call throws.
			UtilCS.Logger.log("InstallLicense.OnClick()");
			License_InstallLicense();
        }
    }
}
