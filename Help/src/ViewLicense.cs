/*
 * Defines an ArcGIS command, registered with COM like the install command, whose click calls a
 * native CppLibrary.dll export that shows the license lock code. It keeps no state, and the
 * constructor only fills the BaseCommand display fields the framework reads.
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
    [Guid("A9E5B310-310E-47E5-9A03-747E9FE27FD5")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Help.ViewLicense")]
    public sealed class ViewLicense : BaseCommand
    {
        /// <summary>
        /// Native export taking and returning nothing; display and any error handling stay inside
        /// the native library.
        /// </summary>
        [DllImport("CppLibrary.dll")] extern static void License_showLockCode();

        #region COM Registration Function(s)
        /// <summary>
        /// Called during COM registration so the class is added to the ArcGIS component categories.
        /// </summary>
        [ComRegisterFunction(), ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Registration(registerType);
        }

        /// <summary>
        /// The mirror step on unregistration, removing the class from those categories.
        /// </summary>
        [ComUnregisterFunction(), ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Unregistration(registerType);
        }
        #endregion

        public ViewLicense()
        {
	        m_category  = "Cyvelio";
            m_caption   = "View License ...";
            m_message   = "View License ...";
            m_toolTip   = "View License ...";
            m_name      = "Help.ViewLicense";
            m_bitmap    = null;
        }

        /// <summary>
        /// Nothing is set up here, so clicking works without any hook from the host.
        /// </summary>
        public override void OnCreate(object hook)
        {
        }

        public override void OnClick()
        {
			// Unlike the install command, no log entry is written before this native call.
			License_showLockCode();
        }
    }
}
