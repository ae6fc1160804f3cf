// Test helper: plays the host as the tests need it: a running application with a new document,
// the 3D extension registered, and input files made in a fresh folder (a .gdb folder of CSV
// feature classes, ASCII-grid rasters).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.SystemUI;
using LandeRex;
using Microsoft.VisualBasic;
using UtilCS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class TestHost
    {
        public static ApplicationClass start()
        {
            var app = new ApplicationClass();
            app.RegisterExtension(Extension3DClass.CLSID, new Extension3DClass());
            AppRefClass.Running = app;
            return app;
        }

        public static string folder(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "seismic-tests-" + Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        public const string LineRaster = "ncols 4\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 1\nNODATA_value -9999\n-8 -2 0 3\n5 -1 2 -9999\n";

        /// <summary>A .gdb folder with a cube, a line and the line's raster, and a plain feature class.</summary>
        public static string seismicGdb()
        {
            string gdb = folder("data.gdb");
            File.WriteAllText(Path.Combine(gdb, "Cubes.csv"),
                "Name,InlMin,InlMax,InlStep,CrlMin,CrlMax,CrlStep,DelayRecTime,SampleInterval,NoOfSamplesPerTrace,SampleMin,SampleMax,SeismicZDomain,BrickFile,Shape\n" +
                "Cube1,100,104,2,10,12,1,0,4000,11,-80,120,time,cube1.brick,\"MULTILINESTRING((0 0,1 1),(1 1,2 2),(2 2,3 3),(3 3,4 4)," +
                "(0 0,0 10,0 20,10 20,20 20,20 10,20 0))\"\n");
            File.WriteAllText(Path.Combine(gdb, "..", "cube1.brick"), "");
            File.WriteAllText(Path.Combine(gdb, "Lines.csv"),
                "Name,SpMin,SpMax,SampleMin,SampleMax,URL,Shape\n" +
                "Line1,1,4,-8,5,,\"LINESTRING(0 0,100 0)\"\n");
            File.WriteAllText(Path.Combine(gdb, "Line1.asc"), LineRaster);
            File.WriteAllText(Path.Combine(gdb, "Wells.csv"), "Name,Shape\nW1,POINT(5 5)\n");
            return gdb;
        }
    
        /// <summary>
        /// The host's start as the tests need it: the application, the sample workspace's
        /// feature classes as layers, and the seismic toolbar with every item created by its
        /// ProgId and given OnCreate (a drop-down gets its hook).
        /// </summary>
        public static Session session()
        {
            var s = new Session { App = start(), Gdb = seismicGdb() };
            var ws = (IFeatureWorkspace)Util.gdbWorkspaceFactory().OpenFromFile(s.Gdb, 0);
            foreach (var name in new[] { "Wells", "Lines", "Cubes" })
                s.Map.AddLayer(new FeatureLayerClass { Name = name, FeatureClass = ws.OpenFeatureClass(name) });
            s.Toolbar = (BaseToolbar)Interaction.CreateObject("Toolbars.SeismicToolbarMx");
            foreach (var item in s.Toolbar.Items)
            {
                object o = Interaction.CreateObject(item.ID);
                if (o is IComboBox)
                {
                    s.SliceHook = new ComboBoxHookClass(s.App, (IComboBox)o);
                    ((ICommand)o).OnCreate(s.SliceHook);
                }
                else if (o is ICommand)
                    ((ICommand)o).OnCreate(s.App);
                s.Items[item.ID] = o;
            }
            return s;
        }

        public static string selectAndDisplay(Session s, string layerName)
        {
            var layer = (IFeatureLayer)s.layer(layerName);
            s.Map.ClearSelection();
            s.Map.SelectFeature(layer, layer.FeatureClass.GetFeature(1));
            s.item<ICommand>("Toolbars.DisplaySelected").OnClick();
            return layerName;
        }

        /// <summary>Runs the action and gives back what the native code wrote to standard error.</summary>
        public static string nativeStderr(Action action)
        {
            string file = Path.GetTempFileName();
            int saved = dup(2);
            int fd = open(file, 1 | 0x200, 0x1b6);
            dup2(fd, 2);
            try { action(); }
            finally { dup2(saved, 2); close(fd); close(saved); }
            return File.ReadAllText(file);
        }

        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern int open(string path, int flags, int mode);

        /// <summary>Collects what the parts log through Logger while the action runs.</summary>
        public static string log(Action action)
        {
            var w = new StringWriter();
            var listener = new TextWriterTraceListener(w);
            Trace.Listeners.Add(listener);
            try { action(); }
            finally { Trace.Listeners.Remove(listener); }
            return w.ToString();
        }
    }

    public class Session
    {
        public ApplicationClass App;
        public string Gdb;
        public BaseToolbar Toolbar;
        public ComboBoxHookClass SliceHook;
        public Dictionary<string, object> Items = new Dictionary<string, object>();
        public ESRI.ArcGIS.ArcMapUI.MxDocumentClass Doc { get { return App.MxDocument; } }
        public MapClass Map { get { return App.MxDocument.Map; } }
        public T item<T>(string progId) { return (T)Items[progId]; }

        public ILayer layer(string name)
        {
            for (int i = 0; i < Map.LayerCount; i++)
                if (Map.get_Layer(i).Name == name) return Map.get_Layer(i);
            return null;
        }
    }
}
