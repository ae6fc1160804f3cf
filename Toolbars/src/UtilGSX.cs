/*
 * Static helpers that reach the running ArcMap application and its focus map, walk layer trees,
 * read feature fields, geometry and spatial references, and compute amplitude ranges and
 * histograms for seismic layers. Most layer lookups start from the map returned by
 * UtilCS.Util.map() and descend depth-first into composite layers in map order. The tree searches
 * come in pairs: a public method scans the map's top-level layers, and a recursive helper handles
 * a group's children. Value-range work goes to native functions, chosen by whether a slice has a
 * brick path or an index and SEG-Y pair. Failures are mostly logged and reported as null, false or
 * zero rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.SystemUI;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.DataSourcesRaster;
using UtilCS;

namespace Toolbars
{
    // Override utility class to make it compatible with version 8.3

    public class UtilGSX
    {
        public static IApplication appRef()
        {
            // A new AppRefClass is created on each call, and the result is cast with as, so an
            // object that is not an IApplication gives null instead of an exception.
            return Activator.CreateInstance(typeof(AppRefClass)) as IApplication;
        }

        public static IMxDocument document()
        {
            // Returns null both when there is no application and when its document is not an
            // IMxDocument, so callers cannot tell the two cases apart.
            IApplication app = appRef();
            if (null == app)
                return null;

            return app.Document as IMxDocument;
        }

        public static IMap map()
        {
            IApplication app = appRef();
            if (null == app)
                return null;

            // Each step is checked on its own, so the log shows whether the document was missing
            // or was not a map document.
            IDocument doc = app.Document;
            if (null == doc)
            {
                UtilCS.Logger.log("Util.map(): Document is null!");
                return null;
            }
            IMxDocument mxdoc = doc as IMxDocument;
            if (null == mxdoc)
            {
                UtilCS.Logger.log("Util.map(): Document is not a IMxDocument!");
                return null;
            }
            // FocusMap is the data frame that currently has focus, so when there are several data
            // frames the result follows which one is active.
            return mxdoc.FocusMap;
        }

        public static IWorkspaceFactory gdbWorkspaceFactory()
        {
            // Late-bound creation by ProgID; the direct cast throws if the created object is not
            // an IWorkspaceFactory.
            return (IWorkspaceFactory)Microsoft.VisualBasic.Interaction.CreateObject("esriDataSourcesGDB.FileGDBWorkspaceFactory");
        }

        public static IWorkspaceFactory rasterWorkspaceFactory()
        {
            // Same late-bound creation as gdbWorkspaceFactory, for the raster workspace factory.
            return (IWorkspaceFactory)Microsoft.VisualBasic.Interaction.CreateObject("esriDataSourcesRaster.RasterWorkspaceFactory");
        }

        public static IFeature getFeature(ToolbarProxy.ISeismicLayer sl)
        {
            // Each step from workspace to feature class logs its own message and returns null, so
            // a null result up to this point means the layer's stored workspace or feature class
            // could not be resolved.
            IWorkspace ws = sl.Workspace;
            if (null == ws)
            {
                UtilCS.Logger.log("Could not open FileGDBWorkspace.");
                return null;
            }
            IFeatureWorkspace fws = ws as IFeatureWorkspace;
            if (null == fws)
            {
                UtilCS.Logger.log("Workspace is not a IFeatureWorkspace.");
                return null;
            }
            IFeatureClass fc = fws.OpenFeatureClass(sl.FeatureClassName);
            if (null == fc)
            {
                UtilCS.Logger.log("Could not open featureclass", sl.FeatureClassName);
                return null;
            }
            // The feature is fetched by the layer's stored OID from the feature class opened just
            // above.
            return fc.GetFeature(sl.OID);
        }

        public static void setLayerModified(ESRI.ArcGIS.Carto.ILayerExtensions extensions)
        {
            if (extensions != null)
            {
                // Every extension of the identification type is flagged, unlike
                // getLayerIdentificationExtClass, which stops at the first; a null extensions
                // object makes this a no-op.
                for (int i = 0; i < extensions.ExtensionCount; i++)
                {
                    ToolbarProxy.ILayerIdentificationExtClass t = extensions.get_Extension(i) as ToolbarProxy.ILayerIdentificationExtClass;
                    if (t != null)
                        t.Modified = true;
                }//for
            }//if
        }

        public static ToolbarProxy.ILayerIdentificationExtClass getLayerIdentificationExtClass(ESRI.ArcGIS.Carto.ILayerExtensions extensions)
        {
            if (extensions != null)
            {
                // Returns the first matching extension in index order, or null when extensions is
                // null or none match.
                for (int i = 0; i < extensions.ExtensionCount; i++)
                {
                    ToolbarProxy.ILayerIdentificationExtClass t = extensions.get_Extension(i) as ToolbarProxy.ILayerIdentificationExtClass;
                    if (t != null)
                        return t;
                }//for
            }//if
            return null;
        }

        /// <summary>
        /// Callback type that processSiblings invokes once for each sibling seismic layer.
        /// </summary>
        public delegate void ProcessSliceLayerDelegate(ToolbarProxy.ISeismicLayer slice);

        // Replacing util.cs() version 8.3
        public static List<T> findLayers<T>() 
            where T : class
        {
            IMap map = UtilCS.Util.map();  // This alone should throw an exception if there are problems
            List<T> layers = new List<T>();
            // Depth-first in map order: a layer that is itself a T is added and its children are
            // not searched, while a group that is not a T is searched via addBelowGroup. Example:
            // a group G that is not a T, holding layers a and b that are, yields [a, b].
            int layerCount = map.LayerCount;
            for (int i = 0; i < layerCount; ++i)
            {
                ILayer layer = map.get_Layer(i);
                {
                    T l = layer as T;
                    if (l != null)
                        layers.Add(l);
                    else
                    {
                        ICompositeLayer group = layer as ICompositeLayer;
                        if (group != null)
                            addBelowGroup(group, ref layers);
                    }
                }
            }//for layers in map
            return layers;
        }

        /// <summary>
        /// Appends to the caller's list instead of returning a new one, so findLayers can collect
        /// matches from all top-level groups into one list; matches and groups follow the same rule
        /// as in findLayers.
        /// </summary>
        public static void addBelowGroup<T>(ICompositeLayer group, ref List<T> layers)
            where T : class
        {
            int layerCount = group.Count;
            for (int i = 0; i < layerCount; ++i)
            {
                ILayer layer = group.get_Layer(i);
                {
                    T l = layer as T;
                    if (l != null)
                        layers.Add(l);
                    else
                    {
                        ICompositeLayer lr = layer as ICompositeLayer;
                        if (lr != null)
                            addBelowGroup(lr, ref layers);
                    }
                }
            }//for layers in group
        }

        public static void getSelectedFeatures(esriGeometryType type, ref List<IFeature> selectedFeatures)
        {
            // Reads the selected features across the whole focus map; AllFields is set so that the
            // enumerated features carry every attribute field.
            ISelection sel = UtilCS.Util.map().FeatureSelection;
            ((IEnumFeatureSetup)sel).AllFields = true;
            IEnumFeature ef = (IEnumFeature)sel;
            // Reset makes the enumeration start from the first selected feature even if it was
            // partly read before.
            ef.Reset();
            IFeature f = ef.Next();
            while (null != f)
            {
                // Features with no shape or an empty shape are skipped even when esriGeometryAny
                // is asked for; matches are appended to selectedFeatures without clearing it
                // first.
                if (null != f.Shape && !f.Shape.IsEmpty)
                {
                    if (type == esriGeometryType.esriGeometryAny)
                    {
                        selectedFeatures.Add(f);
                    }
                    else if (f.Shape.GeometryType == type)
                    {
                        selectedFeatures.Add(f);
                    }
                }
                f = ef.Next();
            }
        }

        /// <summary>
        /// Native function: the StringBuilder carries a brick file path in, and the two ref floats
        /// receive the value range left after cutting the given low and high percentages.
        /// </summary>
        [DllImport("CyvelioUtil.dll")]
        static extern void getEffectiveRange(StringBuilder brickPath,
                                                     float percentCutLow, float percentCutHigh,
                                                     ref float emin, ref float emax);

        /// <summary>
        /// Native counterpart of getEffectiveRange for a cube stored as an index file plus its
        /// SEG-Y file.
        /// </summary>
        [DllImport("CyvelioUtil.dll")]
        static extern void getEffectiveRangeIndex(StringBuilder index_filepath,
                                                     StringBuilder segy_filepath, 
                                                     float percentCutLow, 
                                                     float percentCutHigh,
                                                     ref float emin, 
                                                     ref float emax);

        public static bool getField(IFeatureClass fc, IFeature f, string name, ref object value)
        {
            // FindField returns -1 for a missing field; in that case value keeps whatever the
            // caller passed in and false is returned.
            int fieldIndex = fc.FindField(name);
            if (fieldIndex < 0)
            {
                return false;
            }
            value = f.get_Value(fieldIndex);
            return true;
        }

        public static bool hasField(IFeatureClass fc, string name)
        {
            // Only the field's presence is checked, not its type or contents.
            int fieldIndex = fc.FindField(name);
            if (fieldIndex < 0)
            {
                return false;
            }
            return true;
        }

        public static bool isSeismicLinesFeatureClass(IFeatureClass fc)
        {
            // A feature class counts as seismic lines solely because it has an SpMin field.
            if (!hasField(fc, "SpMin"))
                return false;
            return true;
        }

        public static bool isSeismicCubesFeatureClass(IFeatureClass fc)
        {
            // A feature class counts as seismic cubes solely because it has an InlMin field, one
            // of the fields getCubeGeometry reads.
            if (!hasField(fc, "InlMin"))
                return false;
            return true;
        }

        public static bool getField(IFeature f, string name, ref object value)
        {
            // The feature class is taken from the feature's own Class, so callers need only pass
            // the feature.
            IFeatureClass fc = f.Class as IFeatureClass;
            return getField(fc, f, name, ref value);
        }

        public static bool getStringField(IFeature f, string name, ref string value)
        {
            IFeatureClass fc = f.Class as IFeatureClass;
            object o = null;
            if (!getField(fc, f, name, ref o))
                return false;
            // ToString is applied whatever the field type, so numeric and date fields come back in
            // their default text form.
            value = o.ToString();
            return true;
        }

        // Changed for version 8.3
        public static ISpatialReference getSpatialReference(IWorkspace ws, string featureClassName, int oid)
        {
            // Any missing link in the chain, from workspace through feature and shape to its
            // spatial reference, falls through to a new unknown coordinate system, so the method
            // does not return null.
            if ( null != ws )
            {
                IFeatureWorkspace fws = ws as IFeatureWorkspace;
                if (null != fws)
                {
                    IFeatureClass fc = fws.OpenFeatureClass(featureClassName);
                    if (null != fc)
                    {
                        // The spatial reference is taken from the shape of the single feature
                        // chosen by oid.
                        IFeature f = fc.GetFeature(oid);
                        if (null != f)
                        {
                            IGeometry g = f.Shape;
                            if (g != null && g.SpatialReference != null)
                                return g.SpatialReference;
                        }
                    }
                }
            }
                // return unknown
            IUnknownCoordinateSystem unknown = new UnknownCoordinateSystemClass();
            return (ISpatialReference)unknown;
        }


        // this method is deprecated and should not be called anymore
        public static bool getCubeGeometry(IFeature f,
                                                  double[] inlrng,
                                                  double[] crlrng,
                                                  double[] trng,
                                                  double[] xc,
                                                  double[] yc,
                                                  ref IEnvelope env)
        {
            UtilCS.Logger.log("Entered Util.getCubeGeometry()");
            IFeatureClass fc = f.Class as IFeatureClass;
            // Each range array is filled as [min, max, step], so inlrng, crlrng and trng need at
            // least three elements; xc and yc need at least four.
            inlrng[0] = Convert.ToDouble(f.get_Value(fc.FindField("InlMin")));
            inlrng[1] = Convert.ToDouble(f.get_Value(fc.FindField("InlMax")));
            inlrng[2] = Convert.ToDouble(f.get_Value(fc.FindField("InlStep")));
            // This counts inline steps, not inlines: InlMin 100, InlMax 200 and InlStep 2 give 50,
            // and Convert.ToInt32 rounds a fractional quotient to the nearest integer.
            int num_inl = Convert.ToInt32((inlrng[1] - inlrng[0]) / inlrng[2]);

            crlrng[0] = Convert.ToDouble(f.get_Value(fc.FindField("CrlMin")));
            crlrng[1] = Convert.ToDouble(f.get_Value(fc.FindField("CrlMax")));
            crlrng[2] = Convert.ToDouble(f.get_Value(fc.FindField("CrlStep")));
            int num_crl = Convert.ToInt32((crlrng[1] - crlrng[0]) / crlrng[2]);

            trng[0] = Convert.ToDouble(f.get_Value(fc.FindField("DelayRecTime")));
            // SampleInterval is divided by 1000, and the time range ends at the last sample:
            // DelayRecTime 0, SampleInterval 4000 and 1001 samples give trng = [0, 4000, 4].
            trng[2] = Convert.ToDouble(f.get_Value(fc.FindField("SampleInterval")))/1000;
            int num_samples = Convert.ToInt32(f.get_Value(fc.FindField("NoOfSamplesPerTrace")));
            trng[1] = trng[0] + (num_samples - 1) * trng[2];

            IGeometry g = f.Shape;

            UtilCS.Logger.log("Entered Util.getCubeGeometry():getshape");

            try
            {
                IGeometryCollection geomCollection = (IGeometryCollection)g;
                // Part 4 of the shape is read as a point collection; if the shape is not a
                // geometry collection or that part is not a point collection, the cast throws, the
                // catch below logs it, and xc and yc stay unchanged.
                IPointCollection points = (IPointCollection)geomCollection.get_Geometry(4);
                int numPoints = points.PointCount;

                UtilCS.Logger.log("Entered Util.getCubeGeometry(), check if old geometry");
                //check if old geometry
                if (num_inl + 2 * num_crl == numPoints - 1)
                {
                    UtilCS.Logger.log("Entered Util.getCubeGeometry(),  geometry is old");
                    // Only the layout with num_inl + 2 * num_crl + 1 points is recognized, and the
                    // points at these four offsets are copied into xc and yc. Example: num_inl 50
                    // and num_crl 30 need 111 points, and points 0, 30, 80 and 110 are copied; any
                    // other count leaves xc and yc untouched.
                    int[] ofx = { 0, num_crl, num_inl + num_crl, num_inl + 2 * num_crl };
                    for (int i = 0; i < 4; i++)
                    {
                        int idx = ofx[i];
                        xc[i] = points.get_Point(idx).X;
                        yc[i] = points.get_Point(idx).Y;
                    }
                }
            }
            catch (System.Exception e)
            {
                UtilCS.Logger.log("geometry is not point collection:", e.Message);
            }

            UtilCS.Logger.log("get envelope");
            // The envelope is set and true returned whether or not points were copied, so the
            // return value does not tell the caller that xc and yc were filled.
            env = g.Envelope;
            return true;
        }

        public static List<ILayer> findPath(ToolbarProxy.ISeismicLayer sl)
        {
            // The path is built innermost-first as the recursion unwinds, then the top-level group
            // is appended and the list reversed so it runs from the map's top level down to the
            // layer. Example: group A holding group B holding slice S gives [S, B] from the
            // helper, then [S, B, A], reversed to [A, B, S]. A top-level match gives one entry,
            // and no match gives an empty list.
            IMap map = UtilCS.Util.map();
            List<ILayer> layers = new List<ILayer>();
            int layerCount = map.LayerCount;
            for (int i = 0; i < layerCount; ++i)
            {
                ILayer layer = map.get_Layer(i);
                {
                    ToolbarProxy.ISeismicLayer l = layer as ToolbarProxy.ISeismicLayer;
                    if (l!=null && l.Guid == sl.Guid)
                    {
                        layers.Add(layer);
                        return layers;
                    }
                    ICompositeLayer group = layer as ICompositeLayer;
                    if (group != null)
                    {
                        findPathBelowGroup(group, sl, ref layers);
                        // The helper adds to layers only on a hit, so a non-empty list after the
                        // call means the target lies inside this group.
                        if (layers.Count > 0)
                        {
                            layers.Add(layer);
                            layers.Reverse();
                            return layers;
                        }
                    }
                }
            }//for layers in map
            return layers;
        }

        /// <summary>
        /// Relies on layers being empty on entry, since Count &gt; 0 is how a hit inside a subgroup
        /// is detected; on a hit it appends the enclosing subgroup after the deeper entries and
        /// returns at once.
        /// </summary>
        static void findPathBelowGroup(ICompositeLayer group, ToolbarProxy.ISeismicLayer sl, ref List<ILayer> layers)
        {
            int layerCount = group.Count;
            for (int i = 0; i < layerCount; ++i)
            {
                ILayer layer = group.get_Layer(i);
                {
                    // Children that are not seismic layers, plain group layers included, are
                    // skipped here; groups are searched below.
                    ToolbarProxy.ISeismicLayer s = layer as ToolbarProxy.ISeismicLayer;
                    if (s != null && s.Guid == sl.Guid)
                    {
                        layers.Add(layer);
                        return;
                    }
                    ICompositeLayer subgroup = layer as ICompositeLayer;
                    if (subgroup != null)
                    {
                        findPathBelowGroup(subgroup, sl, ref layers);
                        if ( layers.Count > 0 )
                        {
                            layers.Add(layer);
                            return;
                        }
                    }
                }
            }//for layers in group
        }


        /// <summary>
        /// Returns the innermost group that directly contains a seismic layer with this Guid,
        /// searching children in order and depth-first; returns null if there is none.
        /// </summary>
        public static ICompositeLayer findParentBelowGroup(ICompositeLayer group, int guid)
        {
            int layerCount = group.Count;
            for (int i = 0; i < layerCount; ++i)
            {
                ILayer layer = group.get_Layer(i);
                {
                    ToolbarProxy.ISeismicLayer l = layer as ToolbarProxy.ISeismicLayer;
                    if (l != null && l.Guid == guid)
                    {
                        return group;
                    }
                    else
                    {
                        ICompositeLayer g = layer as ICompositeLayer;
                        if (g != null)
                        {
                            ICompositeLayer cg = findParentBelowGroup(g, guid);
                            if (cg != null)
                                return cg;
                        }
                    }
                }
            }//for layers in group
                return null;
        }

        public static ICompositeLayer findParent(ToolbarProxy.ISliceLayer slice)
        {
            // The slice must also implement ISeismicLayer, or this cast throws. Only layers inside
            // top-level composite layers are searched, so a slice sitting directly in the map has
            // no parent here and null is returned.
            int guid = ((ToolbarProxy.ISeismicLayer)slice).Guid;
            IMap map = UtilCS.Util.map();
            int layerCount = map.LayerCount;
            for (int i = 0; i < layerCount; ++i)
            {
                ILayer layer = map.get_Layer(i);
                {
                    ICompositeLayer l = layer as ICompositeLayer;
                    if (l != null)
                    {
                        ICompositeLayer g = findParentBelowGroup(l, guid);
                        if (g!=null)
                        {
                            return g;
                        }
                    }
                }
            }//for layers in map
            return null;
        }

        public static void processSiblings(ToolbarProxy.ISliceLayer slice, ProcessSliceLayerDelegate func)
        {
            // Does nothing when the slice has no parent group; otherwise every ISliceLayer that
            // UtilCS.Util.addBelowGroup collects under the parent and that is also an
            // ISeismicLayer is passed to func, in collection order.
            ICompositeLayer cl = findParent(slice);
            if (cl != null)
            {
                List<ToolbarProxy.ISliceLayer> layers = new List<ToolbarProxy.ISliceLayer>();
                UtilCS.Util.addBelowGroup(cl, ref layers);

                foreach (ToolbarProxy.ISliceLayer lr in layers)
                {
                    ToolbarProxy.ISeismicLayer l = lr as ToolbarProxy.ISeismicLayer;
                    if (l != null)
                        func(l);
                }
            }//found parent
        }

        public static void GetEffectiveRange(ToolbarProxy.ISliceLayer slice,
                                             float percentCutLow, float percentCutHigh,
                                             ref float emin, ref float emax)
        {
            UtilCS.Logger.log("Entered Util.GetEffectiveRange()");
            // A non-null CubePath selects the brick route, and the index and SEG-Y paths are used
            // only when it is null; emin and emax are written by the native call except on the
            // failure branch below.
            string path = slice.CubePath;
            if (path != null)
            {
                UtilCS.Logger.log("Brick!");
                StringBuilder s = new StringBuilder();
                s.Append(path);
                getEffectiveRange(s, percentCutLow, percentCutHigh, ref emin, ref emax);
            }
            else
            {
                UtilCS.Logger.log("Index!?");
                string index = slice.CubeIndex;
                string segy = slice.CubeSEGY;
                if (index==null || segy==null)
                {
                    UtilCS.Logger.log("Util.GetEffectiveRange(): slice do not appear to be either brick or index file!");
                    // With neither a brick path nor both index paths, the range is reported as 0
                    // to 0 instead of keeping the caller's values.
                    emin = emax = 0.0f;
                    return;
                }
                StringBuilder sIndex = new StringBuilder();
                sIndex.Append(index);
                StringBuilder sSegy = new StringBuilder();
                sSegy.Append(segy);
                getEffectiveRangeIndex(sIndex, sSegy, percentCutLow, percentCutHigh, ref emin, ref emax);
            }
            UtilCS.Logger.log("Leaving Util.GetEffectiveRange()");
        }

        /// <summary>
        /// Native inverse of getEffectiveRange: given a value range for a brick file, it returns
        /// the low and high percent cuts that match it.
        /// </summary>
        [DllImport("CyvelioUtil.dll")]
        static extern void getPercentCut(StringBuilder brickPath,
                                        float emin, float emax,
                                        ref float percentCutLow, ref float percentCutHigh);

        public static void GetPercentCut(ToolbarProxy.ISliceLayer slice,
                                         float emin, float emax,
                                         ref float percentCutLow, ref float percentCutHigh)
        {
            // Unlike GetEffectiveRange, only CubePath is passed here; the index and SEG-Y paths
            // are not consulted.
            string path = slice.CubePath;
            StringBuilder s = new StringBuilder();
            s.Append(path);
            getPercentCut(s, emin, emax, ref percentCutLow, ref percentCutHigh);
        }

        public static bool getHistogram(IWorkspace ws, string rasterName, 
                                        out double min, out double max, out double[] hist)
        {
            UtilCS.Logger.log("Entered getHistogram()");
            UtilCS.Logger.log("rasterName", rasterName);
            // The outputs are reset first, so every false return leaves min and max at 0 and hist
            // null.
            min = max = 0.0;
            hist = null;
            IRasterWorkspaceEx rws = ws as IRasterWorkspaceEx;
            if (null == rws)
            {
                UtilCS.Logger.log("Could not cast to IRasterWorkspaceEx");
                return false;
            }
            UtilCS.Logger.log("Casted to IRasterWorkspaceEx");
            IRasterDataset rds = rws.OpenRasterDataset(rasterName);
            if (null == rds)
            {
                UtilCS.Logger.log("Could not open raster: " + rasterName);
                return false;
            }
            IRasterBandCollection rbc = rds as IRasterBandCollection;
            if (null == rbc)
            {
                UtilCS.Logger.log("Could not cast to IRasterBandCollection");
                return false;
            }
            // Statistics and histogram come from the first band only.
            IRasterBand rb = rbc.Item(0);
            if (null == rb)
            {
                UtilCS.Logger.log("Could not get rasterband");
                return false;
            }
            UtilCS.Logger.log("Opened rasterband");
            // Statistics and Histogram are read after this call, which computes both for the band.
            rb.ComputeStatsAndHist();
            IRasterStatistics stats = rb.Statistics;
            if (null == stats)
            {
                UtilCS.Logger.log("Could not get statistics");
                return false;
            }
            min = stats.Minimum;
            max = stats.Maximum;
            IRasterHistogram h = rb.Histogram;
            if (null == h)
            {
                UtilCS.Logger.log("Could not get histogram");
                return false;
            }
            UtilCS.Logger.log("Got histogram");
            // Counts is cast with as; each element is the count for one histogram bin.
            hist = h.Counts as double[];
            UtilCS.Logger.log<int>("hist.Count", hist.Length);
            UtilCS.Logger.log("Leaving getHistogram()");
            return true;
        }


    }
}
