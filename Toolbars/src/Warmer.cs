using System;
using System.Runtime.InteropServices;
using System.Drawing;
using ESRI.ArcGIS.ADF.BaseClasses;
using UtilCS;

namespace Toolbars
{
    /// <summary>
    /// Summary description for Warmer.
    /// </summary>
    [Guid("CCE9C93C-91E9-4FDD-BE2D-E7B4FD6FA255")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.Warmer")]
    public sealed class Warmer : BaseCommand
    {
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

        /// <summary>
        /// Has no bitmap and does nothing when clicked except write a log entry.
        /// </summary>
        public Warmer()
        {
            m_category = "Cyvelio";
            m_caption = m_message = m_toolTip = "Warmer (Increased Saturation) Color Ramp (F5)";
            m_name = "Toolbars.Warmer";
            m_bitmap = null;
        }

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
          UtilCS.Logger.log("Warmer.OnClick()");
        }//OnClick
        #endregion
    }//class
}//namespace
