// Stand-in for the host's application framework (ESRI.ArcGIS.Framework, ArcMapUI, SystemUI): the
// running application with its document, status bar and extensions, the command, tool, tool
// control and combo box contracts that the host calls, and the property page contracts.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
    public interface IDocument { string Title { get; } }
    public interface IDocumentInfo2 { string Folder { get; } bool RelativePaths { get; set; } }

    public interface IStatusBar
    {
        int Panes { get; set; }
        string get_Message(int pane);
        void set_Message(int pane, string message);
    }

    public interface IApplication
    {
        string Name { get; }
        int hWnd { get; }
        IDocument Document { get; }
        IStatusBar StatusBar { get; }
        object FindExtensionByCLSID(UID extensionCLSID);
    }

    public interface IComPropertyPageSite { void PageChanged(); }

    public interface IComPropertyPage
    {
        int Priority { get; set; }
        string Title { get; set; }
        int Width { get; }
        int Height { get; }
        IComPropertyPageSite PageSite { set; }
        bool Applies(ISet objects);
        void SetObjects(ISet objects);
        bool IsPageDirty { get; }
        int Activate();
        void Deactivate();
        void Apply();
        void Cancel();
        void Show();
        void Hide();
        string HelpFile { get; }
        int get_HelpContextID(int controlID);
    }

    public class StatusBarClass : IStatusBar
    {
        readonly Dictionary<int, string> m_messages = new Dictionary<int, string>();
        public int Panes { get; set; } = 1;
        public event Action Changed;
        public string get_Message(int pane) { string m; return m_messages.TryGetValue(pane, out m) ? m : ""; }
        public void set_Message(int pane, string message) { m_messages[pane] = message; Changed?.Invoke(); }
    }

    /// <summary>The application that the host runs: its document, status bar and registered extensions.</summary>
    public class ApplicationClass : IApplication, IMxApplication
    {
        readonly Dictionary<string, object> m_extensions = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Name is fixed to "Map" in this stub, whereas ArcMap's application reports "ArcMap".
        /// </summary>
        public string Name { get { return "Map"; } }
        public int hWnd { get; set; }
        public IDocument Document { get { return MxDocument; } }
        public MxDocumentClass MxDocument { get; set; } = new MxDocumentClass();
        public IStatusBar StatusBar { get; } = new StatusBarClass();

        public void RegisterExtension(string clsid, object extension) { m_extensions[clsid.Trim('{', '}')] = extension; }

        public object FindExtensionByCLSID(UID extensionCLSID)
        {
            object ext;
            return m_extensions.TryGetValue(extensionCLSID.Value.ToString().Trim('{', '}'), out ext) ? ext : null;
        }
    }

    /// <summary>Gives the application that the host set running; every call goes to it.</summary>
    public class AppRefClass : IApplication, IMxApplication
    {
        public static ApplicationClass Running { get; set; }

        public string Name { get { return Running.Name; } }
        public int hWnd { get { return Running.hWnd; } }
        public IDocument Document { get { return Running.Document; } }
        public IStatusBar StatusBar { get { return Running.StatusBar; } }
        public object FindExtensionByCLSID(UID extensionCLSID) { return Running.FindExtensionByCLSID(extensionCLSID); }
    }
}

namespace ESRI.ArcGIS.ArcMapUI
{
    using ESRI.ArcGIS.Framework;

    public interface IMxApplication { }
    public interface IContentsView { object SelectedItem { get; set; } }

    public interface IMxDocument
    {
        IMap FocusMap { get; }
        IActiveView ActiveView { get; }
        object SelectedItem { get; }
        IContentsView CurrentContentsView { get; }
        void UpdateContents();
    }

    public delegate void IDocumentEvents_OpenDocumentEventHandler();
    public delegate void IDocumentEvents_NewDocumentEventHandler();

    public interface IDocumentEvents_Event
    {
        event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
        event IDocumentEvents_NewDocumentEventHandler NewDocument;
    }

    public class ContentsViewClass : IContentsView { public object SelectedItem { get; set; } }

