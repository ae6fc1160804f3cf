// Stand-in for the host's developer kit (ESRI.ArcGIS.ADF): the base classes of commands, tools,
// menus and toolbars, and the component categories that registration records classes in.
using System;
using System.Collections.Generic;
using System.Drawing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;

namespace ESRI.ArcGIS.ADF.BaseClasses
{
    public abstract class BaseCommand : ICommand
    {
        protected Bitmap m_bitmap;
        protected string m_caption;
        protected string m_category;
        protected string m_message;
        protected string m_name;
        protected string m_toolTip;
        protected string m_helpFile;
        protected int m_helpID;
        protected bool m_enabled = true;
        protected bool m_checked;

        /// <summary>The command's picture, for the host's button.</summary>
        public Bitmap Image { get { return m_bitmap; } }
        public virtual int Bitmap { get { return m_bitmap == null ? 0 : 1; } }
        public virtual string Caption { get { return m_caption; } }
        public virtual string Category { get { return m_category; } }
        public virtual bool Checked { get { return m_checked; } }
        public virtual bool Enabled { get { return m_enabled; } }
        public virtual int HelpContextID { get { return m_helpID; } }
        public virtual string HelpFile { get { return m_helpFile; } }
        public virtual string Message { get { return m_message; } }
        public virtual string Name { get { return m_name; } }
        public virtual string Tooltip { get { return m_toolTip; } }
        public abstract void OnCreate(object hook);
        public virtual void OnClick() { }
    }

    public abstract class BaseTool : BaseCommand, ITool
    {
        protected System.Windows.Forms.Cursor m_cursor;
        public System.Windows.Forms.Cursor CursorObject { get { return m_cursor; } }
        public virtual int Cursor { get { return m_cursor == null ? 0 : 1; } }
        public virtual void OnMouseDown(int Button, int Shift, int X, int Y) { }
        public virtual void OnMouseMove(int Button, int Shift, int X, int Y) { }
        public virtual void OnMouseUp(int Button, int Shift, int X, int Y) { }
        public virtual bool Deactivate() { return true; }
    }

    /// <summary>One entry of a menu or toolbar: the ProgId of a command, tool, control or menu.</summary>
    public class ItemDef
    {
        public string ID;
        public int SubType;
        public bool BeginsGroup;
    }

    /// <summary>The items of a menu or toolbar in order; BeginGroup puts a separator before the next item.</summary>
    public abstract class BaseItems
    {
        bool m_group;
        public List<ItemDef> Items { get; } = new List<ItemDef>();
        public int ItemCount { get { return Items.Count; } }
        public void AddItem(string itemID, int subType = 0)
        {
            Items.Add(new ItemDef { ID = itemID, SubType = subType, BeginsGroup = m_group });
            m_group = false;
        }
        public void AddItem(UID itemID) { AddItem(itemID.Value.ToString(), itemID.SubType); }
        public void AddItem(Type itemType) { AddItem(itemType.FullName); }
        public void BeginGroup() { m_group = Items.Count > 0; }
        public abstract string Caption { get; }
        public abstract string Name { get; }
    }

    public abstract class BaseMenu : BaseItems { }
    public abstract class BaseToolbar : BaseItems { }
}

namespace ESRI.ArcGIS.ADF.CATIDs
{
    /// <summary>
    /// A component category: Register and Unregister record or drop a class key, as the host's
    /// registrar does; the host reads the keys of each category.
    /// </summary>
    public abstract class Category<T>
    {
        static readonly List<string> s_keys = new List<string>();
        public static IList<string> Keys { get { return s_keys.AsReadOnly(); } }
        public static void Register(string regKey) { if (!s_keys.Contains(regKey)) s_keys.Add(regKey); }
        public static void Unregister(string regKey) { s_keys.Remove(regKey); }
    }

    public sealed class MxCommands : Category<MxCommands> { }
    public sealed class MxCommandBars : Category<MxCommandBars> { }
    public sealed class SxCommandBars : Category<SxCommandBars> { }
    public sealed class LayerPropertyPages : Category<LayerPropertyPages> { }
    public sealed class SxLayerPropertyPages : Category<SxLayerPropertyPages> { }
    public sealed class GMxLayerPropertyPages : Category<GMxLayerPropertyPages> { }
    public sealed class PropertyPages : Category<PropertyPages> { }
}
