/*
 * Adds the ArcGIS command that starts the license sign-in flow by calling an exported function of
 * a native helper library. The class registers itself in the ArcGIS command category through the
 * shared registration helper. The constructor sets the caption, message and tooltip shown in the
 * UI. The click handler calls the login utility entry point and keeps no state between clicks.
 */
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;

using System.Resources;
namespace Help
{
    [Guid("88979976-5AF9-46F9-AAF8-7BE58F98DEE9")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Help.InitializeLicense")]
    public sealed class InitializeLicense : BaseCommand
    {
      #region COM Registration Function(s)
      [ComRegisterFunction()]
      [ComVisible(false)]
      static void RegisterFunction(Type registerType)
      {
        // Required for ArcGIS Component Category Registrar support
        UtilCS.ArcGISCategory.Registration(registerType);
      }

      [ComUnregisterFunction()]
      [ComVisible(false)]
      static void UnregisterFunction(Type registerType)
      {
        // Required for ArcGIS Component Category Registrar support
        UtilCS.ArcGISCategory.Unregistration(registerType);
      }

      #endregion
      #region Private variables
      /// <summary>
      /// Both imports use the cdecl convention and take no arguments, so the native exports must be
      /// plain C functions with matching signatures. A missing DLL shows up only on the first call,
      /// as a DllNotFoundException thrown from the click handler.
      /// </summary>
      [DllImport("CyvelioUtil.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
      private static extern int run_tenduke_loginutility();
      [DllImport("tendukeclient.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
      private static extern void tenduke_init();
      #endregion

      #region class constructors
      public InitializeLicense()
      {
        m_category = "Cyvelio";
        m_caption = "Login";
        m_message = "Sign in to id.cyvelio.no";
        m_toolTip = "Sign in to id.cyvelio.no to consume licenses";
        m_name = "Help.InitializeLicense";
        m_bitmap = null;

      }

      #endregion

      #region Overridden Class Methods

      /// <summary>
      /// Occurs when this command is created
      /// </summary>
      /// <param name="hook">Instance of the application</param>
      public override void OnCreate(object hook)
      {

      }

      /// <summary>
      /// Occurs when this command is clicked
      /// </summary>
      public override void OnClick()
      {
        run_tenduke_loginutility();
      }

    }
    #endregion
}
