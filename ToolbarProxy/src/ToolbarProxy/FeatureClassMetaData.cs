/*
 * Holds the display settings of a feature class and persists them through IPersistStream. It
 * writes a version number first, then visible, showLabels and verticalDomain as variants. Load
 * reads them back in the same order and skips verticalDomain for version 1 streams, which leaves
 * its current value in place (1 on a new object). Seismic is kept only in memory and is not part
 * of the stream.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using UtilCS;

namespace ToolbarProxy
{
  public class FeatureClassMetaData: IFeatureClassMetaData, IPersistStream
  {
    private int currentVersion = 2;
    private bool visible = false;
    private bool showLabels = false;
    private bool seismic = false;
    private int verticalDomain = 1;


    public bool Visible
    {
      get { return visible; }
      set { visible = value; }
    }
  
    public bool ShowLabels
    {
      get { return showLabels; }
      set { showLabels = value; }
    }

    public bool Seismic
    {
      get { return seismic; }
      set { seismic = value; }
    }

    public int VerticalDomain
    {
      get { return verticalDomain; }
      set { verticalDomain = value; }
    }

    public void GetClassID(out Guid pClassID)
    {
      pClassID = GetType().GUID;
    }

    public void GetSizeMax(out _ULARGE_INTEGER pcbSize)
    {
      pcbSize = new _ULARGE_INTEGER();
      // A size of zero is reported here rather than an upper bound on the data written.
      pcbSize.QuadPart = 0;
    }

    public void IsDirty()
    {
    }

    public void Load(IStream pStm)
    {
      Logger.log("FeatureClassMetaData::Load");
      VariantStreamIOClass vsio = new VariantStreamIOClass();
      vsio.Stream = pStm;
      // The stored value replaces this default as soon as the third read succeeds.
      showLabels = true; // default

      int version;
      try
      {
        version = Convert.ToInt32(vsio.Read());
        visible = Convert.ToBoolean(vsio.Read());
        showLabels = Convert.ToBoolean(vsio.Read());
        // Version 1 streams end after showLabels, so a fourth read there would consume data that
        // belongs to whatever follows in the stream.
        if (version > 1)
        {
          verticalDomain = Convert.ToInt32(vsio.Read());
        }
      }
      finally
      {
        // Both the caller's stream and the helper are released here when they are COM objects, so
        // pStm must not be used after Load or Save returns.
        if (Marshal.IsComObject(pStm)) Marshal.FinalReleaseComObject(pStm);
        if (Marshal.IsComObject(vsio)) Marshal.FinalReleaseComObject(vsio);
      }
      
      Logger.log("version", version);
      Logger.log("visible", visible);
      Logger.log("showLabels", showLabels);
      Logger.log("verticalDomain", verticalDomain);
    }

    public void Save(IStream pStm, int fClearDirty)
    {
      Logger.log("FeatureClassMetaData::Save");
      VariantStreamIOClass vsio = new VariantStreamIOClass();

      vsio.Stream = pStm;

      try
      {
        // Always writes the version 2 layout with all four values, so anything saved here loads
        // through the version > 1 branch.
        vsio.Write(currentVersion);
        vsio.Write(visible);
        vsio.Write(showLabels);
        vsio.Write(verticalDomain);
      }
      finally
      {
        if (Marshal.IsComObject(pStm)) Marshal.FinalReleaseComObject(pStm);
        if (Marshal.IsComObject(vsio)) Marshal.FinalReleaseComObject(vsio);
      }
    }
  }
}
