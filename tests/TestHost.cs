// Test helper: plays the host as the tests need it: a running application with a new document,
// the 3D extension registered, and input files made in a fresh folder (a .gdb folder of CSV
// feature classes, ASCII-grid rasters).
using System;
using System.IO;
using ESRI.ArcGIS.Framework;
using LandeRex;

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
            File.WriteAllText(Path.Combine(gdb, "cube1.brick"), "");
            File.WriteAllText(Path.Combine(gdb, "Lines.csv"),
                "Name,SpMin,SpMax,SampleMin,SampleMax,URL,Shape\n" +
                "Line1,1,4,-8,5,,\"LINESTRING(0 0,100 0)\"\n");
            File.WriteAllText(Path.Combine(gdb, "Line1.asc"), LineRaster);
            File.WriteAllText(Path.Combine(gdb, "Wells.csv"), "Name,Shape\nW1,POINT(5 5)\n");
            return gdb;
        }
    }
}
