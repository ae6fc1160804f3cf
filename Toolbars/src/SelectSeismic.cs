/*
 * A map tool that lets the user pick a seismic section and drag it. While the tool is active, each
 * mouse press, move and release is forwarded unchanged to the shared STController, so the
 * controller sees the full down, move and up sequence and keeps any drag state between calls. The
 * tool loads its image and cursor from embedded resources and is enabled only while the license
 * check passes.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using UtilCS;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.BaseClasses;

using ESRI.ArcGIS;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;

namespace Toolbars
{
  [Guid("67ff7716-1927-4741-8393-aeed7131e8e3")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Toolbars.SelectSlice")]
  public sealed class SelectSeismic : BaseTool
  {
    #region COM Registration Function(s)
    [ComRegisterFunction()]
    [ComVisible(false)]
    static void RegisterFunction(Type registerType)
    {
      // Required for ArcGIS Component Category Registrar support
      ArcGISCategoryRegistration(registerType);
    }

    [ComUnregisterFunction()]
    [ComVisible(false)]
    static void UnregisterFunction(Type registerType)
    {
      // Required for ArcGIS Component Category Registrar support
      ArcGISCategoryUnregistration(registerType);
    }

    static void ArcGISCategoryRegistration(Type registerType)
    {
      ESRI.ArcGIS.ADF.CATIDs.MxCommands.Register(String.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }
    static void ArcGISCategoryUnregistration(Type registerType)
    {
      ESRI.ArcGIS.ADF.CATIDs.MxCommands.Unregister(String.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }

    #endregion
    private IApplication m_application;

    public SelectSeismic()
    {
      base.m_category = "Cyvelio"; //localizable text
      base.m_caption = "Select active seismic slice or seismic line.";  //localizable text 
      base.m_message = "Select and move a seismic section by dragging on the map.";  //localizable text
      base.m_toolTip = "Activate Seismics From Map";  //localizable text 
      base.m_name = "Cyvelio.SelectSlice";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")

      try
      {
        string bitmapResourceName = GetType().Name + ".bmp";
        base.m_bitmap = new Bitmap(GetType(), bitmapResourceName);
        // The cursor is loaded after the bitmap in the same try block. If SelectSeismic.bmp is
        // missing, SelectSeismic.cur is never tried and m_cursor stays unset.
        m_cursor = new System.Windows.Forms.Cursor(GetType(), GetType().Name + ".cur");
      }
      catch (Exception ex)
      {
        // Failures go to Logger.log rather than Trace, and construction continues without the
        // image.
        Logger.log(ex.Message, "Invalid Bitmap");
      }
    }

    public override bool Enabled
    {
      get
      {
        return UtilCS.Util.isUsingCyvelioLicense();
      }
    }

    #region Overridden Class Methods

    /// <summary>
    /// Occurs when this command is created
    /// </summary>
    /// <param name="hook">Instance of the application</param>
    public override void OnCreate(object hook)
    {
      // There is no null check here. A null or non-IApplication hook leaves m_application null,
      // but the tool is still marked enabled.
      m_application = hook as IApplication;

      m_enabled = true;
    }

    /// <summary>
    /// Occurs when this command is clicked
    /// </summary>
    public override void OnClick()
    {
    }
    //Called when the mouse button is pressed
    public override void OnMouseDown(int Button, int Shift, int X, int Y)
    {
      // Button, Shift and the X, Y position are passed through as received. The controller decides
      // which button starts a selection or a drag.
      STController.Instance.SelectSeismicMouseDown(Button, Shift, X, Y);
    }

    //Called when the mouse moves
    public override void OnMouseMove(int Button, int Shift, int X, int Y)
    {
      STController.Instance.SelectSeismicMouseMove(Button, Shift, X, Y);
    }

    //Called when the mouse button is released
    public override void OnMouseUp(int Button, int Shift, int X, int Y)
    {
      STController.Instance.SelectSeismicMouseUp(Button, Shift, X, Y);
    }

    #endregion
  }
}
