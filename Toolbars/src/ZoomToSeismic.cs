using System.Runtime.InteropServices;

namespace Toolbars
{

    /// <summary>
    /// Zoom To Active Seismic  Command.
    /// </summary>
    [Guid("25A8CFB1-FD57-4C82-B258-215D924E7F3E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.ZoomToSeismic")]
    public sealed class ZoomToSeismic : ESRI.ArcGIS.ADF.BaseClasses.BaseCommand
    {
        #region Component Category Registration

        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(System.Type registerType)
        {
            //Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Registration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(System.Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Unregistration(registerType);
        }//UnregisterFunction
        #endregion

        public ZoomToSeismic()
        {
        	m_category = "Cyvelio";
            m_message = "Zoom to active seismic slice or line.";
            m_toolTip = m_caption = "Zoom To Active Seismic";
	        m_name = "Toolbars.ZoomToSeismic";

            try
            {
                var bitmapResourceName = GetType().Name + ".bmp";
                m_bitmap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
            }//try
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }//catch
        }//ZoomToSeismic()

        #region Overridden Class Methods
        public override bool Enabled
        {
           get
           {
              // Evaluated each time the UI queries the command, so the license check must stay
              // cheap.
              return UtilCS.Util.isUsingCyvelioLicense();
           }
        }

        /// <summary>
        /// Occurs when this command is created
        /// </summary>
        /// <param name="hook">Instance of the application</param>
        public override void OnCreate(object hook)
        {
        }//OnCreate

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
	        UtilCS.Logger.log("ZoomToSeismic.OnClick()");
			// All of the zoom logic lives in the controller.
			STController.Instance.zoomToSeismic();   
        }//OnClick
        #endregion
    }//class
}//namespace
