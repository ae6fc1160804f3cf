using System.Runtime.InteropServices;
using ESRI.ArcGIS.ArcMapUI;

namespace Toolbars
{
    /// <summary>
    /// The Low text box of the colour ramp stretch, the counterpart of MaxAmplitude; it registers
    /// through MaxAmplitude's registration function.
    /// </summary>
    [Guid("0cd8c0da-b105-4bff-8b3d-3b40e94f85a7")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.MinAmplitude")]
    public class MinAmplitude : MaxAmplitude
    {
        public MinAmplitude()
        {
            m_caption = "Low";
            m_message = "Color ramp stretch: low.";
            m_toolTip = "Low Value";
            m_name = "Toolbars.MinAmplitude";
        }

        public override void OnCreate(object hook)
        {
            if (hook == null)
                return;
            m_enabled = hook is IMxApplication;
            ColorRampController.instance().MinAmplitude = textBox;
        }
    }
}
