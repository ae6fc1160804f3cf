/*
 * Toolbar button that passes the display of the selected seismic features to the shared
 * controller. The static functions register the class in the ArcGIS component categories, and the
 * constructor sets the captions and the embedded bitmap. OnCreate keeps the application reference.
 * Whether the button is enabled comes from a license check each time the host asks. A click
 * delegates entirely to STController.Instance.DisplaySelected and writes any exception to the
 * trace output.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Framework;
using UtilCS;

namespace Toolbars
{
    /// <summary>
    /// Displays the selected seismic features: a cube as a group of slice layers, a line as a
    /// line layer.
    /// </summary>
    [Guid("235ec9cd-add9-4f77-9dad-b19459d24a01")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.DisplaySelected")]
    public sealed class DisplaySelected : BaseCommand
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // COM registration calls this so the class is added to the host's component categories
            // and can be listed as a command.
            UtilCS.ArcGISCategory.Registration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            UtilCS.ArcGISCategory.Unregistration(registerType);
        }
        #endregion
        private IApplication m_application;

        public DisplaySelected()
        {
            m_category = "Cyvelio"; //localizable text
            m_caption = "Display Selected Seismics";  //localizable text
            m_message = "Display the selected seismic cubes and lines.";  //localizable text
            m_toolTip = "Display Selected Seismics";  //localizable text
            m_name = "Toolbars.DisplaySelected";   //unique id, non-localizable

            try
            {
                //Add resource bitmap name
                string bitmapResourceName = GetType().Name + ".bmp";
                // The bitmap comes from an embedded resource named after the class, here
                // DisplaySelected.bmp. A missing resource throws and is caught below, leaving the
                // button without an image.
                m_bitmap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        public override bool Enabled
        {
            // This override recomputes the value on every query and does not read the m_enabled
            // flag set in OnCreate.
            get { return Util.isUsingCyvelioLicense(); }
        }

        public override void OnCreate(object hook)
        {
            m_application = hook as IApplication;
            m_enabled = true;
        }

        public override void OnClick()
        {
            Logger.log("DisplaySelected.OnClick()");
            try
            {
                // If Initialize.initializeMx has not run, Instance is null and this throws. The
                // catch below only traces the message.
                STController.Instance.DisplaySelected();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Display Selected Seismics");
            }
        }
    }
}
