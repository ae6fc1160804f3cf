using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

using System.Resources;
namespace Help
{
    /// <summary>
    /// The Guid and ProgId identify the command in the registry; HelpMenu adds it by the ProgId
    /// "Help.About", so the two must change together.
    /// </summary>
    [Guid("FC529DFB-BA9B-4BC7-AAFB-0063BB09B17E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Help.About")]
    public sealed class About : BaseCommand
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Registration(registerType);

        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Unregistration(registerType);
        }

        #endregion
        #region Private variables
        /// <summary>
        /// The native library is found only when the command is first clicked; a missing DLL or
        /// entry point throws DllNotFoundException or EntryPointNotFoundException on that click.
        /// </summary>
        [DllImport("CppLibrary.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void showAbout();
        #endregion

        #region class constructors
        public About()
        {
            m_category = "Cyvelio";
            m_caption = "About Cyvelio for ArcGIS...";
            m_message = "About Cyvelio for ArcGIS...";
          m_toolTip="About Cyvelio for ArcGIS...";
          m_name = "Help.About";

      // With no bitmap the menu shows only the caption.
      m_bitmap = null;

    }
        #endregion

        #region Overridden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application or the DE.</param>
        public override void OnCreate(object hook)
        {

        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            // Nothing catches errors here, so a failed native call reaches the ArcGIS host.
            showAbout();
        }
    }
    #endregion
}
