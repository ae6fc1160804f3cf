/*
 * Settings for an elevation raster: the workspace and raster name that locate it, a band name, Z
 * scale and offset, visibility and an integer vertical domain.
 */
using System;
using System.Windows.Forms;
using stdole;
using ESRI.ArcGIS.Geodatabase;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;

namespace ToolbarProxy
{
    [Guid("1FD061B1-5021-41FD-A1E3-6AB916682128")]
    public interface IRasterMetaData
    {
        IWorkspace ElevationRasterWorkspace { get; set; }

        string ElevationRasterName { get; set; }

        string BandName { get; set; }

        double ZScale { get; set; }

        double ZOffset { get; set; }

        bool Visible { get; set; }

        int VerticalDomain { get; set; }
    }
}
