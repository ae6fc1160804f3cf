/*
 * Adds an ArcGIS command that, when clicked, reads the product's install directory from the
 * local-machine registry and starts the Dbgview.exe executable stored there. The COM registration
 * hooks put the class in the ArcGIS command category, so a menu can list it by its ProgId. The
 * constructor only fills in the display strings that the base class reports. Each step of the
 * click goes to the shared logger, and any exception is logged instead of reaching the host.
 */
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.DataSourcesFGDB;

using Microsoft.Win32;

using System.Resources;
namespace Help
{
    [Guid("C8252F18-53F9-4E7C-9FC3-8BAED2016F1C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Help.Debug")]
    public sealed class Debug : BaseCommand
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

        #region class constructors
        public Debug()
        {
            m_category = "Cyvelio";
            m_caption = "Start Dbgview ...";
            m_message = "Start Dbgview ...";
            m_toolTip = "Start Dbgview ...";
            m_name = "Help.Debug";

            m_bitmap = null;
        }

        #endregion


        #region Overridden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            UtilCS.Logger.log("Entered Debug.OnClick()");
            try
            {
                var key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Cyvelio\CyvelioForArcGIS";
                UtilCS.Logger.log("key", key);
                var valueName = "InstallDir";
                UtilCS.Logger.log("valueName", valueName);
                // Registry.GetValue returns null when the key does not exist, and returns the null
                // default when the value is missing. The "as string" cast also gives null for a
                // value that is not a string, so all three cases take the else branch.
                var dir = Registry.GetValue(key, valueName, null) as string;
                if(dir!=null)
                {
                    // The directory is joined with a single backslash, so a stored value of
                    // C:\Tools gives C:\Tools\Dbgview.exe.
                    var dbgview = dir + "\\Dbgview.exe";
                    UtilCS.Logger.log("path", dbgview);
                    // If the file is missing or cannot be started, this call throws, and the catch
                    // below turns that into a log entry.
                    System.Diagnostics.Process.Start(dbgview);
                }
                else
                {
                  UtilCS.Logger.log("Failed to find registry key!");
                }

            }
            catch (System.Exception ex)
            {
              UtilCS.Logger.log("Caught exception",ex.Message);
            }
            // This line is logged whether or not the launch succeeded, because the catch does not
            // rethrow.
            UtilCS.Logger.log("Leaving Debug.OnClick()");
        }
        #endregion
    }
}
