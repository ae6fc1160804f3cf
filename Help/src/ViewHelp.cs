/*
 * Supplies the ArcGIS help command, which opens the online documentation page through the shell
 * when clicked. Unlike the other commands here, its constructor loads a toolbar bitmap from an
 * embedded resource, and OnCreate keeps the host object passed in by ArcGIS. Registration goes
 * through the shared category helper.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using ESRI.ArcGIS;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Display;

namespace Help
{
    /// <summary>
    /// Summary description for ViewHelp.
    /// </summary>
    [Guid("c0149b64-f1aa-4798-854b-6dd38c9f89f4")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Help.ViewHelp")]
    public sealed class ViewHelp : BaseCommand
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
        private IApplication m_application;


        #endregion

        #region class constructors
        public ViewHelp()
        {
            m_category = "Cyvelio";
          m_caption = "View Help";
          m_message = "View Help";
          m_toolTip = "View Help";
          m_name = "Help.ViewHelp";
          string bitmapResourceName = "Help.bmp";
          // The Bitmap(Type, string) constructor looks up the resource under this type's
          // namespace, so the image must be embedded as Help.Help.bmp. If the resource is not
          // found, the constructor throws and the command cannot be created.
          m_bitmap = new Bitmap(GetType(), bitmapResourceName);

        }

        #endregion


        #region Overridden Class Methods

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
            // A null hook leaves m_application unset, and OnCreate returns without error.
            if (hook == null)
                return;

            // The as cast leaves m_application null when the hook is some other object than an
            // IApplication, instead of throwing.
            m_application = hook as IApplication;
        }

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
            // The link is handed to the shell, which opens it in the default browser. A failure
            // here is not caught in this method.
            System.Diagnostics.Process.Start("https://cyvelio.atlassian.net/wiki/display/GFA/Cyvelio+for+ArcGIS");
        }
        #endregion
    }
}
