/*
 * Read-only description of a slice layer: its type and position, cube paths and names, sample
 * range, native spatial reference, a vertical depth flag and its workspace.
 */
using System;
using System.Windows.Forms;
using stdole;
using ESRI.ArcGIS.Geodatabase;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;

namespace ToolbarProxy
{
    [Guid("38B8D7B7-22F9-4073-A26D-969F201CCB3C")]
    public interface ISliceLayer
    {
         int ISliceType { get; }

         double Position { get; }

         string CubePath { get; }

         string RasterDirectory { get; }

         string URL { get; }

         string CubeSEGY { get; }

         string CubeIndex { get; }

         string CubeName { get; }

         double SampleMin { get; }

         double SampleMax { get; }

         ISpatialReference NativeSpatialReference { get; }

         bool VerticalDepthDomain { get; }

         string workspacePathName { get; }

         IWorkspace Workspace { get; }

         /// <summary>
         /// The only method here; it returns a double for a field named by the caller.
         /// </summary>
         double getFeatureClassFieldDouble(string FieldName);
    }
}
