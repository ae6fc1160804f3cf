/*
 * A COM-registered layer extension with a fixed GUID and ProgId that carries an integer ID, a
 * modified flag and a layer checksum. A static helper sets the modified flag on every such
 * extension attached to a layer.
 */
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Server;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataSourcesFile;

namespace ToolbarProxy
{
  [GuidAttribute("e65f5daf-6cac-1bcd-179c-1254f02e19b9")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("ToolbarProxy.LayerIdentificationExtClass")]
  public class LayerIdentificationExtClass :  ILayerIdentificationExtClass
  {
    private int id_;
    private bool modified_ = false;
    private int layer_checksum_ = 0;

    public int ID
    {
      get { return id_;  }
      set { id_ = value; }
    }

    public bool Modified
    {
      get { return modified_; }
      set { UtilCS.Logger.log("LayerIdentificationExtClass.Modified.set, modified", value);  modified_ = value; }
    }

    public static void setModified(ILayer layer, bool modified)
    {
      // A layer that doesn't expose ILayerExtensions is ignored, and extensions of other types are
      // skipped, so an unrelated layer is left untouched.
      ILayerExtensions lx = layer as ILayerExtensions;
      if (lx == null)
        return;
      for (int i=0, n=lx.ExtensionCount; i<n; ++i)
      {
        ILayerIdentificationExtClass e = lx.get_Extension(i) as ILayerIdentificationExtClass;
        if (e != null)
          e.Modified = modified;
      }
    }

    public int LayerChecksum
    {
      get
      {
        return layer_checksum_;
      }
      set
      {
        layer_checksum_ = value;
      }
    }
  }
}
