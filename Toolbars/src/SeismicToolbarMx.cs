/*
 * Registers a toolbar class in ArcMap's command-bar category so the seismic toolbar can be loaded,
 * and calls Initialize.initializeMx whenever an instance is built. The toolbar's contents come
 * from the SeismicToolbar base class. This subclass adds only the COM registration hooks, that
 * startup call and its Name.
 */
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.ADF;

using ESRI.ArcGIS;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;

namespace Toolbars
{
  [Guid("6d2b5229-7064-4954-bcf1-4802977f82f1")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Toolbars.SeismicToolbarMx")]
  public sealed class SeismicToolbarMx : SeismicToolbar
  {
    #region COM Registration Function(s)
    [ComRegisterFunction(), ComVisible(false)]

    private static void RegisterFunction(Type registerType)
    {
      // Required for ArcGIS Component Category Registrar support
      ArcGISCategoryRegistration(registerType);
    }

    [ComUnregisterFunction(), ComVisible(false)]
    private static void UnregisterFunction(Type registerType)
    {
      // Required for ArcGIS Component Category Registrar support
      ArcGISCategoryUnregistration(registerType);
    }

    private static void ArcGISCategoryRegistration(Type registerType)
    {
      // The tripled braces produce literal braces around the GUID, so the key reads
      // HKEY_CLASSES_ROOT\CLSID\{6d2b5229-...}, the form the category registrar expects.
      ESRI.ArcGIS.ADF.CATIDs.MxCommandBars.Register(String.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }
    private static void ArcGISCategoryUnregistration(Type registerType)
    {
      ESRI.ArcGIS.ADF.CATIDs.MxCommandBars.Unregister(String.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }

    #endregion

    public SeismicToolbarMx()
    {
      Initialize.initializeMx();
    }

    public override string Name
    {
      get
      {
        // Returns a fixed identifier rather than the caption shown to users.
        return "SeismicToolbarMx";
      }
    }

  }
}
