// Stand-in for the host's 3D viewer and 3D extension (LandeRex). A renderer is not rebuilt: the
// viewer records each call it gets, and on TOCChanged numbers the seismic layers of the focus map
// as the viewer does, giving each one without an identification extension a new one with a new ID.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;

namespace LandeRex
{
    [ComImport, Guid("2C4E8A61-5B3D-4F7A-9D12-8E6B4C1A7F04"), CoClass(typeof(ViewerClass))]
    public interface Viewer : IViewer { }

    public class ViewerClass : Viewer
    {
        static int s_lastID;
        public static List<string> Calls { get; } = new List<string>();

        public void TOCChanged()
        {
            Calls.Add("TOCChanged");
            var map = (new AppRefClass().Document as IMxDocument)?.FocusMap;
            if (map == null) return;
            for (int i = 0; i < map.LayerCount; i++) number(map.get_Layer(i));
        }

        static void number(ILayer layer)
        {
            var group = layer as ICompositeLayer;
            if (group != null)
                for (int i = 0; i < group.Count; i++) number(group.get_Layer(i));
            var ext = layer as ILayerExtensions;
            if (ext == null || layer.GetType().GetInterface("ISeismicLayer") == null) return;
            for (int i = 0; i < ext.ExtensionCount; i++)
                if (ext.get_Extension(i).GetType().GetInterface("ILayerIdentificationExtClass") != null) return;
            object id = Microsoft.VisualBasic.Interaction.CreateObject("ToolbarProxy.LayerIdentificationExtClass");
            id.GetType().GetProperty("ID").SetValue(id, ++s_lastID);
            ext.AddExtension(id);
        }

        public void setActiveLayer(int id) { Calls.Add("setActiveLayer " + id); }
        public void setSlicePosition(int id, double position) { Calls.Add("setSlicePosition " + id + " " + position); }
        public void zoomToSeismic(int id) { Calls.Add("zoomToSeismic " + id); }
        public void flipCamera() { Calls.Add("flipCamera"); }
        public void colorRampStretchChanged(int id, double sampleMinEffective, double sampleMaxEffective)
        {
            Calls.Add("colorRampStretchChanged " + id + " " + sampleMinEffective + " " + sampleMaxEffective);
        }
    }

    /// <summary>The 3D extension's settings; the host registers it under its CLSID.</summary>
    public class Extension3DClass : ICyvelio3DExtension
    {
        public const string CLSID = "{A8550C35-07EE-4EEC-AB60-63A55BAAF5EE}";
        double m_zs = 1, m_v = 1484;
        int m_vd;
        public void get_vertical_exaggeration(out double zs) { zs = m_zs; }
        public void set_vertical_exaggeration(double zs) { m_zs = zs; }
        public void get_vertical_domain(out int vd) { vd = m_vd; }
        public void set_vertical_domain(int vd) { m_vd = vd; }
        public void get_depth_conversion_velocity(out double v) { v = m_v; }
        public void set_depth_conversion_velocity(double v) { m_v = v; }
    }
}
