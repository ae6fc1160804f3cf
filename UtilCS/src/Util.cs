/*
 * Shared ArcMap and geodatabase helpers. They reach the running application, its document and its
 * focus map. They create workspace factories by ProgID, persist workspaces and double arrays
 * through an IVariantStream, search layers and the selection, read raster histograms, and convert
 * between relative and absolute paths. The path helpers wrap Windows shell functions through
 * P/Invoke, using StringBuilder buffers sized to MAX_PATH. The map and document helpers call
 * appRef on every use. save and load must be paired, since load reads back the two values save
 * writes, in the same order.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ESRI.ArcGIS.ArcMapUI;

namespace UtilCS
{

    public class Util
    {

        /// <summary>
        /// Fills the supplied buffer with a shell folder path; it is used only by getLicensesDir.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath);

        /// <summary>
        /// Raw shlwapi imports. The wrappers at the end of Util turn their integer results into
        /// bool and manage the buffers.
        /// </summary>
        public class Shlwapi
        {
            [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
            public static extern string PathCombine([Out] StringBuilder lpszDest, [In] string lpszDir, [In] string lpszFile);

            /// <summary>
            /// Determines whether a path to a file system object such as a file or folder is valid.
            /// </summary>
            [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
            public static extern int PathFileExists([In] string pszPath);

            /// <summary>
            /// Determines whether a path string is relative.
            /// </summary>
            /// <param name="lpszPath">A pointer to the path string to test.</param>
            /// <returns>Relative: Nonzero. Otherwise: <c>0</c>.</returns>
            [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
            public static extern int PathIsRelative([In] string lpszPath);

            /// <summary>
            /// Creates a relative path from one file or folder to another.
            /// <para>Note that paths and file names passed to this function are string pointers and are limited to paths on the file system. The same is true
            ///  for paths subsequently returned by this function through the value of parameter <paramref name="pszPath"/>.</para>
            /// </summary>
            /// <param name="pszPath">A pointer to a buffer of at least <see cref="MAX_PATH"/> characters. When the function returns
            ///  <c>TRUE</c>, this buffer contains a path from the source to the target.</param>
            /// <param name="pszFrom">A pointer to a single null-terminated string that contains the source directory path of the source.</param>
            /// <param name="dwAttrFrom">A file attribute of the source. <c>FILE_ATTRIBUTE_DIRECTORY</c> is assumed if this value is 0.</param>
            /// <param name="pszTo">A pointer to a single null-terminated string that contains the path and file name of the target.</param>
            /// <param name="dwAttrTo">A file attribute of the target file or directory. If this value is 0, the function assumes a file attribute of FILE_ATTRIBUTE_DIRECTORY.</param>
            /// <returns>Returns <c>TRUE</c> if a relative path is successfully created, otherwise <c>FALSE</c>.</returns>
            [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
            public static extern int PathRelativePathTo([Out] StringBuilder pszPath, [In] string pszFrom, [In] System.IO.FileAttributes dwAttrFrom, [In] string pszTo, [In] System.IO.FileAttributes dwAttrTo);

            /// <summary>
            /// Removes the trailing file name and backslash from a path.
            /// </summary>
            /// <param name="pszPath">A pointer to a null-terminated string containing the path from which to strip information.</param>
            /// <returns>Returns <c>1</c> if the function successfully strips one level from the path, or <c>0</c> when no further stripping is possible.</returns>
            [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
            public static extern int PathRemoveFileSpec([In, Out] StringBuilder pszPath);

            /// <summary>
            /// This is the capacity given to every StringBuilder handed to these shell functions.
            /// </summary>
            public static int MAX_PATH = 260;
        }

        public static IApplication appRef()
        {
            // Creates AppRef, which gives the running ArcMap application rather than a new
            // instance.
            return System.Activator.CreateInstance(typeof(AppRefClass)) as IApplication;
        }

        /// <summary>
        /// Returns null when there is no application or when the document is not an IMxDocument.
        /// </summary>
        public static IMxDocument document()
        {
            var app = appRef();
            if (app == null)
            {
                return null;
            }

            return app.Document as IMxDocument;
        }

        /// <summary>
        /// Follows the same chain as document, but logs which step failed and returns the
        /// document's focus map.
        /// </summary>
        public static IMap map()
        {
            var app = appRef();
            if (app == null)
            {
                return null;
            }

            var doc = app.Document;
            if (doc == null)
            {
                Logger.log("Util.map(): Document is null!");
                return null;
            }
            var mxDoc = doc as IMxDocument;
            if (mxDoc == null)
            {
                Logger.log("Util.map(): Document is not a IMxDocument!");
                return null;
            }

            return mxDoc.FocusMap;
        }

        /// <summary>
        /// Used by load. Only local and remote database types map to a ProgID; every other type
        /// returns null.
        /// </summary>
        public static IWorkspaceFactory workspaceFactory(esriWorkspaceType type)
        {
            string progID;
            if (type == esriWorkspaceType.esriLocalDatabaseWorkspace)
            {
                progID = "esriDataSourcesGDB.FileGDBWorkspaceFactory";
            }
            else if (type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
            {
                progID = "esriDataSourcesGDB.SdeWorkspaceFactory";
            }
            else
            {
                return null;
            }

            // CreateObject creates the COM class from its ProgID at run time.
            return (IWorkspaceFactory)Microsoft.VisualBasic.Interaction.CreateObject(progID);
        }

        /// <summary>
        /// Like workspaceFactory, except that any type other than the two database types falls back
        /// to the raster folder factory, so no type is left without a ProgID.
        /// </summary>
        public static IWorkspaceFactory rasterWorkspaceFactory(esriWorkspaceType type)
        {
            string factoryProgID;
            if (type == esriWorkspaceType.esriLocalDatabaseWorkspace)
            {
                factoryProgID = "esriDataSourcesGDB.FileGDBWorkspaceFactory";
            }
            else if (type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
            {
                factoryProgID = "esriDataSourcesGDB.SdeWorkspaceFactory";
            }
            else
            {
                factoryProgID = "esriDataSourcesRaster.RasterWorkspaceFactory";
            }

            return (IWorkspaceFactory)Microsoft.VisualBasic.Interaction.CreateObject(factoryProgID);
        }

        /// <summary>
        /// Logs the value under the given name before writing it, so the trace shows each persisted
        /// value in write order.
        /// </summary>
        public static void write<T>(IVariantStream Stream, T t, string name)
        {
            Logger.log(name, t);
            Stream.Write(t);
        }

        /// <summary>
        /// Fills the caller's array in place. vec.Length sets how many values are read, so it must
        /// match the count that writeVector wrote. Each value is unboxed to double, which throws if
        /// the stream holds another type at that position.
        /// </summary>
        public static void readVector(IVariantStream Stream, double[] vec, string name)
        {
            for (int i = 0; i < vec.Length; i++)
            {
                vec[i] = (double)Stream.Read();
                Logger.log(name + "[" + i + "]", vec[i]);
            }
        }

        /// <summary>
        /// Writes the elements in index order with no length prefix, so the reader has to know the
        /// length in advance.
        /// </summary>
        public static void writeVector(IVariantStream Stream, double[] vec)
        {
            for (int i = 0; i < vec.Length; i++)
            {
                Stream.Write(vec[i]);
            }
        }

        public static IWorkspaceFactory gdbWorkspaceFactory()
        {
            return (IWorkspaceFactory)Microsoft.VisualBasic.Interaction.CreateObject("esriDataSourcesGDB.FileGDBWorkspaceFactory");
        }

        public static IWorkspaceFactory rasterWorkspaceFactory()
        {
            return (IWorkspaceFactory)Microsoft.VisualBasic.Interaction.CreateObject("esriDataSourcesRaster.RasterWorkspaceFactory");
        }

        /// <summary>
        /// Reads the workspace type and then the connection properties, the order save writes them,
        /// and reopens the workspace through workspaceFactory. That factory only covers local and
        /// remote database types.
        /// </summary>
        public static IWorkspace load(IVariantStream stream)
        {
            esriWorkspaceType wsType = (esriWorkspaceType)stream.Read();
            var connProps = stream.Read() as IPropertySet2;
            return workspaceFactory(wsType).Open(connProps, 0);
        }
        /// <summary>
        /// Same as load, but goes through rasterWorkspaceFactory, so other types are opened with
        /// the raster folder factory.
        /// </summary>
        public static IWorkspace loadRaster(IVariantStream stream)
        {
            esriWorkspaceType wsType = (esriWorkspaceType)stream.Read();
            var connProps = stream.Read() as IPropertySet2;
            return rasterWorkspaceFactory(wsType).Open(connProps, 0);
        }

        /// <summary>
        /// Writes the two values load expects: the factory's workspace type first, then the
        /// connection properties.
        /// </summary>
        public static void save(IWorkspace workspace, IVariantStream stream)
        {
            esriWorkspaceType wsType = workspace.WorkspaceFactory.WorkspaceType;
            stream.Write(wsType);
            IPropertySet2 props = workspace.ConnectionProperties as IPropertySet2;
            stream.Write(props);
        }

        /// <summary>
        /// Walks the focus map's top-level layers and recurses depth first into group layers,
        /// returning matches in the map's layer order. A layer that is itself a T is added without
        /// looking inside it, even when it is also a group.
        /// </summary>
        public static List<T> findLayers<T>() where T : class
        {
            var focusMap = map();
            var result = new List<T>();
            for (int i = 0, end = focusMap.LayerCount; i < end; ++i)
            {
                var layer = focusMap.Layer[i];
                var itemLayer = layer as T;
                if (itemLayer != null)
                {
                    result.Add(itemLayer);
                }
                else
                {
                    //see if this is a group layer
                    var composite = layer as ICompositeLayer;
                    if (composite != null)
                    {
                        addBelowGroup<T>(composite, ref result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Appends to the caller's list. Nesting of any depth is handled by recursing on each
        /// composite child that is not a T.
        /// </summary>
        public static void addBelowGroup<T>(ICompositeLayer group, ref List<T> layers) where T : class
        {
            for (int i = 0, end = group.Count; i < end; i++)
            {
                var itemLayer = group.Layer[i] as T;
                if (itemLayer != null)
                {
                    layers.Add(itemLayer);
                }
                else
                {
                    //may be group layer
                    var composite = group.Layer[i] as ICompositeLayer;
                    if (composite != null)
                    {
                        addBelowGroup<T>(composite, ref layers);
                    }
                }
            }
        }

        /// <summary>
        /// Appends to the list without clearing it, so repeated calls accumulate features.
        /// </summary>
        public static void getSelectedFeatures(esriGeometryType type, ref List<IFeature> selectedFeatures)
        {
            // AllFields is set before enumerating, so each returned feature carries all of its
            // field values.
            var selection = map().FeatureSelection;
            (selection as IEnumFeatureSetup).AllFields = true;
            var enumFeature = selection as IEnumFeature;
            enumFeature.Reset();
            var feature = enumFeature.Next();
            while (feature != null)
            {
                // Features with a null or empty shape are skipped. esriGeometryAny accepts every
                // remaining feature; any other type needs an exact geometry type match, so a
                // polyline filter excludes polygons.
                if (feature.Shape != null)
                {
                    if (!feature.Shape.IsEmpty)
                    {
                        if (type == esriGeometryType.esriGeometryAny)
                        {
                            selectedFeatures.Add(feature);
                        }
                        else if (feature.Shape.GeometryType == type)
                        {
                            selectedFeatures.Add(feature);
                        }
                    }
                }

                feature = enumFeature.Next();
            }
        }

        /// <summary>
        /// Returns the spatial reference of the shape of feature oid in the named feature class. If
        /// any step yields null (no workspace, no feature workspace, no class, no feature, no shape
        /// or no reference), it returns a new UnknownCoordinateSystem instead of null.
        /// </summary>
        public static ISpatialReference getSpatialReference(IWorkspace ws, string featureClassName, int oid)
        {
            if (ws != null)
            {
                var fws = ws as IFeatureWorkspace;
                if (fws != null)
                {
                    var fc = fws.OpenFeatureClass(featureClassName);
                    if (fc != null)
                    {
                        var feat = fc.GetFeature(oid);
                        if (feat != null)
                        {
                            var geom = feat.Shape;
                            if ((geom != null) && (geom.SpatialReference != null))
                            {
                                return geom.SpatialReference;
                            }
                        }
                    }
                }
            }

            return new ESRI.ArcGIS.Geometry.UnknownCoordinateSystem();
        }

        /// <summary>
        /// Asks the shell for the folder chosen by the constant passed, then appends a fixed
        /// licenses subfolder path that ends with a backslash.
        /// </summary>
        public static string getLicensesDir()
        {
            StringBuilder licensesDir = new StringBuilder(Shlwapi.MAX_PATH);
            SHGetFolderPath(IntPtr.Zero, 28, IntPtr.Zero, 0x00000000, licensesDir);
            return licensesDir.ToString() + "\\Cyvelio\\Licenses\\";
        }

        /// <summary>
        /// A native export from an external DLL; the public wrapper below only forwards to it.
        /// </summary>
        [DllImport("CyvelioUtil.dll")]
        private static extern bool License_isUsingCyvelioLicense();
        public static bool isUsingCyvelioLicense()
        {
            return License_isUsingCyvelioLicense();
        }

        /// <summary>
        /// Asks a file geodatabase factory whether the folder is a workspace it recognises.
        /// SeismicLineRaster uses the answer to choose between geodatabase and plain-folder raster
        /// access.
        /// </summary>
        public static bool isGdb(string dir)
        {
            Logger.log("Entered Util.isGdb()");
            Logger.log("dir", dir);
            IWorkspaceFactory factory = gdbWorkspaceFactory();
            bool is_gdb = factory.IsWorkspace(dir);
            Logger.log("is_gdb", is_gdb);
            Logger.log("Leaving Util.isGdb()");
            return is_gdb;
        }

        /// <summary>
        /// Reads statistics and histogram counts from the first band only. The out values are reset
        /// first, so on any false return min and max are 0 and hist is null.
        /// </summary>
        public static bool getHistogram(IRasterDataset rds, out double min, out double max, out double[] hist)
        {
            Logger.log("Entered getHistogram()");

            min = max = 0;
            hist = null;

            IRasterBandCollection bands = rds as IRasterBandCollection;
            if (bands == null)
            {
                Logger.log("Could not cast to IRasterBandCollection");
                return false;
            }

            IRasterBand band = bands.Item(0);
            if (band == null)
            {
                Logger.log("Could not get rasterband");
                return false;
            }

            Logger.log("Opened rasterband");

            // Statistics and Histogram are read only after this call computes them for the band.
            band.ComputeStatsAndHist();

            IRasterStatistics stats = band.Statistics;
            if (stats == null)
            {
                Logger.log("Could not get statistics");
                return false;
            }
            min = stats.Minimum;
            max = stats.Maximum;

            IRasterHistogram pHist = band.Histogram;
            if (pHist == null)
            {
                Logger.log("Could not get histogram");
                return false;
            }

            Logger.log("Got histogram");

            // Counts is converted with as, so hist is non-null only when the counts come back as a
            // double array.
            hist = pHist.Counts as double[];
            Logger.log("hist.Count", hist.Length);

            Logger.log("Leaving getHistogram()");
            return true;
        }

        /// <summary>
        /// The current document's folder, read through IDocumentInfo2; relative paths are resolved
        /// against it and built from it.
        /// </summary>
        public static string mapDir()
        {
            var doc = appRef().Document as IDocumentInfo2;
            return doc.Folder;
        }

        /// <summary>
        /// Returns whether document has RelativePaths=true
        /// https://support.esri.com/en/technical-article/000017701
        /// </summary>
        /// <returns></returns>
        public static bool useRelativePaths()
        {
            var doc = appRef().Document as IDocumentInfo2;
            return doc.RelativePaths;
        }

        /// <summary>
        /// Resolves a path against the map document's folder. A relative path is combined with
        /// mapDir and normalised, an absolute path returns unchanged, and null returns null. For
        /// example, mapDir C:\maps and path ..\data\a.tif give C:\data\a.tif.
        /// </summary>
        public static string convertPathToAbsolutePath(string path)
        {
            if (path == null)
            {
                UtilCS.Logger.log("convertPathToAbsolutePath: path is null");
                return null;
            }

            UtilCS.Logger.log("convertPathToAbsolutePath: " + path + " mapDir = " + mapDir());

            if (PathIsRelative(path))
            {
                string combinedPath = PathCombine(mapDir(), path);
                UtilCS.Logger.log("convertPathToAbsolutePath: combinedPath = " + combinedPath);
                return combinedPath;
            }
            else
            {
                UtilCS.Logger.log("convertPathToAbsolutePath: Not relative path");
                return path;
            }
        }

        /// <summary>
        /// Resolves relative paths against the folder that contains gdb rather than the map folder.
        /// PathRemoveFileSpec drops the last component, so gdb C:\proj\lines.gdb and path
        /// rasters\r1.tif give C:\proj\rasters\r1.tif.
        /// </summary>
        public static string convertPathToAbsolutePath(string gdb, string path)
        {
            if (gdb == null)
            {
                UtilCS.Logger.log("convertPathToAbsolutePath: arg gdb is null");
                return null;
            }

            if (path == null)
            {
                UtilCS.Logger.log("convertPathToAbsolutePath: arg path is null");
                return null;
            }

            UtilCS.Logger.log("convertPathToAbsolutePath2: path = " + path + " gdb = " + gdb + " mapDir = " + mapDir());

            if (PathIsRelative(path))
            {
                UtilCS.Logger.log("PathIsRelative");

                string gdbDir = PathRemoveFileSpec(gdb);
                UtilCS.Logger.log("gdbDir", gdbDir);
                
                string combinedPath = PathCombine(gdbDir, path);
                UtilCS.Logger.log("convertPathToAbsolutePath2: combinedPath = " + combinedPath);
                return combinedPath;
            }
            else
            {
                UtilCS.Logger.log("convertPathToAbsolutePath2: Not relative path");
                return path;
            }
        }

        /// <summary>
        /// Like the gdb overload, but takes the folder from the workspace path. Relative paths are
        /// resolved only for local database workspaces and return null for other types, while
        /// absolute paths return unchanged for any workspace.
        /// </summary>
        public static string convertPathToAbsolutePath(IWorkspace ws, string path)
        {
            UtilCS.Logger.log("Entered convertPathToAbsolutePath()");

            if (ws == null)
            {
                UtilCS.Logger.log("convertPathToAbsolutePath: arg ws is null");
                return null;
            }

            if (path == null)
            {
                UtilCS.Logger.log("convertPathToAbsolutePath: arg path is null");
                return null;
            }

            if (PathIsRelative(path))
            {
                UtilCS.Logger.log("PathIsRelative");
                if (ws.Type != esriWorkspaceType.esriLocalDatabaseWorkspace)
                {
                    UtilCS.Logger.log("Workspace is not an esriLocalDatabaseWorkspace!");
                    return null;
                }

                string gdbDir = PathRemoveFileSpec(ws.PathName);
                UtilCS.Logger.log("gdbDir", gdbDir);
                string combinedPath = PathCombine(gdbDir, path);
                UtilCS.Logger.log("combinedPath = " + combinedPath);

                UtilCS.Logger.log("Leaving convertPathToAbsolutePath()");
                return combinedPath;
            }
            else
            {
                UtilCS.Logger.log("Not relative path");
                UtilCS.Logger.log("Leaving convertPathToAbsolutePath()");
                return path;
            }
        }

        /// <summary>
        /// When the document stores relative paths, the path is rewritten relative to the map
        /// folder; for example, C:\maps\data\a.tif under mapDir C:\maps becomes .\data\a.tif. If no
        /// relative form can be built, or the document uses absolute paths, the input returns
        /// unchanged.
        /// </summary>
        public static string convertPathToRelativeOrAbsolutePath(string path)
        {
            UtilCS.Logger.log("convertPathToRelativeOrAbsolutePath: " + path);
            if (useRelativePaths())
            {
                string relPath;
                if (PathRelativePathTo(out relPath, mapDir(), path))
                {
                    UtilCS.Logger.log("convertPathToRelativeOrAbsolutePath: relPath = " + relPath);
                    return relPath;
                }
                else
                {
                    UtilCS.Logger.log("convertPathToRelativeOrAbsolutePath: Unable to create rel path with mapDir = " + mapDir());
                }

                return path; // Sigh, nothing to do.
            }
            else
            {
                UtilCS.Logger.log("convertPathToRelativeOrAbsolutePath: Not using rel paths in doc.");
                return path;
            }
        }

        /// <summary>
        /// GetFullPath normalises the combined path and collapses . and .. segments. When File is
        /// rooted, Path.Combine returns File alone.
        /// </summary>
        public static string PathCombine(string Dir, string File)
        {
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(Dir, File));
        }

        /// <summary>
        /// This wrapper and PathIsRelative treat only a return of exactly 1 as true.
        /// </summary>
        public static bool PathFileExists(string path)
        {
            return Shlwapi.PathFileExists(path) == 1;
        }

        public static bool PathIsRelative(string path)
        {
            return Shlwapi.PathIsRelative(path) == 1;
        }

        /// <summary>
        /// The source is marked as a directory and the target passes 0 as its attribute. The buffer
        /// is read even when the call fails, so relative_path is meaningful only on a true return.
        /// </summary>
        public static bool PathRelativePathTo(out string relative_path, string Dir, string File)
        {
            StringBuilder sb = new StringBuilder(Shlwapi.MAX_PATH);
            int result = Shlwapi.PathRelativePathTo(sb, Dir, System.IO.FileAttributes.Directory, File, 0);
            relative_path = sb.ToString();
            return result == 1;
        }

        /// <summary>
        /// Copies path into a MAX_PATH buffer, which the shell function cuts in place at the last
        /// separator, dropping the final component.
        /// </summary>
        public static string PathRemoveFileSpec(string path)
        {
            StringBuilder sb = new StringBuilder(path, Shlwapi.MAX_PATH);
            Shlwapi.PathRemoveFileSpec(sb);
            return sb.ToString();
        }
    }
}
