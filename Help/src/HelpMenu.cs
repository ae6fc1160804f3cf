using System;
using ESRI.ArcGIS.Geodatabase;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ADF.BaseClasses;
using System.Resources;

namespace Help
{
    /// <summary>
    /// The CLSID from this Guid is the registry key that is written to MxCommandBars and
    /// SxCommandBars.
    /// </summary>
    [Guid("e1307b33-77f2-455e-9e99-f49dc893ec91")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Help.HelpMenu")]
    public sealed class HelpMenu : BaseMenu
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

      #region ArcGIS Component Category Registrar generated code
      /// <summary>
      /// Required method for ArcGIS Component Category registration -
      /// Do not modify the contents of this method with the code editor.
      /// </summary>
      private static void ArcGISCategoryRegistration(Type registerType)
      {
        // The doubled braces put literal braces around the GUID; for example a GUID e1307b33-…
        // gives CLSID\{e1307b33-…}.
        string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
        // This registers the menu in both the ArcMap and the ArcScene command bar categories, so
        // it is offered in both hosts.
        MxCommandBars.Register(regKey);
        SxCommandBars.Register(regKey);
      }
      /// <summary>
      /// Required method for ArcGIS Component Category unregistration -
      /// Do not modify the contents of this method with the code editor.
      /// </summary>
      private static void ArcGISCategoryUnregistration(Type registerType)
      {
        // Unregistration has to name the same categories as registration, or stale entries are
        // left behind.
        string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
        MxCommandBars.Unregister(regKey);
        SxCommandBars.Unregister(regKey);
      }



      #endregion
      #endregion

      /// <summary>
      /// Each string must match the ProgId of a registered command; an unknown ProgId gives an
      /// empty or missing item at run time. Because BeginGroup comes before each later item, every
      /// entry sits in its own group with a separator between.
      /// </summary>
      public HelpMenu()
      {
        AddItem("Help.ViewHelp");
        BeginGroup(); //Separator
        AddItem("Help.InitializeLicense");
        BeginGroup(); //Separator
        AddItem("Help.Debug");
        BeginGroup(); //Separator
        AddItem("Help.ViewCopyright");
        BeginGroup(); //Separator
        AddItem("Help.About");
      }
      public override string Caption
      {
        get
        {
          return "Help";
        }
      }
      /// <summary>
      /// Name must stay unique among the command bars in the host.
      /// </summary>
      public override string Name
      {
        get
        {
          return "Help.HelpMenu";
        }
      }
    }
}
