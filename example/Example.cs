// The example plays the desktop GIS host, and does the host's part and no more: it opens the
// workspace folders named on its command line (.gdb folders and raster folders) as the layers of
// a new map, registers the parts' classes as the host's registration tool does, builds the Help
// menu, the seismic toolbar and the property pages from the categories the classes registered
// in, and shows one window with the map, the layer list and the status bar.
// At start it sets the install-folder registry value that the Help commands read, when it is
// missing or names a folder without the debug viewer, to its own output folder, where the build
// copies the debug viewer stand-in (Dbgview.exe), as the installer would.
//   dotnet build example/Example.csproj
//   xvfb-run -a mono example/bin/Debug/net48/Example.exe example/data/Seismic.gdb example/data/rasters
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.Win32;

using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;

namespace Example
{
    /// <summary>
    /// Entry point: it makes sure the install-folder registry value the Help commands read points
    /// at a folder holding Dbgview.exe, then runs the host window until it closes.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for its COM-based parts, such as the
        /// open-file dialog that the catalog picker shows.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            const string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Cyvelio\CyvelioForArcGIS";
            string dir = Registry.GetValue(key, "InstallDir", null) as string;
            // The value is rewritten only when it is missing or its folder lacks Dbgview.exe, so a
            // value that already names a folder with the viewer is kept. The trailing separator is
            // trimmed so that the stored path names the folder without one.
            if (dir == null || !File.Exists(Path.Combine(dir, "Dbgview.exe")))
                Registry.SetValue(key, "InstallDir", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args));
        }
    }

    /// <summary>The map panel: paints without flicker and again on every resize.</summary>
    class MapPanel : Panel
    {
        /// <summary>
        /// The drawing depends on DeviceFrame, which is set to the client size, so ResizeRedraw
        /// repaints the whole panel whenever its size changes, not just the newly exposed strip.
        /// </summary>
        public MapPanel() { DoubleBuffered = true; ResizeRedraw = true; BackColor = Color.White; }
    }

    /// <summary>The property sheet's site: a page that changes enables Apply.</summary>
    class PageSite : IComPropertyPageSite
    {
        /// <summary>
        /// Apply stays disabled until a page reports a change; properties() disables it again after
        /// each apply.
        /// </summary>
        readonly Button m_apply;
        public PageSite(Button apply) { m_apply = apply; }
        public void PageChanged() { m_apply.Enabled = true; }
    }

    /// <summary>
    /// The host window. startApplication builds the application, document and map; registerClasses
    /// fills the categories; the constructor then reads those categories to build toolbars and
    /// menus. Each built item is paired with its command for the 500 ms poll.
    /// </summary>
    class HostForm : Form
    {
        ApplicationClass m_app;
        MxDocumentClass m_doc;
        MapClass m_map;
        /// <summary>
        /// Filled by registerClasses with every exported concrete class, keyed by Type.GUID, so
        /// typeOf can turn a category key back into a class.
        /// </summary>
        readonly Dictionary<Guid, Type> m_types = new Dictionary<Guid, Type>();
        /// <summary>
        /// Keyed by ProgId, so an item listed on several menus or toolbars shares one instance, and
        /// OnCreate runs only once for it.
        /// </summary>
        readonly Dictionary<string, object> m_objects = new Dictionary<string, object>();
        /// <summary>
        /// Every built item with its command, read by updateCommands on each timer tick.
        /// </summary>
        readonly List<KeyValuePair<ToolStripItem, ICommand>> m_commands = new List<KeyValuePair<ToolStripItem, ICommand>>();
        readonly MenuStrip m_menu = new MenuStrip();
        readonly MapPanel m_mapPanel = new MapPanel();
        readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        readonly StatusStrip m_status = new StatusStrip { AutoSize = false, Height = 22 };
        readonly Timer m_timer = new Timer { Interval = 500 };
        /// <summary>
        /// The current map tool, or null when none is selected; it alone receives the map panel's
        /// mouse events.
        /// </summary>
        ITool m_tool;
        /// <summary>
        /// True while fillTree rebuilds the tree, so that AfterSelect events raised by setting
        /// SelectedNode are not written back into the document's selected item.
        /// </summary>
        bool m_filling;

        public HostForm(string[] folders)
        {
            Text = "Seismic - example host";
            ClientSize = new Size(1200, 720);
            // The order matters: item() hands m_app to the commands, so the application must exist
            // before any item is built, and the loop below reads MxCommandBars, which only
            // registerClasses fills.
            startApplication(folders);
            registerClasses();

            var split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
            split.Panel1.Controls.Add(m_tree);
            m_mapPanel.Dock = DockStyle.Fill;
            split.Panel2.Controls.Add(m_mapPanel);
            Controls.Add(split);
            // Each command bar registered in the category becomes a ToolStrip if it is a toolbar,
            // or a top-level menu if it is a menu; any other kind of class is skipped.
            foreach (string key in MxCommandBars.Keys)
            {
                object bar = Activator.CreateInstance(typeOf(key));
                if (bar is BaseToolbar)
                {
                    var strip = new ToolStrip { LayoutStyle = ToolStripLayoutStyle.Flow };
                    strip.Items.AddRange(items((BaseItems)bar, true));
                    Controls.Add(strip);
                }
                else if (bar is BaseMenu)
                    m_menu.Items.Add(menu((BaseMenu)bar));
            }
            // Docked controls added later dock further out. Adding the menu after the toolbars
            // therefore puts it above them, and the split container, added first, fills the space
            // that is left.
            Controls.Add(m_menu);
            MainMenuStrip = m_menu;
            // Six panes, matching the six messages copied at each status bar change. Pane 0
            // springs to take the remaining width, and the other five are fixed at 140 px.
            for (int i = 0; i < 6; i++)
                m_status.Items.Add(new ToolStripStatusLabel { Spring = i == 0, AutoSize = i == 0, Size = new Size(140, 18),
                    TextAlign = ContentAlignment.MiddleLeft, BorderSides = ToolStripStatusLabelBorderSides.Left });
            Controls.Add(m_status);

            wireMap();
            wireLayerList();
            // the catalog dialog: the user picks an ASCII grid file, whose folder is its raster workspace
            ESRI.ArcGIS.CatalogUI.GxDialog.Ask = () =>
            {
                // Cancel gives null. Otherwise the file's folder is opened as a raster workspace,
                // and the dataset is opened by the file name without its extension. For example,
                // picking /data/rasters/depth.asc opens workspace /data/rasters and dataset
                // "depth".
                using (var dlg = new OpenFileDialog { Filter = "ASCII grid (*.asc)|*.asc" })
                    return dlg.ShowDialog(this) != DialogResult.OK ? null : (IDataset)((IRasterWorkspace)new RasterWorkspaceFactoryClass()
                        .OpenFromFile(Path.GetDirectoryName(dlg.FileName), 0)).OpenRasterDataset(Path.GetFileNameWithoutExtension(dlg.FileName));
            };
            var statusBar = (StatusBarClass)m_app.StatusBar;
            // Each change of the status bar rewrites all six panes from its messages, not just the
            // one that changed.
            statusBar.Changed += () => { for (int i = 0; i < 6; i++) m_status.Items[i].Text = statusBar.get_Message(i); };
            m_timer.Tick += (s, e) => updateCommands();
            m_timer.Start();
            // These steps wait for Load because they need the window's handle (for hWnd) and its
            // laid-out size (for the splitter). The first tree fill and the first poll also run
            // here, so the window opens in a consistent state.
            Load += (s, e) => { split.SplitterDistance = 230; m_app.hWnd = Handle.ToInt32(); fillTree(); updateCommands(); };
        }

        // ---- the application, its document and map, the layers of the named folders
        void startApplication(string[] folders)
        {
            m_app = new ApplicationClass();
            AppRefClass.Running = m_app;
            // The 3D extension is registered before any part is created, so that parts created
            // later can already look it up by its CLSID.
            m_app.RegisterExtension(LandeRex.Extension3DClass.CLSID, new LandeRex.Extension3DClass());
            m_doc = m_app.MxDocument;
            m_map = m_doc.Map;
            foreach (string folder in folders)
            {
                string path = Path.GetFullPath(folder);
                // Trailing separators are trimmed before the test, so "Seismic.gdb/" still counts
                // as a file geodatabase. The test ignores case, and any other folder is opened as
                // a raster folder.
                string progId = path.TrimEnd('/', '\\').EndsWith(".gdb", StringComparison.OrdinalIgnoreCase)
                    ? "esriDataSourcesGDB.FileGDBWorkspaceFactory" : "esriDataSourcesRaster.RasterWorkspaceFactory";
                var ws = ((IWorkspaceFactory)Interaction.CreateObject(progId)).OpenFromFile(path, 0);
                var names = ws.get_DatasetNames(esriDatasetType.esriDTRasterDataset);
                // Rasters are added before feature classes. Because AddLayer puts each new layer
                // on top, the feature layers end up above the rasters in the list and draw over
                // them.
                for (IDatasetName n = names.Next(); n != null; n = names.Next())
                {
                    var layer = new RasterLayerClass();
                    layer.CreateFromDataset(((IRasterWorkspace)ws).OpenRasterDataset(n.Name));
                    m_map.AddLayer(layer);
                }
                names = ws.get_DatasetNames(esriDatasetType.esriDTFeatureClass);
                for (IDatasetName n = names.Next(); n != null; n = names.Next())
                {
                    IFeatureClass fc = ((IFeatureWorkspace)ws).OpenFeatureClass(n.Name);
                    m_map.AddLayer(new FeatureLayerClass { Name = n.Name, FeatureClass = fc });
                }
            }
            // The starting view is the union of every layer's area of interest. With no folders or
            // no layers the envelope stays empty, and the visible bounds are left as they were.
            var extent = new EnvelopeClass();
            foreach (ILayer layer in m_map.Layers) extent.Union(layer.AreaOfInterest);
            if (!extent.IsEmpty)
            {
                // The extent is expanded by ratio around its centre, so an extent of 100 by 50
                // becomes 110 by 55, leaving a margin of 5% on each side.
                extent.Expand(1.1, 1.1, true);
                m_map.Display.Transformation.VisibleBounds = extent;
            }
        }

        // ---- registration: each public class's nearest ComRegisterFunction, as the registration tool calls it
        void registerClasses()
        {
            // One type from each part's assembly. Every exported concrete class of those
            // assemblies is registered, not only these five.
            var parts = new[] { typeof(UtilCS.Util), typeof(ToolbarProxy.SliceLayer), typeof(Toolbars.SeismicToolbarMx),
                                typeof(Help.HelpMenu), typeof(Toolbars.MapPropertyPage) };
            foreach (Type t in parts.SelectMany(p => p.Assembly.GetExportedTypes()).Where(t => t.IsClass && !t.IsAbstract))
            {
                m_types[t.GUID] = t;
                // The walk goes from the class up its base chain and invokes the first
                // registration function it finds, always passing the derived class t. DeclaredOnly
                // makes "first" mean "nearest", and the break stops a base class's function from
                // running as well. A class with no such function still goes into m_types but joins
                // no category.
                for (Type b = t; b != null; b = b.BaseType)
                {
                    MethodInfo reg = b.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.IsDefined(typeof(ComRegisterFunctionAttribute), false));
                    if (reg != null) { reg.Invoke(null, new object[] { t }); break; }
                }
            }
        }

        /// <summary>A category key, HKEY_CLASSES_ROOT\CLSID\{guid}, back to its class.</summary>
        Type typeOf(string key) { return m_types[new Guid(key.Substring(key.LastIndexOf('\\') + 1))]; }

        /// <summary>
        /// Falls back to the full type name, which is the ProgId that COM registration gives by
        /// default and the ID that BaseItems.AddItem(Type) stores.
        /// </summary>
        static string progIdOf(Type t)
        {
            var a = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
            return a == null ? t.FullName : a.Value;
        }

        // ---- menus and toolbars
        /// <summary>A menu of the menu bar; the Help menu also gets the Help commands that no menu lists.</summary>
        ToolStripMenuItem menu(BaseMenu bar)
        {
            // Any menu on the menu bar, not only Help, gets the listed items first. Then come the
            // commands of the MxCommands category from the menu's own assembly whose ProgId the
            // menu does not list, behind a separator that is added only when there are any.
            var item = new ToolStripMenuItem(bar.Caption);
            item.DropDownItems.AddRange(items(bar, false));
            var listed = bar.Items.Select(d => d.ID).ToList();
            var more = MxCommands.Keys.Select(typeOf)
                .Where(t => t.Assembly == bar.GetType().Assembly && !listed.Contains(progIdOf(t))).ToList();
            if (more.Count > 0) item.DropDownItems.Add(new ToolStripSeparator());
            foreach (Type t in more) item.DropDownItems.Add(this.item(progIdOf(t), false));
            return item;
        }

        ToolStripItem[] items(BaseItems bar, bool onToolbar)
        {
            var list = new List<ToolStripItem>();
            foreach (ItemDef def in bar.Items)
            {
                // BeginsGroup puts a separator before the item itself, so a group never begins
                // with a trailing separator.
                if (def.BeginsGroup) list.Add(new ToolStripSeparator());
                list.Add(item(def.ID, onToolbar));
            }
            return list.ToArray();
        }

        /// <summary>One instance of each class, created by its ProgId and given OnCreate once, as the host does.</summary>
        ToolStripItem item(string progId, bool onToolbar)
        {
            object o;
            ComboBoxHookClass hook = null;
            // A combo box gets a hook only when it is first created, and OnCreate receives that
            // hook instead of the application.
            if (!m_objects.TryGetValue(progId, out o))
            {
                o = m_objects[progId] = Interaction.CreateObject(progId);
                if (o is IComboBox) hook = new ComboBoxHookClass(m_app, (IComboBox)o);
                if (o is ICommand) ((ICommand)o).OnCreate(hook ?? (object)m_app);
            }
            if (o is BaseMenu)
            {
                // A nested menu becomes a drop-down button on a toolbar or a submenu in a menu.
                // Its own entries are always built as menu items.
                ToolStripDropDownItem sub = onToolbar ? (ToolStripDropDownItem)new ToolStripDropDownButton() : new ToolStripMenuItem();
                sub.Text = ((BaseMenu)o).Caption;
                sub.DropDownItems.AddRange(items((BaseMenu)o, false));
                return sub;
            }
            var cmd = (ICommand)o;
            ToolStripItem result;
            // A tool control supplies its own window. It is found through its hWnd and hosted at
            // its own size.
            if (onToolbar && o is IToolControl)
            {
                Control control = Control.FromHandle(new IntPtr(((IToolControl)o).hWnd));
                result = new ToolStripControlHost(control) { AutoSize = false, Size = control.Size };
            }
            else if (onToolbar && hook != null)
                result = combo((IComboBox)o, hook);
            else
            {
                Image image = (o as BaseCommand)?.Image;
                result = onToolbar ? (ToolStripItem)new ToolStripButton() : new ToolStripMenuItem();
                result.Text = cmd.Caption;
                result.Image = image;
                // On a toolbar a command with a picture shows only the picture; one without a
                // picture shows its caption.
                if (onToolbar && image != null) result.DisplayStyle = ToolStripItemDisplayStyle.Image;
                var tool = o as ITool;
                // A tool is made current instead of being clicked directly. Exceptions from either
                // path go through run() and appear in a message box.
                result.Click += (s, e) => run(() => { if (tool != null) selectTool(tool); else cmd.OnClick(); });
            }
            result.ToolTipText = cmd.Tooltip;
            // Hovering over an item shows the command's message in pane 0.
            result.MouseEnter += (s, e) => m_app.StatusBar.set_Message(0, cmd.Message);
            m_commands.Add(new KeyValuePair<ToolStripItem, ICommand>(result, cmd));
            return result;
        }

        /// <summary>A drop-down whose items follow the hook's; a pick selects the item's cookie in the hook.</summary>
        ToolStripItem combo(IComboBox cb, ComboBoxHookClass hook)
        {
            var box = new ToolStripComboBox { DropDownStyle = cb.Editable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList };
            // Width and DropDownWidth are sample strings: the measured width of the text plus 30
            // px sets the size, and null measures as empty, giving 30 px.
            box.Size = new Size(TextRenderer.MeasureText(cb.Width ?? "", box.Font).Width + 30, box.Height);
            box.DropDownWidth = Math.Max(box.Width, TextRenderer.MeasureText(cb.DropDownWidth ?? "", box.Font).Width + 30);
            // The visible item count is clamped to 1..100, so a DropDownHeight of 0 gives 1 and
            // one of 500 gives 100.
            box.MaxDropDownItems = Math.Max(1, Math.Min(100, cb.DropDownHeight));
            // Setting SelectedIndex inside sync raises SelectedIndexChanged. The flag makes that
            // handler ignore the change instead of selecting the cookie in the hook again.
            bool syncing = false;
            Action sync = () =>
            {
                syncing = true;
                string[] texts = hook.Items.Select(p => p.Value).ToArray();
                // The list is replaced only when the texts differ, so a change that only moves the
                // selection keeps the box's items as they are.
                if (!texts.SequenceEqual(box.Items.Cast<string>())) { box.Items.Clear(); box.Items.AddRange(texts); }
                // If no item matches the selected cookie, the index is -1, which clears the box's
                // selection.
                int i = hook.Items.FindIndex(p => p.Key == hook.Selected);
                if (box.SelectedIndex != i) box.SelectedIndex = i;
                syncing = false;
            };
            hook.Changed += sync;
            sync();
            box.SelectedIndexChanged += (s, e) =>
            {
                if (syncing || box.SelectedIndex < 0) return;
                // The box's index is mapped to a cookie through hook.Items. This works because
                // sync keeps the box's items in the hook's order.
                int cookie = hook.Items[box.SelectedIndex].Key;
                run(() => hook.Select(cookie));
            };
            box.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) run(cb.OnEnter); };
            box.TextUpdate += (s, e) => run(() => cb.OnEditChange(box.Text));
            box.Enter += (s, e) => run(() => cb.OnFocus(true));
            box.Leave += (s, e) => run(() => cb.OnFocus(false));
            return box;
        }

        /// <summary>A click on a tool makes it the map's current tool; a click on the current tool puts it down.</summary>
        void selectTool(ITool tool)
        {
            // A current tool that refuses Deactivate stays current, and the click changes nothing.
            if (m_tool != null && !m_tool.Deactivate()) return;
            // Clicking the current tool leaves no tool selected; clicking another tool makes it
            // current and calls its OnClick.
            m_tool = m_tool == tool ? null : tool;
            if (m_tool != null) ((ICommand)m_tool).OnClick();
            m_mapPanel.Cursor = (m_tool as BaseTool)?.CursorObject ?? Cursors.Default;
            updateCommands();
        }

        /// <summary>As the host polls: each item shows its command's Enabled and Checked (a tool: whether it is current).</summary>
        void updateCommands()
        {
            foreach (var p in m_commands)
            {
                bool enabled, isChecked;
                // A getter that throws leaves its item disabled and unchecked, instead of stopping
                // the poll for the items after it.
                try { enabled = p.Value.Enabled; isChecked = p.Value is ITool ? p.Value == m_tool : p.Value.Checked; }
                catch (Exception) { enabled = isChecked = false; }
                p.Key.Enabled = enabled;
                // Only buttons and menu items can show a check mark; hosted controls and combo
                // boxes follow Enabled alone.
                if (p.Key is ToolStripButton) ((ToolStripButton)p.Key).Checked = isChecked;
                if (p.Key is ToolStripMenuItem) ((ToolStripMenuItem)p.Key).Checked = isChecked;
            }
        }

        /// <summary>As the host does, an exception that a command throws is shown in a message box.</summary>
        void run(Action action)
        {
            try { action(); }
            catch (Exception ex) { MessageBox.Show(this, ex.ToString(), "The command failed", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        // ---- the map panel: the layers draw themselves on the display; the current tool gets the mouse
        void wireMap()
        {
            m_mapPanel.Paint += (s, e) =>
            {
                var display = m_map.Display;
                // The display holds the paint Graphics only while the map draws. The finally block
                // clears it so nothing keeps a Graphics that is no longer valid after the event.
                display.Graphics = e.Graphics;
                display.Transformation.DeviceFrame = m_mapPanel.ClientSize;
                // A drawing error is written in red at the top left of the panel instead of
                // escaping the paint handler.
                try { m_map.Draw(); }
                catch (Exception ex) { e.Graphics.DrawString(ex.Message, Font, Brushes.Red, 4, 4); }
                finally { display.Graphics = null; }
            };
            m_mapPanel.Resize += (s, e) => m_map.Display.Transformation.DeviceFrame = m_mapPanel.ClientSize;
            // A map refresh or a display invalidation only invalidates the panel; the actual
            // drawing happens in the next Paint.
            m_map.Refreshed += () => m_mapPanel.Invalidate();
            m_map.Display.Invalidated += env => m_mapPanel.Invalidate();
            m_mapPanel.MouseDown += (s, e) => { if (m_tool != null) run(() => m_tool.OnMouseDown(button(e), shift(), e.X, e.Y)); };
            m_mapPanel.MouseMove += (s, e) => { if (m_tool != null) run(() => m_tool.OnMouseMove(button(e), shift(), e.X, e.Y)); };
            m_mapPanel.MouseUp += (s, e) => { if (m_tool != null) run(() => m_tool.OnMouseUp(button(e), shift(), e.X, e.Y)); };
        }

        static int button(MouseEventArgs e)
        {
            MouseButtons b = e.Button;
            // Bit flags: Left is 1, Right is 2 and Middle is 4, so Left and Right pressed together
            // give 3.
            return (b.HasFlag(MouseButtons.Left) ? 1 : 0) | (b.HasFlag(MouseButtons.Right) ? 2 : 0) | (b.HasFlag(MouseButtons.Middle) ? 4 : 0);
        }

        static int shift()
        {
            Keys k = ModifierKeys;
            // Shift is 1, Control is 2 and Alt is 4, so Ctrl+Alt gives 6.
            return (k.HasFlag(Keys.Shift) ? 1 : 0) | (k.HasFlag(Keys.Control) ? 2 : 0) | (k.HasFlag(Keys.Alt) ? 4 : 0);
        }

        // ---- the layer list: the focus map's layers; a click selects, the context menu opens properties
        void wireLayerList()
        {
            // The tree is rebuilt on any contents event. AddLayer raises both ItemAdded and
            // ContentsChanged, so one new layer rebuilds the tree twice.
            m_doc.ContentsUpdated += fillTree;
            m_map.ContentsChanged += fillTree;
            m_map.ItemAdded += item => fillTree();
            m_tree.AfterSelect += (s, e) => { if (!m_filling) m_doc.SelectedItem = e.Node.Tag; };
            m_tree.NodeMouseDoubleClick += (s, e) => properties(e.Node.Tag);
            m_tree.NodeMouseClick += (s, e) =>
            {
                if (e.Button != MouseButtons.Right) return;
                // Selecting the node first makes AfterSelect set the document's selected item
                // before the menu opens.
                m_tree.SelectedNode = e.Node;
                var menu = new ContextMenuStrip();
                object tag = e.Node.Tag;
                menu.Items.Add(tag is IMap ? "Map properties..." : "Properties...", null, (o, a) => properties(tag));
                var layer = tag as IFeatureLayer;
                // The selection entries appear only for feature layers whose data is a
                // CsvFeatureClass, the only kind whose features can be listed.
                if (layer != null && layer.FeatureClass is CsvFeatureClass)
                {
                    menu.Items.Add("Select all features", null, (o, a) =>
                    {
                        foreach (IFeature f in ((CsvFeatureClass)layer.FeatureClass).Features) m_map.SelectFeature(layer, f);
                        selectionChanged();
                    });
                    menu.Items.Add("Clear selection", null, (o, a) => { m_map.ClearSelection(); selectionChanged(); });
                }
                menu.Show(m_tree, e.Location);
            };
        }

        void selectionChanged()
        {
            // The count comes from draining a new enumeration of the selection. The map is then
            // refreshed so the selection is redrawn.
            var selection = (IEnumFeature)m_map.FeatureSelection;
            int n = 0;
            while (selection.Next() != null) n++;
            m_app.StatusBar.set_Message(0, "Number of features selected: " + n);
            m_map.Refresh();
        }

        void fillTree()
        {
            m_filling = true;
            m_tree.BeginUpdate();
            m_tree.Nodes.Clear();
            TreeNode root = m_tree.Nodes.Add(m_map.Name);
            root.Tag = m_map;
            // Layers are added in the map's list order, top layer first; group layers are added
            // with their children beneath them.
            for (int i = 0; i < m_map.LayerCount; i++) addNode(root.Nodes, m_map.get_Layer(i));
            m_tree.ExpandAll();
            m_tree.EndUpdate();
            m_filling = false;
        }

        void addNode(TreeNodeCollection nodes, ILayer layer)
        {
            TreeNode node = nodes.Add(layer.Name);
            node.Tag = layer;
            // The document's selected item is selected again after the rebuild, so the selection
            // survives a refill. m_filling stops that from being written back.
            if (layer == m_doc.SelectedItem) m_tree.SelectedNode = node;
            var group = layer as ICompositeLayer;
            if (group != null)
                for (int i = 0; i < group.Count; i++) addNode(node.Nodes, group.get_Layer(i));
        }

        // ---- the property sheet: one tab per registered page that applies to the layer or the map
        void properties(object target)
        {
            var set = new SetClass();
            set.Add(target);
            // For a layer, the map is added to the set as well, so pages can reach the map the
            // layer belongs to.
            if (target is ILayer) set.Add(m_map);
            IList<string> keys = target is IMap ? PropertyPages.Keys : LayerPropertyPages.Keys;
            string name = target is IMap ? m_map.Name : ((ILayer)target).Name;
            var form = new Form { Text = name + " Properties", FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false,
                                  MaximizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent };
            var tabs = new TabControl { Location = new Point(8, 8) };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var apply = new Button { Text = "Apply", Enabled = false };
            var site = new PageSite(apply);
            var pages = new List<IComPropertyPage>();
            Size size = new Size(300, 150);
            run(() =>
            {
                // The whole loop runs inside one run(), so if a page's creation or setup throws,
                // the error is shown and the remaining keys are skipped. Each page gets its site
                // before Applies, and pages that do not apply are left out.
                foreach (string key in keys)
                {
                    var page = (IComPropertyPage)Activator.CreateInstance(typeOf(key));
                    page.PageSite = site;
                    if (!page.Applies(set)) continue;
                    page.SetObjects(set);
                    page.Activate();
                    var tab = new TabPage(page.Title);
                    tab.Controls.Add((Control)page);
                    tabs.TabPages.Add(tab);
                    pages.Add(page);
                    // The sheet grows to the largest page, starting from 300 by 150.
                    size = new Size(Math.Max(size.Width, page.Width), Math.Max(size.Height, page.Height));
                }
            });
            if (pages.Count == 0) { MessageBox.Show(this, "No property page applies to " + name + ".", "Properties"); return; }
            // SetObjects or Activate may have called PageChanged, so Apply is disabled again until
            // the user actually edits something.
            apply.Enabled = false;
            tabs.Size = new Size(size.Width + 12, size.Height + 30);
            int y = tabs.Bottom + 8, x = tabs.Right;
            // The buttons are right-aligned to the tab control in 80 px steps. With tabs.Right at
            // 320, Apply goes at 240, Cancel at 160 and OK at 80.
            foreach (Button b in new[] { apply, cancel, ok }) { x -= 80; b.SetBounds(x, y, 75, 25); }
            apply.Click += (s, e) => { run(() => pages.ForEach(p => p.Apply())); apply.Enabled = false; m_map.Refresh(); };
            form.Controls.AddRange(new Control[] { tabs, ok, cancel, apply });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.ClientSize = new Size(tabs.Right + 8, y + 33);
            // OK applies every page, while Cancel or closing the window cancels them. Both paths
            // then deactivate the pages and redraw the map.
            if (form.ShowDialog(this) == DialogResult.OK) run(() => pages.ForEach(p => p.Apply()));
            else run(() => pages.ForEach(p => p.Cancel()));
            run(() => pages.ForEach(p => p.Deactivate()));
            form.Dispose();
            m_map.Refresh();
        }
    }
}