    /// <summary>The map document: its focus map, the table of contents' selection, folder and events.</summary>
    public class MxDocumentClass : IMxDocument, IDocument, IDocumentInfo2, IDocumentEvents_Event
    {
        readonly ContentsViewClass m_contents = new ContentsViewClass();
        public MapClass Map { get; private set; } = new MapClass();
        public IMap FocusMap { get { return Map; } }
        /// <summary>
        /// ActiveView is always the focus map here; in ArcMap it is the page layout while the
        /// document is in layout view.
        /// </summary>
        public IActiveView ActiveView { get { return Map; } }
        public object SelectedItem { get { return m_contents.SelectedItem; } set { m_contents.SelectedItem = value; } }
        public IContentsView CurrentContentsView { get { return m_contents; } }
        public string Title { get; set; } = "Untitled";
        public string Folder { get; set; } = Environment.CurrentDirectory;
        public bool RelativePaths { get; set; }
        public event Action ContentsUpdated;
        /// <summary>
        /// UpdateContents only raises ContentsUpdated here, where ArcMap refreshes its table of
        /// contents.
        /// </summary>
        public void UpdateContents() { ContentsUpdated?.Invoke(); }

        public event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
        public event IDocumentEvents_NewDocumentEventHandler NewDocument;

        /// <summary>The host opens a document or starts a new one: a new map, then the event.</summary>
        public void open(string title) { Map = new MapClass(); Title = title; m_contents.SelectedItem = null; OpenDocument?.Invoke(); }
        public void newDocument() { Map = new MapClass(); Title = "Untitled"; m_contents.SelectedItem = null; NewDocument?.Invoke(); }
    }
}

namespace ESRI.ArcGIS.SystemUI
{
    public enum esriCmdBarType { esriCmdBarTypeToolbar = 0, esriCmdBarTypeMenu = 1, esriCmdBarTypeShortcutMenu = 2 }

    public interface ICompletionNotify { void SetComplete(); }

    public interface ICommand
    {
        int Bitmap { get; }
        string Caption { get; }
        string Category { get; }
        bool Checked { get; }
        bool Enabled { get; }
        int HelpContextID { get; }
        string HelpFile { get; }
        string Message { get; }
        string Name { get; }
        string Tooltip { get; }
        void OnClick();
        void OnCreate(object Hook);
    }

    public interface ITool
    {
        int Cursor { get; }
        void OnMouseDown(int Button, int Shift, int X, int Y);
        void OnMouseMove(int Button, int Shift, int X, int Y);
        void OnMouseUp(int Button, int Shift, int X, int Y);
        bool Deactivate();
    }

    public interface IToolControl
    {
        int hWnd { get; }
        bool OnDrop(esriCmdBarType barType);
        void OnFocus(ICompletionNotify complete);
    }

    public interface IComboBox
    {
        int DropDownHeight { get; }
        string DropDownWidth { get; }
        bool Editable { get; }
        string HintText { get; }
        bool ShowCaption { get; }
        string Width { get; }
        void OnEditChange(string editString);
        void OnEnter();
        void OnFocus(bool set);
        void OnSelChange(int cookie);
    }

    public interface IComboBoxHook
    {
        object Hook { get; }
        int Add(string item);
        void Clear();
        void Select(int cookie);
        int Selected { get; }
        string Text { get; }
    }

    /// <summary>
    /// The host's side of a drop-down: items with cookies from 1, the selected cookie (-1 for
    /// none); it stands in for the application too, as the host's hook does. It is made for one
    /// drop-down, which it calls back when an item is selected.
    /// </summary>
    public class ComboBoxHookClass : IComboBoxHook, ESRI.ArcGIS.ArcMapUI.IMxApplication
    {
        int m_nextCookie = 1;
        readonly IComboBox m_combo;
        public ComboBoxHookClass(object hook, IComboBox combo) { Hook = hook; m_combo = combo; }
        public object Hook { get; }
        public List<KeyValuePair<int, string>> Items { get; } = new List<KeyValuePair<int, string>>();
        public int Selected { get; private set; } = -1;
        public string Text { get { var i = Items.FindIndex(p => p.Key == Selected); return i < 0 ? "" : Items[i].Value; } }
        public event Action Changed;
        public int Add(string item) { Items.Add(new KeyValuePair<int, string>(m_nextCookie, item)); Changed?.Invoke(); return m_nextCookie++; }
        public void Clear() { Items.Clear(); Selected = -1; Changed?.Invoke(); }
        public void Select(int cookie) { Selected = cookie; Changed?.Invoke(); m_combo.OnSelChange(cookie); }
    }
}
