/*
 * Checked toolbar command that toggles the reverse display of the colour ramp. OnCreate enables
 * the command only inside an ArcMap application and registers it with the ColorRampController
 * singleton, whether or not it is enabled. A click flips the checked flag and reports the new
 * state to the controller. The controller pushes its state back through setChecked, which only
 * updates the flag and does not call the controller, so a change that comes from the controller is
 * not reported back to it.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;

namespace Toolbars
{
    /// <summary>
    /// Checked command that shows the colour ramp in reverse order; the twin of
    /// ZeroCenterCommand.
    /// </summary>
    [Guid("26022ead-a6c0-4b95-94e5-60393424b638")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.ReverseColorRamp")]
    public sealed class ReverseColorRamp : BaseCommand
    {
        private IApplication m_application;

        #region Component Category Registration

        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            UtilCS.ArcGISCategory.Registration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            UtilCS.ArcGISCategory.Unregistration(registerType);
        }
        #endregion

        public ReverseColorRamp()
        {
            m_category = "Cyvelio";
            m_caption = "Reverse Color Ramp";
            m_message = "Display the color ramp in reverse order.";
            m_toolTip = "Reverse Color Ramp";
            m_name = "ReverseColorRamp";

            try
            {
                string bitmapResourceName = GetType().Name + ".bmp";
                // The bitmap is loaded from the embedded resource ReverseColorRamp.bmp. If it is
                // missing, the error is traced and the command gets no image.
                m_bitmap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #region Overridden Class Methods

        public override void OnCreate(object hook)
        {
            if (hook == null )
                return;
            m_application = hook as IApplication;

            // Any hook that is not an IMxApplication leaves the command disabled.
            if (hook is IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;
            // The controller keeps this instance so it can later call setChecked on it.
            ColorRampController.instance().ReverseColorRamp = this;
        }

        public override void OnClick()
        {
            // The flag is flipped before the controller is notified, so an unchecked button that
            // is clicked sends true.
            m_checked = !m_checked;
            ColorRampController.instance().reverseCommandGuiChecked(m_checked);
        }

        public void setChecked(bool is_checked)
        {
            UtilCS.Logger.log("ReverseColorRamp.setChecked()");
            // This only changes the displayed check state and triggers no controller call.
            m_checked = is_checked;
        }

        #endregion
    }
}
