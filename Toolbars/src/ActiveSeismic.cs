/*
 * Keeps a toolbar drop-down of the seismic cubes and lines in the map and links its selection with
 * the shared seismic controller. findSeismic rebuilds the list from OnOpenDocument and from the
 * item added and deleted handlers, and the last chosen name in selectedName lets each rebuild
 * select that layer again. Picking an entry sets the controller's active layer: a cube's first
 * slice layer, or the line layer itself. setSelected goes the other way, showing a layer chosen
 * elsewhere while syncingSelection keeps that change from being sent back.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.SystemUI;
using UtilCS;

namespace Toolbars
{
    /// <summary>
    /// Command that works in ArcMap/Map/PageLayout
    /// </summary>
    [Guid("6B03674A-3930-4BEB-92C4-70F75FD18C17")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.ActiveSeismic")]
    public partial class ActiveSeismic : BaseCommand, IToolControl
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

        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces produce literal braces, so the key reads
            // HKEY_CLASSES_ROOT\CLSID\{guid} with this class's GUID inside.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Register(regKey);

        }
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            MxCommands.Unregister(regKey);

        }
        #endregion
        private IApplication m_application;
        private IDocumentEvents_Event m_docEvents;
        /// <summary>
        /// The delegates are kept in fields so removeActiveViewEvents detaches the same instances
        /// that were attached.
        /// </summary>
        private IActiveViewEvents_ContentsChangedEventHandler m_ActiveViewEventsContentsChanged;
        private IActiveViewEvents_ItemAddedEventHandler m_ActiveViewEventsItemAdded;
        private IActiveViewEvents_ItemDeletedEventHandler m_ActiveViewEventsItemDeleted;
        /// <summary>
        /// Must be non-null whenever removeActiveViewEvents runs, because that method detaches from
        /// it without a check.
        /// </summary>
        private IActiveViewEvents_Event m_activeViewEvents;
        /// <summary>
        /// Survives list rebuilds and is matched by display name, so a choice persists across
        /// findSeismic while a layer of that name exists.
        /// </summary>
        private string selectedName = "";
        private bool syncingSelection;
        public ComboBox comboBox = new ComboBox();

        private void removeActiveViewEvents()
        {
            Logger.log("Entered ActiveSeismic.removeActiveViewEvents()");
            // Handlers are detached from the map they were attached to, which the document events
            // have already replaced as the focus map.
            m_activeViewEvents.ContentsChanged -= m_ActiveViewEventsContentsChanged;
            m_activeViewEvents.ItemAdded -= m_ActiveViewEventsItemAdded;
            m_activeViewEvents.ItemDeleted -= m_ActiveViewEventsItemDeleted;

            Logger.log("Leaving ActiveSeismic.removeActiveViewEvents()");
        }

        /// <summary>
        /// Detaching before setUpActiveViewEvents runs keeps the handlers from being attached twice
        /// to the same view.
        /// </summary>
        private void activeViewChanged()
        {
            removeActiveViewEvents();
            setUpActiveViewEvents();
        }

        private void OnOpenDocument()
        {
            Logger.log("ActiveSeismic.OnOpenDocument()");
            activeViewChanged();
            findSeismic();
        }
        private void OnNewDocument()
        {
            Logger.log("ActiveSeismic.OnNewDocument()");
            activeViewChanged();
            // Only empties the list; selectedName is kept, so a later findSeismic reselects a
            // layer with that name.
            comboBox.Items.Clear();
        }

        /// <summary>
        /// Returns the first direct child that is a slice layer, or null for an empty group or one
        /// without any; nested groups are not searched.
        /// </summary>
        private ToolbarProxy.ISliceLayer firstSlice(ICompositeLayer group)
        {
            for (int i = 0; i < group.Count; i++)
            {
                ToolbarProxy.ISliceLayer sl = group.get_Layer(i) as ToolbarProxy.ISliceLayer;
                if (sl != null)
                    return sl;
            }
            return null;
        }

        private void comboBox_SelectedValueChanged(Object sender, EventArgs e)
        {
            Logger.log("comboBox_SelectedValueChanged");
            // A sync from setSelected only shows the layer chosen elsewhere.
            if (syncingSelection) return;
            ComboBox combo = (ComboBox)sender;
            // A cube entry holds a composite layer and a line entry holds a line layer; the branch
            // below tests the composite layer first.
            CubeLayer l = combo.Items[combo.SelectedIndex] as CubeLayer;
            selectedName = l.ToString();
            ICompositeLayer grp = l.CompositeLayer;
            if (grp != null)
            {
                ToolbarProxy.ISliceLayer sl = firstSlice(grp);
                if (sl != null)
                {
                    // The controller is only updated once it exists; otherwise the selection
                    // changes only the combo box.
                    STControllerMx controller = STController.Instance;
                    if (controller != null)
                        controller.ActiveLayer = sl as ToolbarProxy.ISeismicLayer;
                }
            }
            else
            {
                // A line entry goes to the controller directly; an entry with neither layer
                // changes only selectedName.
                ToolbarProxy.ILineLayer ll = l.Line;
                if (ll != null)
                {
                    STControllerMx controller = STController.Instance;
                    if (controller != null)
                        controller.ActiveLayer = ll as ToolbarProxy.ISeismicLayer;
                }
            }

            Logger.log("cube", l.ToString());
        }

        private void OnActiveViewEventsItemDeleted(object Item)
        {
            Logger.log("ActiveSeismic.OnActiveViewEventsItemDeleted()");
            // Any added or removed item triggers a full rebuild of the list.
            findSeismic();
        }
        private void OnActiveViewEventsItemAdded(object Item)
        {
            Logger.log("ActiveSeismic.OnActiveViewEventsItemAdded()");
            findSeismic();
        }
        private void OnActiveViewEventsContentsChanged()
        {
            Logger.log("ActiveSeismic.OnActiveViewEventsContentsChanged()");
        }

        private void findSeismic()
        {
            Logger.log("Entered ActiveSeismic.findSeismic()");
            comboBox.Items.Clear();
            List<ICompositeLayer> cubes = Util.findLayers<ICompositeLayer>();
            // One entry per composite layer with at least one direct slice child, in findLayers
            // order; the break means a cube with three slices still yields one entry. Line layers
            // are appended after all cubes.
            foreach (ICompositeLayer cube in cubes)
            {
                for (int i = 0; i < cube.Count; ++i)
                {
                    if (cube.get_Layer(i) is ToolbarProxy.ISliceLayer)
                    {
                        comboBox.Items.Add(new CubeLayer(cube));
                        break;
                    }
                }
            }

            List<ToolbarProxy.ILineLayer> lines = Util.findLayers<ToolbarProxy.ILineLayer>();
            foreach (ToolbarProxy.ILineLayer line in lines)
            {
                comboBox.Items.Add(new CubeLayer(line));
            }

            int j = findName(selectedName);
            Logger.log("j", j);
            if (j >= 0)
                comboBox.SelectedIndex = j;
            Logger.log("Leaving ActiveSeismic.findSeismic()");
        }

        /// <summary>
        /// Linear search returning the first match, so entries sharing a name resolve to the
        /// earlier one; -1 when nothing matches or the list is empty.
        /// </summary>
        private int findName(String name)
        {
            for (int i = 0; i < comboBox.Items.Count; ++i)
            {
                CubeLayer l = comboBox.Items[i] as CubeLayer;
                if (name == l.ToString())
                    return i;
            }
            return -1;
        }

        public void setSelected(ToolbarProxy.ISeismicLayer sl)
        {
            if (sl == null)
                return;
            Logger.log("Entered ActiveSeismic.setSelected()");
            syncingSelection = true;
            
            // A slice is shown through its containing cube, found with UtilGSX.findParent; any
            // other seismic layer is shown under its own name.
            if (sl is ToolbarProxy.ISliceLayer)
            {
                // set combo to parent
                ILayer l = UtilGSX.findParent(sl as ToolbarProxy.ISliceLayer) as ILayer;
                if (l != null)
                {
                    // Stored even when the name is not listed yet, so a later rebuild can select
                    // it.
                    selectedName = l.Name;

                    int i = findName(l.Name);
                    if (i >= 0)
                        comboBox.SelectedIndex = i;

                }
            }
            else
            {
                ILayer l = sl as ILayer;
                selectedName = l.Name;

                int i = findName(l.Name);
                if (i >= 0)
                    comboBox.SelectedIndex = i; 

            }
            syncingSelection = false;
            Logger.log("Leaving ActiveSeismic.setSelected()");
        }

        public ActiveSeismic()
        {
            m_category = "Cyvelio"; //localizable text
            m_caption = "Active Seismic";  //localizable text
            m_message = "The seismic cube or line that is active. Select seismic by from drop-down list. Alternatively select by pressing shift and clicking on it the Cyvelio 3D Window.";  //localizable text 
            m_toolTip = "Active Seismic";  //localizable text
            m_name = "Toolbars.ActiveSeismic";   //unique id, non-localizable (e.g. "MyCategory_MyCommand")

            comboBox.Width = 100;
            comboBox.Text = "";
            comboBox.Enabled = true;
            // The user can only pick listed entries, not type a name.
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            
            // The icon is the embedded resource ActiveSeismic.bmp; if loading fails the message is
            // only traced and m_bitmap is left unset.
            try
            {
                //Add resource bitmap name
                string bitmapResourceName = GetType().Name + ".bmp";
                m_bitmap = new Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        #region Overriden Class Methods

        /// <summary>
        /// Occurs when this command is clicked
        /// </summary>
        public override void OnClick()
        {
			// The click event is called whenever the user selects a command from the Tools, Styles, or Search menus. 
			// For example, the Zoom In command, which is exposed to users as a button, is also available from the Tools menu.
        }

        #region "Tool APIs for CommandBar"


        /// <summary>
        /// Called when the item is dropped on the command bar.
        /// </summary>
        /// <param name="barType"></param>
        public bool OnDrop(esriCmdBarType barType)
        {
            // Accepts placement on any command bar type.
            return true;
        }

        /// <summary>
        /// Called when the tool receives focus
        /// </summary>
        /// <param name="complete"></param>
        public void OnFocus(ESRI.ArcGIS.SystemUI.ICompletionNotify complete)
        {
        }

        /// <summary>
        /// Handle of the control for the tool.
        /// </summary>
        public int hWnd
        {
            // Reading Handle creates the native combo window if it does not exist yet.
            get { return comboBox.Handle.ToInt32(); }
        }

        #endregion

        #endregion
    }
}
