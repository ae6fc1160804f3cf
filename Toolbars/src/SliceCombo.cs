/*
 * A drop-down that lists the slice numbers of the active 3D volume and passes the user's choice to
 * STController. The controller drives it through two events subscribed in OnCreate: SetSlices
 * rebuilds the list from a min, max and step, and SetSlice selects an entry by slice number. Each
 * added item gets a cookie from the combo hook, and two dictionaries map cookies to slice values
 * and back. Polling Enabled empties the list whenever the active data is not 3D.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UtilCS;
using System.Diagnostics;
using System.Drawing;

using ESRI.ArcGIS;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.BaseClasses;

namespace Toolbars
{
  [Guid("b355b2d1-92a2-48b4-a134-a9af04578187")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("Toolbars.SliceCombo")]
  public sealed class SliceCombo : BaseCommand, ESRI.ArcGIS.SystemUI.IComboBox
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

    /// <summary>
    /// Filled only by Add and emptied only by Clear, together with slice2cookie, so each listed
    /// value has exactly one cookie.
    /// </summary>
    private Dictionary<int, double> cookie2slice = new Dictionary<int, double>();
    private Dictionary<double, int> slice2cookie = new Dictionary<double, int>();
    private ESRI.ArcGIS.SystemUI.IComboBoxHook comboHook;

    public SliceCombo()
    {
      base.m_category = "Cyvelio"; //localizable text
      base.m_caption = "Slice number";  //localizable text 
      base.m_message = "Slice number of active slice.";  //localizable text 
      base.m_toolTip = "Active Slice Number";  //localizable text 
      base.m_name = "Cyvelio.SliceNumber";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")

      try
      {
        string bitmapResourceName = GetType().Name + ".bmp";
        base.m_bitmap = new Bitmap(GetType(), bitmapResourceName);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex.Message, "Invalid Bitmap");
      }
    }

    #region Overridden Class Methods

    /// <summary>
    /// Occurs when this command is created
    /// </summary>
    /// <param name="hook">Instance of the application</param>
    public override void OnCreate(object hook)
    {
      if (hook == null) return;

      comboHook = hook as ESRI.ArcGIS.SystemUI.IComboBoxHook;
      // Initialization runs only when hosted by ArcMap. The event subscriptions below happen for
      // any non-null hook.
      if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
      {
        Initialize.initializeMx();
      }
      STController.Instance.SetSlice += new SetSliceDelegate(SetSliceNr);
      STController.Instance.SetSlices += new SetSlicesDelegate(SetSlices);
    }

    /// <summary>
    /// Occurs when this command is clicked
    /// </summary>
    public override void OnClick()
    {
    }

    public override bool Enabled
    {
      get
      {
        // The framework may poll Enabled before the controller exists.
        if (STController.Instance == null) return false;  //so it doesn't crash at startup.

        bool is3D =
         STController.Instance.activeIs3D();
        if (!is3D)
        {
          // Clearing is a side effect of polling, so the list stays empty until SetSlices rebuilds
          // it.
          Clear();
        }
        return is3D;
      }
    }

    #endregion

    public int DropDownHeight
    {
      get
      {
        // Number of items the list shows before it scrolls.
        return 10;
      }
    }

    public string DropDownWidth
    {
      get
      {
        // The control is sized to fit this sample text, not a pixel count.
        return "aaaaaaaaa";
      }
    }

    public bool Editable
    {
      get
      {
        return true;
      }
    }

    public string HintText
    {
      get
      {
        return "";
      }
    }

    public void OnEditChange(string editString)
    {
      Logger.log("SliceCombo::OnEditChange");
      Logger.log("editString", editString);
    }

    public void OnEnter()
    {
      Logger.log("SliceCombo::OnEnter");
      // Typing is allowed, but Enter acts on the hook's current selection cookie, not on the typed
      // text; with no listed item selected it does nothing.
      int cookie = comboHook.Selected;
      if (cookie2slice.ContainsKey(cookie))
        OnSelChange(cookie);
    }

    public void OnFocus(bool set)
    {
    }

    public void OnSelChange(int cookie)
    {
      Logger.log("SliceCombo::OnSelChange");
      // The cookie must be one returned by Add since the last Clear. Any other cookie throws
      // KeyNotFoundException.
      double value = cookie2slice[cookie];
      STController.Instance.SliceSelected(value);
    }

    public bool ShowCaption
    {
      get
      {
        return false;
      }
    }

    public string Width
    {
      get
      {
        return "aaaaaaaaa";
      }
    }

    public ESRI.ArcGIS.SystemUI.IComboBoxHook ComboHook
    {
      get
      {
        return comboHook;
      }
      set
      {
        comboHook = value;
      }
    }

    public void Clear()
    {
      comboHook.Clear();
      cookie2slice.Clear();
      slice2cookie.Clear();
    }

    public void Add(double value, string prefix)
    {
      int cookie = comboHook.Add(prefix + value.ToString());
      cookie2slice.Add(cookie, value);
      // Adding a value that is already listed throws ArgumentException here, after the item has
      // already gone into the hook.
      slice2cookie.Add(value, cookie);
    }

    void SetSlices(double min, double max, double step, string prefix)
    {
      Clear();
      // For min 100, max 110 and step 5 the list holds 100, 105 and 110, each shown as prefix plus
      // value. Math.Abs lets a negative step still count upward from min.
      for (double v = min; v <= max; v += Math.Abs(step))
      {
        Add(v, prefix);
      }
    }

    public void SetSliceNr(double sliceNr)
    {
      // The lookup uses exact double equality, so sliceNr must match a value that SetSlices
      // generated.
      int cookie = slice2cookie[sliceNr];
      comboHook.Select(cookie);
    }
  }
}
