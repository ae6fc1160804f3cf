/*
 * Adds an ArcGIS command that opens the product's license text document from the install directory
 * recorded in the local-machine registry. The click handler reads the install path, builds the
 * document path, and passes it to Process.Start, so the file opens in the program associated with
 * .rtf files. The registration hooks and the constructor follow the same pattern as the Debug
 * command in this namespace. Every step of the click, including failures, is written to the shared
 * logger instead of being thrown to the host.
 */
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.BaseClasses;

using System.Resources;
using Microsoft.Win32;
namespace Help
{
    [Guid("100F0C8D-6588-40ED-8B81-5A927893E005")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Help.ViewCopyright")]
    public sealed class ViewCopyright : BaseCommand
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


        #endregion

        #region class constructors
        public ViewCopyright()
        {
            m_category = "Cyvelio";
            m_caption = "View Copyright ...";
            m_message = "View Copyright ...";
            m_toolTip = "View Copyright ...";
            m_name = "Help.ViewCopyright";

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
            UtilCS.Logger.log("Entered ViewCopyright.OnClick()");
            try
            {
                var key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Cyvelio\CyvelioForArcGIS";
                UtilCS.Logger.log("key", key);
                var valueName = "InstallDir";
                UtilCS.Logger.log("valueName", valueName);
                // A null result covers a missing key, a missing value and a value that is not a
                // string. All of these lead to the logged failure branch rather than to an
                // exception.
                var dir = Registry.GetValue(key, valueName, null) as string;
                if (dir != null)
                {
                    // For an install directory of C:\Program Files\App, this gives C:\Program
                    // Files\App\geocapforarcgis_license.rtf.
                    var path = dir + "\\geocapforarcgis_license.rtf";
                    UtilCS.Logger.log("path", path);
                    // A missing file, or no program associated with the extension, makes this call
                    // throw, and the catch below logs it.
                    System.Diagnostics.Process.Start(path);
                }
                else
                {
                    UtilCS.Logger.log("Failed to find registry key!");
                }

            }
            catch (System.Exception ex)
            {
                // Only the exception message is logged, so the stack trace is lost, and the click
                // then ends normally with the closing log line.
                UtilCS.Logger.log("Caught exception", ex.Message);
            }
            UtilCS.Logger.log("Leaving ViewCopyright.OnClick()");
        }
        #endregion
    }
}
