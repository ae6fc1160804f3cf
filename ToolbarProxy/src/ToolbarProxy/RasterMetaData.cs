/*
 * Stores the settings of an elevation raster (workspace, name, band, z scale and offset,
 * visibility and vertical domain) and persists them through IPersistStream as a version number
 * followed by variant values. Save always writes the version 3 layout and serializes the workspace
 * with Util.save. Load still accepts version 1 streams, which hold a single path that is split
 * into a directory and a raster name. That directory is opened through a workspace factory chosen
 * by whether it is a geodatabase.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using UtilCS;

namespace ToolbarProxy
{
  public class RasterMetaData : IRasterMetaData, IPersistStream
  {
    private int currentVersion = 3;

    /// <summary>
    /// Stays null until it is set or loaded; after a version 1 load it is still null if no
    /// workspace factory was available.
    /// </summary>
    private IWorkspace elevationRasterWorkspace = null;
    private string elevationRasterName = null;
    private string bandName = "";
    private double zScale = 1;
    private double zOffset = 0;
    private bool visible = true;
    private int verticalDomain = 0;


    public IWorkspace ElevationRasterWorkspace
    {
      get { return elevationRasterWorkspace;  }
      set { elevationRasterWorkspace = value; }
    }

    public string ElevationRasterName
    {
      get { return elevationRasterName; }
      set { elevationRasterName = value; }
    }

    public string BandName
    {
      get { return bandName; }
      set { bandName = value; }
    }

    public UID ID
    {
      get 
      { 
        var ret = new UIDClass();
        ret.Value = "ToolbarProxy.RasterMetaData";
        return ret;  
      }
    }

    public double ZScale
    {
      get { return zScale; }
      set { zScale = value; }
    }

    public double ZOffset
    {
      get { return zOffset; }
      set { zOffset = value; }
    }

    public bool Visible
    {
      get { return visible; }
      set { visible = value; }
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
      pcbSize.QuadPart = 0;
    }

    public void IsDirty()
    {
    }

    private void splitPath(string path, out string dir, out string name)
    {
      // Splits at the last backslash, so "C:\data\dem.tif" gives dir "C:\data" and name "dem.tif";
      // with no backslash, i is -1 and Substring(0, -1) throws.
      int i = path.LastIndexOf("\\");
      Logger.log("i", i);
      dir = path.Substring(0, i);
      Logger.log("dir", dir);
      name = path.Substring(i+1);
      Logger.log("name", name);
      Logger.log("path", path);
    }

    private void rasterpath2workspace(string path, out IWorkspace ws, out string name)
    {
      ws = null;
      
      string dir;
      splitPath(path, out dir, out name);

      IWorkspaceFactory wsfactory;

      // A directory that Util.isGdb recognizes is opened as a local database workspace, and any
      // other directory as a file-system workspace.
      if (Util.isGdb(dir))
        wsfactory = Util.rasterWorkspaceFactory(esriWorkspaceType.esriLocalDatabaseWorkspace);
      else
        wsfactory = Util.rasterWorkspaceFactory(esriWorkspaceType.esriFileSystemWorkspace);

      if (wsfactory != null)
        ws = wsfactory.OpenFromFile(dir, 0);
    }

    public void Load(IStream pStm)
    {
      Logger.log("RasterMetaData::Load");
      VariantStreamIOClass vsio = new VariantStreamIOClass();
      vsio.Stream = pStm;

      int version;
      try
      {
        version = Convert.ToInt32(vsio.Read());

        if (version == 1)
        {
          string path = vsio.Read() as string; // Raster path is read from stream
          rasterpath2workspace(path, out elevationRasterWorkspace, out elevationRasterName);
        }
        else
        {
          // Since version 2, elevationRasterWorkspace is a IVariantStream
          elevationRasterWorkspace = Util.loadRaster(vsio);
          elevationRasterName = vsio.Read() as string;
        }

        // A null band name read back is replaced by an empty string, so BandName is not null after
        // a load.
        bandName = vsio.Read() as string;
        if (bandName == null)
          bandName = "";

        zScale = Convert.ToDouble(vsio.Read());
        zOffset = Convert.ToDouble(vsio.Read());
        visible = Convert.ToBoolean(vsio.Read());
        
        // vertical domain added to metadata in version 3
        if (version < 3)
          verticalDomain = 0;
        else
          verticalDomain = Convert.ToInt32(vsio.Read());        
      }
      finally
      {
        // The caller's stream is released here too, so pStm must not be used after Load or Save
        // returns.
        if (Marshal.IsComObject(pStm)) Marshal.FinalReleaseComObject(pStm);
        if (Marshal.IsComObject(vsio)) Marshal.FinalReleaseComObject(vsio);
      }
      
      Logger.log("version", version);
      Logger.log("elevationRasterName = " + elevationRasterName);
      Logger.log("bandName = " + bandName);
      Logger.log("zScale = " + zScale.ToString());
      Logger.log("zOffset = " + zOffset.ToString());
      Logger.log("Visible = " + visible.ToString());
    }

    public void Save(IStream pStm, int fClearDirty)
    {
      Logger.log("RasterMetaData::Save");
      VariantStreamIOClass vsio = new VariantStreamIOClass();
      vsio.Stream = pStm;

      try
      {
        // The write order has to match the version 3 read order in Load: version, workspace, name,
        // band, scale, offset, visibility, vertical domain.
        vsio.Write(currentVersion);
        
        // Save raster as a IVariantStream instead of a path as of version 2
        Util.save(elevationRasterWorkspace, vsio);
        vsio.Write(elevationRasterName);

        vsio.Write(bandName);
        vsio.Write(zScale);
        vsio.Write(zOffset);
        vsio.Write(visible);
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
