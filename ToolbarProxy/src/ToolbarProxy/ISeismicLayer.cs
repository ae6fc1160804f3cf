/*
 * Seismic layer contract: feature location (workspace, class name, object id), an active flag, a
 * distance from a point, and color-ramp settings.
 */
using System;
using System.Windows.Forms;
using stdole;
using ESRI.ArcGIS.Geodatabase;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;

namespace ToolbarProxy
{
    [Guid("05313E9C-26AB-4871-A496-EBFD66D70A0E")]
    public interface ISeismicLayer
    {
         IWorkspace Workspace { get; set; }

         string FeatureClassName { get; set; }

         int OID { get; set; }

         /// <summary>
         /// Guid is read-only and an int, not a System.Guid, unlike the settable identity
         /// properties around it.
         /// </summary>
         int Guid { get; }

         bool IsActive { get; set; }

         double distanceToPoint(IPoint pnt);

         double SampleMinEffective { get; set; }

         double SampleMaxEffective { get; set; }

         bool ZeroCenterColorRamp { get; set; }

         bool ReverseColorRamp { get; set; }

         string ColorRamp { get; set; }
    }
}
