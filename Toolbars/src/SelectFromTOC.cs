/*
 * A toolbar button that, when clicked, hands off to the shared STController instance to activate
 * the seismic section highlighted in the layer list. It stores the application hook on creation
 * and loads its image from an embedded resource. It is enabled only while the UtilCS license check
 * passes, and all selection work happens in the controller.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;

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
  [Guid("25dafdbc-823c-436d-bd58-bc78fc51a5f6")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Toolbars.SelectFromTOC")]
  public sealed class SelectFromTOC : BaseCommand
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
      // Registered under MxCommands rather than MxCommandBars, so it is listed as a command that
      // can be placed on a toolbar, not as a toolbar itself.
      ESRI.ArcGIS.ADF.CATIDs.MxCommands.Register(String.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }
    static void ArcGISCategoryUnregistration(Type registerType)
    {
      ESRI.ArcGIS.ADF.CATIDs.MxCommands.Unregister(String.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", registerType.GUID));
    }

    #endregion
    private IApplication m_application;

    public SelectFromTOC()
    {
      base.m_category = "Cyvelio"; //localizable text
      // The chained assignment gives the caption and the status-bar message the same text.
      base.m_caption = m_message = "Activate the seismic section that is highlighted in the Table of Contents.";//localizable text 
      base.m_toolTip = "Activate Seismics From Table Of Contents";//localizable text 
      base.m_name = "Cyvelio.SelectFromTOC";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")

      try
      {
        string bitmapResourceName = GetType().Name + ".bmp";
        // Looks for an embedded resource named SelectFromTOC.bmp in this type's namespace. If it
        // is missing, the exception is only traced and the button is created with no image.
        base.m_bitmap = new Bitmap(GetType(), bitmapResourceName);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex.Message, "Invalid Bitmap");
      }
    }

    public override bool Enabled
    {
      get
      {
        // This override replaces the m_enabled flag set in OnCreate, so availability depends only
        // on the license check, evaluated again each time the framework asks.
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
      // A null hook returns early, so m_application is never assigned.
      if (hook == null)
        return;

      m_application = hook as IApplication;

      m_enabled = true;

    }

    /// <summary>
    /// Occurs when this command is clicked
    /// </summary>
    public override void OnClick()
    {
      STController.Instance.SelectFromTOC();
    }
    #endregion
  }
}
