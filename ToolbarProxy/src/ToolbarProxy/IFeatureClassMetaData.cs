/*
 * Four read-write settings for a feature class: visibility, label display, a seismic flag and an
 * integer vertical domain.
 */
using System;
using System.Windows.Forms;
using stdole;
using System.Runtime.InteropServices;

namespace ToolbarProxy
{
    [Guid("0CBD1C6A-33CF-49CB-9962-45280AA9AB9B")]
    public interface IFeatureClassMetaData
    {
         bool Visible { get; set; }

         bool ShowLabels { get; set; }

         bool Seismic { get; set; }

         int VerticalDomain { get; set; }
    }
}
