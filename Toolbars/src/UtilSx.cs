/*
 * Returns the camera of the active viewer in the running application's scene document.
 */
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.ArcScene;

namespace Toolbars
{
    class UtilSx
    {
        public static ICamera getCamera()
        {
            IScene scene = ((ISxDocument)UtilCS.Util.appRef().Document).Scene;
            return scene.SceneGraph.ActiveViewer.Camera;
        }
    }
}
