/*
 * Keeps one seismic layer in the ArcMap document active and in step with a separate viewer and the
 * toolbar's slice controls. The constructor connects slice-moved, layer-activated and
 * status-message callbacks to CommunicatorSingleton, so the viewer can send activation and slice
 * positions back here by Guid. Selected features become map layers: a seismic line feature becomes
 * one LineLayer, and a seismic cube feature becomes a group of inline, crossline and timeslice
 * SliceLayers, each with an effective sample range for colouring. The ActiveLayer setter is the
 * shared path that flags layers active, sends slice ranges to SetSlices and SetSlice listeners,
 * and tells the viewer. Map mouse handlers pick the nearest seismic layer and, while dragging,
 * step the active slice along its normal, leaving the map redraw to mouse-up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.SystemUI;

using UtilCS;             // FieldUtil, Logger, Util,

using LandeRex;

using ToolbarProxy;

namespace Toolbars {
    /// <summary>
    /// Keeps no list of layers of its own. Layers are looked up in the map through Util.findLayers,
    /// and only the active layer and the drag state are held here.
    /// </summary>
    public class STControllerMx {
        #region methods imported from C++
        /// <summary>
        /// Native entry point called by DisplayArb. It takes no arguments, and DisplayArb ignores
        /// its bool result.
        /// </summary>
        [DllImport("CppLibrary.dll", EntryPoint = "arbMx")]
        public static extern bool arbMx();
        #endregion

        /// <summary>
        /// The single active layer. Change it only through ActiveLayer, so that the previous layer
        /// is deactivated and listeners and the viewer are told.
        /// </summary>
        private ISeismicLayer activeLayer;
        /// <summary>
        /// Optional label control. When it is set, the ActiveLayer setter marks the new layer as
        /// selected in it.
        /// </summary>
        protected ActiveSeismic activeSeismicLabel_;
        /// <summary>
        /// Map point of the last slice step during a drag. Mouse-down sets it, and
        /// updateSliceNrFromMouse advances it only when the slice actually moves.
        /// </summary>
        private IPoint Pold;
        /// <summary>
        /// True from a mouse-down on an inline or crossline slice until the next mouse-up. It gates
        /// the drag handling in SelectSeismicMouseMove.
        /// </summary>
        private bool isMovingSlice;
        /// <summary>
        /// Holds the map-drag state that SliceSelected checks to skip its per-step redraw. Write it
        /// through IsMovingSliceInMap so that the slice layer gets the same value.
        /// </summary>
        private bool isMovingSliceInMap;

        public STControllerMx()
        {
            Logger.log("STControllerMx.STControllerMx()");
            // The handlers are assigned rather than added, so each new controller replaces the
            // callbacks the singleton held before.
            CommunicatorSingleton.Instance().MoveSliceHandler = new CommunicatorSingleton.MoveSlice(SliceMovedInViewer);
            CommunicatorSingleton.Instance().ActivateLayerHandler = new CommunicatorSingleton.ActivateLayer(LayerActivatedInViewer);
            CommunicatorSingleton.Instance().StatusMsgHandler = new CommunicatorSingleton.StatusMsg(StatusMsg);
        }





        public ISeismicLayer ActiveLayer {
            get {
                return activeLayer;
            }
            // The steps run in order. The old layer is cleared before the field changes, and
            // ActiveLayerChanged fires last, also when the new value is null, so listeners see the
            // final state.
            set {
                Logger.log("Entered STControllerMx.ActiveLayer.set()" );
                if (activeLayer != null) {  // deactivate current activeLayer
                    activeLayer.IsActive = false;
                }

                activeLayer = value;

                if (activeLayer != null) {  
                    // A new Viewer is created for each call, as elsewhere in this class. No viewer
                    // instance is kept as state.
                    Viewer viewer = new Viewer();

                    activeLayer.IsActive = true;
                    ColorRampController.instance().updateGuiFromActiveLayer(activeLayer);
                    // The integer value of SliceType indexes the three unit prefixes, so it has to
                    // stay within 0 to 2.
                    if (activeLayer is ISliceLayer) {  // set the numbers
                        SliceLayer sliceLayer = activeLayer as SliceLayer;
                        string name = sliceLayer.CubeName;
                        int nr = (int)sliceLayer.SliceType;
                        string[] units = { "inl ", "crl ", "t=" };
                        // Rng holds min, max and step. The range is sent before the current
                        // number, so listeners get the bounds before the value.
                        SetSlicesF(sliceLayer.Rng[0], sliceLayer.Rng[1], sliceLayer.Rng[2], units[nr]);
                        SetSliceF(sliceLayer.SliceNumber);
                    }
                    else if (activeLayer is LineLayer) {
                        string name = (activeLayer as LineLayer).Name;
                    }
                    // The viewer is told the Guid, the same identifier it sends back through the
                    // CommunicatorSingleton callbacks.
                    viewer.setActiveLayer(activeLayer.Guid);

                    if (activeSeismicLabel_ != null) {
                        activeSeismicLabel_.setSelected(activeLayer);
                    }
                }
                ActiveLayerChangedF();
                Logger.log("Leaving STControllerMx.ActiveLayer.set()" );
            }
        }

        #region events
        /// <summary>
        /// Raised with a slice layer's min, max, step and unit prefix whenever a slice layer
        /// becomes active.
        /// </summary>
        public event SetSlicesDelegate SetSlices;
        public event SetSliceDelegate SetSlice;

        protected void SetSlicesF(double min, double max, double step, string prefix)
        {
            SetSlices(min, max, step, prefix);
        }

        protected void SetSliceF(double sliceNr)
        {
            SetSlice(sliceNr);
        }

        /// <summary>
        /// Expects a slice layer to be active. While dragging in the map, the map redraw is left to
        /// mouse-up. Time slices skip this redraw entirely, but the viewer position is
        /// always sent.
        /// </summary>
        public void SliceSelected(double sliceNr)
        {
            SliceLayer layer = activeLayer as SliceLayer;
            layer.SliceNumber = sliceNr;

            if(layer.SliceType != SliceLayer.SliceTypeE.TIMESLICE && !isMovingSliceInMap)
                redrawActive();

            // Position is read after SliceNumber is assigned, so the viewer gets the position the
            // layer reports for the new number.
            double position = layer.Position;
            Viewer viewer = new Viewer();
            viewer.setSlicePosition(layer.Guid, position);
        }

        /// <summary>
        /// Public wrapper that lets callers outside the class raise SetSlice. The mouse drag uses
        /// it to update listeners with each new slice number.
        /// </summary>
        public void SetSliceX(double d)
        {
            SetSliceF(d);
        }
        #endregion events

        #region events
        public delegate void ActiveLayerChangedDelegate();
        public event ActiveLayerChangedDelegate ActiveLayerChanged;

        protected void ActiveLayerChangedF()
        {
            if (ActiveLayerChanged != null)
                ActiveLayerChanged();
        }

        /// <summary>
        /// True only for slice layers, which this class builds only from seismic cubes. A line
        /// layer, or no active layer, gives false.
        /// </summary>
        public bool activeIs3D()
        {
            return activeLayer is ISliceLayer;
        }
        #endregion events

        /// <summary>
        /// Null may be assigned. The ActiveLayer setter then skips the label update.
        /// </summary>
        public ActiveSeismic ActiveSeismicLabel {
           
            get {
                return activeSeismicLabel_;
            }
            set {
                activeSeismicLabel_ = value;
            }
        }

        /// <summary>
        /// Moves the active slice by n steps of its range step. For example, with Rng[2] = 4 and n
        /// = -2 the number drops by 8. Unlike SliceSelected it does not redraw the map; it only
        /// updates listeners and the viewer position. A SliceLayer must be active.
        /// </summary>
        public void PlaySlice( int n)
        {
            SliceLayer layer = activeLayer as SliceLayer;
            layer.SliceNumber += n * layer.Rng[2];
            SetSliceF(layer.SliceNumber);
            double position = layer.Position;
            Viewer viewer = new Viewer();
            viewer.setSlicePosition(layer.Guid, position);
        }

        #region select from TOC
        /// <summary>
        /// Makes the TOC selection the active layer. When a group is selected, its first child that
        /// is a seismic layer is used instead. Nothing changes when no seismic layer is found.
        /// </summary>
        public void SelectFromTOC()
        {
            Logger.log("Entered SelectFromFromTOC()");
            IMxDocument document = Util.document();
            ISeismicLayer layer = document.SelectedItem as ISeismicLayer;
            if( layer==null) {
                Logger.log("SelectedItem is not a ISeismicLayer.");
                ICompositeLayer cLayer = document.SelectedItem as ICompositeLayer;
                if( cLayer!=null) {
                    Logger.log("SelectedItem is a ICompositeLayer. Selecting first child that is ISeismicLayer.");
                    // Children are scanned in TOC order and the loop stops at the first match, so
                    // a cube group selects its inline slice.
                    int n = cLayer.Count;
                    for(int i=0;i<n;i++) {
                        layer = cLayer.get_Layer(i) as ISeismicLayer;
                        if( layer!=null)
                            break;
                    }
                }
            }
            if( layer!=null) {
                Logger.log("SelectedItem.Name", (layer as ILayer).Name);
                Logger.log("ActiveLayer.Name", ActiveLayer != null ? (ActiveLayer as ILayer).Name : "");
                // Comparing Guids avoids reactivating and redrawing when the layer that is already
                // active is picked again.
                if( ActiveLayer == null || layer.Guid != ActiveLayer.Guid) {
                    ActiveLayer = layer;
                    redraw();
                }
            }
            Logger.log("Leaving SelectFromFromTOC()");
        }
        #endregion select from TOC

        #region ARB
        public void DisplayArb()
        {
            arbMx();
        }
        #endregion ARB

        #region active layer
        /// <summary>
        /// Called by the viewer callbacks with the Guid of a layer in the map. A Guid that matches
        /// no layer leaves the active layer unchanged. Line layers also get the extent redraw of
        /// redraw(). The whole map is refreshed whenever the Guid differs from the previously
        /// active one, so reactivating the same layer causes no full refresh.
        /// </summary>
        private void setActiveLayer(int guid)
        {
            Logger.log("setAciveLayer() guid=", guid);
            // -1 stands for no active layer, so with nothing active any incoming Guid counts as a
            // change.
            int activeGuid = -1;
            if (activeLayer != null)
                activeGuid = activeLayer.Guid;
            List<ISeismicLayer> layers = Util.findLayers<ISeismicLayer>();
            foreach (ISeismicLayer layer in layers) {
                if (layer.Guid == guid) {
                    ActiveLayer = layer;
                    if (layer is ILineLayer) {
                        redraw();
                    }
                    break;
                }
            }
            if (guid != activeGuid)
                redrawMap();
        }
        #endregion active layer

        #region redraw
        /// <summary>
        /// Invalidates the given extent in every screen cache. redraw() passes null when no slice
        /// is active, and SelectSeismicMouseDown always passes null.
        /// </summary>
        public void redraw(IEnvelope extent)
        {
            Logger.log("STControllerMx.redraw(IEnvelope)");
            Util.appRef();
            (Util.map() as IActiveView).ScreenDisplay.Invalidate(extent, true, (short)ESRI.ArcGIS.Display.esriScreenCache.esriAllScreenCaches);
        }

        /// <summary>
        /// Full refresh of the focus map's view. It is skipped when the map is not an IActiveView.
        /// </summary>
        public void redrawMap()
        {
            Logger.log("Entered STControllerMx.redrawMap()");
            IActiveView av = Util.map() as IActiveView;
            if (av != null)
                av.Refresh();
            Logger.log("Leaving STControllerMx.redrawMap()");
        }

        /// <summary>
        /// For a slice layer, the area to invalidate is the bounding box of its XC and YC
        /// coordinates, scaled by 1.6 about its centre. A 100 by 50 box becomes 160 by 80. Any
        /// other active layer leaves the extent null.
        /// </summary>
        public void redraw()
        {
            Logger.log("STControllerMx.redraw()");
            IEnvelope extent = null;
            SliceLayer slice = ActiveLayer as SliceLayer;
            if (slice != null) {
                extent = new EnvelopeClass();
                extent.XMin = slice.XC.Min();
                extent.XMax = slice.XC.Max();
                extent.YMin = slice.YC.Min();
                extent.YMax = slice.YC.Max();
                extent.Expand(1.6, 1.6, true);
            }
            redraw(extent);
        }

        /// <summary>
        /// Same as redraw(). SliceSelected and IsMovingSliceInMap call it under this name.
        /// </summary>
        public void redrawActive()
        {
            redraw();
        }
        #endregion

        #region event listeners
        /// <summary>
        /// Viewer callback. The layer is activated first so the cast below sees it. The viewer's
        /// position is then applied and the resulting slice number is published. The Guid is
        /// expected to name a SliceLayer.
        /// </summary>
        public void SliceMovedInViewer(int guid, double position)
        {
            setActiveLayer(guid);
            SliceLayer layer = ActiveLayer as SliceLayer;
            layer.Position = position;
            SetSliceF(layer.SliceNumber);
        }

        public void LayerActivatedInViewer(int guid)
        {
            setActiveLayer(guid);
        }

        /// <summary>
        /// Clears panes 4 and 2, the two panes StatusMsg writes.
        /// </summary>
        void blankStatus() {
            IApplication app = Util.appRef();
            app.StatusBar.set_Message(4, "");
            app.StatusBar.set_Message(2, "");
        }

        /// <summary>
        /// A message has two parts separated by a semicolon. The first part goes to pane 2 and the
        /// second to pane 4, so "a;b" shows a in pane 2 and b in pane 4. Text without a semicolon
        /// is ignored, parts after the second are dropped, and an empty message blanks both panes.
        /// </summary>
        public void StatusMsg(string msg)
        {
            if (string.IsNullOrEmpty(msg)) {
                blankStatus();
                return;
            }
            string[] mm = msg.Split(new char[] { ';' });
            if (mm.Length < 2) {
                return;
            }
            IApplication app = Util.appRef();
            app.StatusBar.Panes = 6;
            app.StatusBar.set_Message(4, mm[1]);
            app.StatusBar.set_Message(2, mm[0]);
        }
        #endregion event listeners

        #region display
        #region helpers


        /// <summary>
        /// Native check used for cube features that have a URL. It also gets the workspace path,
        /// and its result alone decides what doesCubeDataExistOnDisk returns.
        /// </summary>
        [DllImport("CyvelioUtil.dll", EntryPoint = "checkURLisOK", CharSet = CharSet.Unicode)]
        public static extern bool checkURLisOK(string URL, string workspacePath);

        /// <summary>
        /// Checks whether a cube feature's data can be found, testing sources in a fixed priority:
        /// URL, then raster directory, then brick file, then the index and SEG-Y pair. Only the
        /// first non-blank source is checked, and relative paths are resolved against the workspace
        /// path. An unreadable field is logged and treated as blank. A missing file or folder shows
        /// a message box and gives false.
        /// </summary>
        bool doesCubeDataExistOnDisk(IFeature f, string workspacePath)
        {
            Logger.log("Entered doesCubeDataExistOnDisk()");
            string brickFilePath = "";
            if (!FieldUtil.getStringField(f, "BrickFile", ref brickFilePath))
                Logger.log("Could not read BrickFile field.");
            string indexFilePath = "";
            if (!FieldUtil.getStringField(f, "IndexFile", ref indexFilePath))
                Logger.log("Could not read IndexFile field.");
            string SEGYFilePath = "";
            if (!FieldUtil.getStringField(f, "SEGYFile", ref SEGYFilePath))
                Logger.log("Could not read SEGYFile field.");
            string rasterDirectoryPath = "";
            if (!FieldUtil.getStringField(f, "RasterDirectory", ref rasterDirectoryPath))
                Logger.log("Could not read RasterDirectory field.");
            string url = "";
            if (!FieldUtil.getStringField(f, "URL", ref url))
                Logger.log("Could not read URL field.");
            bool isURLBlank = string.IsNullOrEmpty(url);
            bool isRasterDirectoryBlank = string.IsNullOrEmpty(rasterDirectoryPath);
            bool isBrickFileBlank = string.IsNullOrEmpty(brickFilePath);
            // The index and SEG-Y files count only as a pair, so one blank path makes the whole
            // pair blank.
            bool isIndexFileOrSEGYFileBlank = string.IsNullOrEmpty(indexFilePath) || string.IsNullOrEmpty(SEGYFilePath);
            if (isBrickFileBlank && isIndexFileOrSEGYFileBlank && isRasterDirectoryBlank && isURLBlank) {
                Logger.log("BrickFile field is empty as well as IndexFile, and/or RasterDirectory field and/or SEGYFile field.");
                return false;
            }
            // A URL skips all disk checks. The native check's result is returned whether it passes
            // or not.
            if (!isURLBlank) {
                bool ret = checkURLisOK(url, workspacePath);
                if (ret) {
                    Logger.log("URL is OK");
                    return ret;
                }
                else {
                    Logger.log("URL is NOT OK");
                    return ret;
                }
            }

            if (!isRasterDirectoryBlank) {
                rasterDirectoryPath = Util.convertPathToAbsolutePath(workspacePath, rasterDirectoryPath);
                if (!Directory.Exists(rasterDirectoryPath)) {
                    MessageBox.Show("The directory: " + rasterDirectoryPath + " does not exist.", "Display Selected Seismics");
                    return false;
                }
            }
            else if (!isBrickFileBlank) {
                brickFilePath = Util.convertPathToAbsolutePath(workspacePath, brickFilePath);
                if (!File.Exists(brickFilePath)) {
                    MessageBox.Show("The file: " + brickFilePath + " does not exist.", "Display Selected Seismics");
                    return false;
                }
            }
            else {
                indexFilePath = Util.convertPathToAbsolutePath(workspacePath, indexFilePath);
                Logger.log("IndexFile", indexFilePath);
                if (!File.Exists(indexFilePath)) {
                    MessageBox.Show("The file: " + indexFilePath + " does not exist.", "Display Selected Seismics");
                    return false;
                }
                SEGYFilePath = Util.convertPathToAbsolutePath(workspacePath, SEGYFilePath);
                Logger.log("SEGYFile", SEGYFilePath);
                if (!File.Exists(SEGYFilePath)) {
                    MessageBox.Show("The file: " + SEGYFilePath + " does not exist.", "Display Selected Seismics");
                    return false;
                }
            }
            Logger.log("Leaving doesCubeDataExistOnDisk()");
            return true;
        }

        /// <summary>
        /// Finds a symmetric upper bound for data that spans zero by clipping histogram tails. Bins
        /// are dh wide over min to max. The search starts from the interval from minus to plus the
        /// smaller magnitude of min and max, and then trims inward.
        /// </summary>
        private void findZeroCenteredEffectiveRange(double min, double max, double[] hist, double percentileCut, out double emax)
        {
            Logger.log("min", min);
            Logger.log("max", max);
            // thrsh is the count the clipped tails must reach together, as a percentage of all
            // samples. With percentileCut 6 and 1000 samples it is 60.
            double S = hist.Sum();
            double thrsh = percentileCut / 100.0 * S;
            double absmax = Math.Min(Math.Abs(min), Math.Abs(max));
            double dh = (max - min) / hist.Length;
            int n = hist.Length;
            int imin = 0;
            int imax = n - 1;
            // Bins on the longer side beyond the symmetric interval count as already clipped. With
            // min -10, max 5 and 15 bins, dh is 1 and imin starts at 5.
            if (Math.Abs(min) > Math.Abs(max)) {
                imin = Convert.ToInt32((Math.Abs(min) - absmax) / dh);
            }
            else {
                int ia = Convert.ToInt32(((max - absmax) / dh));
                imax = (n - 1) - ia;
            }
            Logger.log("imin", imin);
            Logger.log("imax", imax);
            double s = 0;
            for (int i = 0; i < imin; i++)
                s += hist[i];
            for (int i = n - 1; i > imax; i--)
                s += hist[i];
            // Each round clips one bin from each end until the clipped total reaches the threshold
            // or the two ends meet.
            while (s < thrsh) {
                s += hist[imin];
                s += hist[imax];
                imin++;
                imax--;
                if (imin >= imax)
                    break;
            }
            // Converts the upper index back to a value. In the example above, if bins 0 to 4
            // already reach the threshold, emax is 5. After one round imax is 13, so emax is 5 - 1
            // = 4.
            emax = max - (n - 1 - imax) * dh;
        }

        /// <summary>
        /// Builds a group layer named after the feature, holding inline, crossline and timeslice
        /// SliceLayers. The three share the cube's corner coordinates, area of interest, workspace,
        /// OID and one effective sample range, while each gets its own slice range. The inline
        /// slice is then made active and the viewer is told the TOC changed. Returns false when the
        /// Name field can't be read or the data isn't found.
        /// </summary>
        private bool display3D(IMap map, IFeature f)
        {
            Logger.log("Entered display3D()");
            string colorRamp = "Red to White to Blue";
            IFeatureClass fc = f.Class as IFeatureClass;
            object v = null;
            if (!FieldUtil.getField(fc, f, "Name", ref v)) {
                return false;
            }
            string name = v.ToString();

            IDataset ds = fc as IDataset;
            string featureClassName = ds.Name;
            IWorkspace ws = ds.Workspace;
            string workspacePath = ws.PathName;
            IGeometry g = f.Shape;
            int OID = f.OID;

            if (!doesCubeDataExistOnDisk(f, workspacePath))
                return false;
            

            ISpatialReference nativeSpatialRef = Util.getSpatialReference(ws, featureClassName, OID);
            Logger.log("nativeSpatialRef = " + nativeSpatialRef.Name);
            double[] IL = new double[3];
            double[] CL = new double[3];
            double[] TS = new double[3];
            double[] XC = new double[4];
            double[] YC = new double[4];
            IEnvelope AreaOfInterest = null;
            // getCubeGeometry fills the arrays passed in: three min, max and step ranges, four X
            // and Y coordinates whose bounds later give the redraw extent, and the area of
            // interest.
            if (!UtilGSX.getCubeGeometry(f, IL, CL, TS, XC, YC, ref AreaOfInterest)) {
                MessageBox.Show("Could not get geometry of seismic cube.\n You may have to import the cube from SEG-Y again.", "Display Selected Seismics");
                return true;
            }
            Logger.log("Geometry OK ");


            // The area of interest is enlarged to 1.5 times its size about its centre before the
            // three slices share it.
            AreaOfInterest.Expand(1.5, 1.5, true);
            IGroupLayer G = new GroupLayerClass();
            G.Name = name;
            // Inline
            SliceLayer ILLayer = new SliceLayer();
            ILLayer.Rng = IL;
            ILLayer.XC = XC;
            ILLayer.YC = YC;
            ILLayer.AreaOfInterest = AreaOfInterest;
            ILLayer.Name = "Inline";
            ILLayer.SliceType = SliceLayer.SliceTypeE.INLINE;
            ILLayer.calculateNormal();
            ILLayer.Position = 0.5;
            ILLayer.Visible = true;
            ILLayer.Workspace = ws;
            ILLayer.FeatureClassName = featureClassName;
            ILLayer.OID = OID;
            ILLayer.ColorRamp = colorRamp;
            ILLayer.NativeSpatialReference = nativeSpatialRef;

            float lower = 5;
            float upper = 5;
            float emin = 0;
            float emax = 0;
            Logger.log("Geometry 2\n");
            // The effective range is computed once, from the inline layer, and reused unchanged
            // for the crossline and timeslice layers.
            UtilGSX.GetEffectiveRange(ILLayer, lower, upper, ref emin, ref emax);
            // If the computed range is NaN, the layer's full sample range is used instead.
            if (Double.IsNaN(emin) || Double.IsNaN(emax)) {
                double min = ILLayer.SampleMin;
                double max = ILLayer.SampleMax;
                emin = (float)min;
                emax = (float)max;
            }
            Logger.log("Geometry 3\n");
            bool zeroCenter = false;
            // A range that spans zero is made symmetric using its smaller side, so the colour
            // ramp's midpoint sits at zero. For example, -3 to 8 becomes -3 to 3.
            if (emin < 0 && emax > 0) {
                float aa = Math.Min(-emin, emax);
                emin = -aa;
                emax = aa;
                zeroCenter = true;
            }
            ILLayer.SampleMinEffective = emin;
            ILLayer.SampleMaxEffective = emax;
            ILLayer.ZeroCenterColorRamp = zeroCenter;
            Logger.log("Geometry 4\n");
            G.Add(ILLayer);
            Logger.log("Geometry 5\n");

            // Crossline
            SliceLayer CLLayer = new SliceLayer();
            Logger.log("Geometry 6\n");
            CLLayer.Rng = CL;
            CLLayer.XC = XC;
            CLLayer.YC = YC;
            CLLayer.AreaOfInterest = AreaOfInterest;
            CLLayer.Name = "Crossline";
            CLLayer.SliceType = SliceLayer.SliceTypeE.CROSSLINE;
            CLLayer.calculateNormal();
            CLLayer.Position = 0.5;
            CLLayer.Visible = true;
            CLLayer.Workspace = ws;
            CLLayer.FeatureClassName = featureClassName;
            CLLayer.OID = OID;
            CLLayer.ColorRamp = colorRamp;
            CLLayer.NativeSpatialReference = nativeSpatialRef;
            CLLayer.SampleMinEffective = emin;
            CLLayer.SampleMaxEffective = emax;
            CLLayer.ZeroCenterColorRamp = zeroCenter;
            G.Add(CLLayer);

            // Timeslice
            Logger.log("Geometry 7\n");
            SliceLayer TSLayer = new SliceLayer();
            TSLayer.Rng = TS;
            TSLayer.XC = XC;
            TSLayer.YC = YC;
            TSLayer.AreaOfInterest = AreaOfInterest;
            TSLayer.Name = "Timeslice";
            TSLayer.SliceType = SliceLayer.SliceTypeE.TIMESLICE;
            TSLayer.Position = 0.5;
            TSLayer.Visible = true;
            TSLayer.Workspace = ws;
            TSLayer.FeatureClassName = featureClassName;
            TSLayer.OID = OID;
            TSLayer.ColorRamp = colorRamp;
            TSLayer.NativeSpatialReference = nativeSpatialRef;
            TSLayer.SampleMinEffective = emin;
            TSLayer.SampleMaxEffective = emax;
            TSLayer.ZeroCenterColorRamp = zeroCenter;
            G.Add(TSLayer);

            Logger.log("Geometry 7\n");
            map.AddLayer(G as ILayer);

            // Activating the inline slice sends its range and slice number to the SetSlices and
            // SetSlice listeners and to the viewer.
            ActiveLayer = ILLayer;
            Logger.log("Geometry 8\n");

            Viewer viewer = new Viewer();
            viewer.TOCChanged();

            Logger.log("Leaving display3D()");
            return true;
        }

        /// <summary>
        /// Builds one LineLayer for a seismic line feature, with the feature's polyline as
        /// navigation. It needs Name and SpMin fields and a raster found through SeismicLineRaster.
        /// An optional URL field gives the directory passed to it, and without one an empty
        /// directory is passed. The colour range comes from the raster's histogram.
        /// </summary>
        private bool display2D(IMap map, IFeature f)
        {
            Logger.log("Entered display2D()");
            string colorRamp = "Red to White to Blue";
            IFeatureClass fc = (IFeatureClass)f.Class;
            object v = null;
            if (!FieldUtil.getField(fc, f, "Name", ref v)) {
                return false;
            }
            string name = v.ToString();
            Logger.log("name", name);

            if (!FieldUtil.hasField(fc, f, "SpMin")) {
                return false;
            }

            IDataset ds = (IDataset)fc;
            string featureClassName = ds.Name;
            IWorkspace ws = ds.Workspace;

            string directory = "";
            if (FieldUtil.hasField(fc, f, "URL")) {
                v = null;
                if (!FieldUtil.getField(fc, f, "URL", ref v)) {
                    return false;
                }
                directory = v.ToString();
            }

            SeismicLineRaster seismicLineRaster = new SeismicLineRaster(ws, name, directory);
            IRasterDataset rasterDataset = seismicLineRaster.rasterDataset;
            if (rasterDataset == null) {
                MessageBox.Show("The raster: " + seismicLineRaster.rasterPath + " does not exist.", "Display Selected Seismics");
                return false;
            }

            double min;
            double max;
            double[] hist;
            if (!Util.getHistogram(rasterDataset, out min, out max, out hist)) {
                Logger.log("Could not get histogram!");
                return false;
            }

            double emin = min;
            double emax = max;
            bool zeroCenter = false;
            // A range across zero is made symmetric, with findZeroCenteredEffectiveRange clipping
            // 6 percent of the samples from the tails.
            if (min < 0 && max > 0) {
                zeroCenter = true;
                double percentileCut = 6;
                findZeroCenteredEffectiveRange(min, max, hist, percentileCut, out emax);
                emin = -emax;
            }

            // The result is then narrowed to the feature's stored sample bounds, so it may no
            // longer be symmetric. For example, -40 to 40 with SampleMin -30 and SampleMax 50
            // gives -30 to 40.
            int sampleMinIdx = fc.FindField("SampleMin");
            int sampleMaxIdx = fc.FindField("SampleMax");
            double sampleMin = Convert.ToDouble(f.get_Value(sampleMinIdx));
            double sampleMax = Convert.ToDouble(f.get_Value(sampleMaxIdx));
            emin = Math.Max(emin, sampleMin);
            emax = Math.Min(emax, sampleMax);

            IGeometry g = f.Shape;
            int OID = f.OID;

            LineLayer L = new LineLayer();
            L.Name = name;
            L.Workspace = ws;
            L.FeatureClassName = featureClassName;
            L.OID = OID;
            L.Navigation = g as IPolyline;
            L.Visible = true;
            L.ColorRamp = colorRamp;
            L.ZeroCenterColorRamp = zeroCenter;
            L.SampleMinEffective = emin;
            L.SampleMaxEffective = emax;
            map.AddLayer(L as ILayer);
            ActiveLayer = L;

            Viewer viewer = new Viewer();
            viewer.TOCChanged();
            Logger.log("Leaving display2D()");
            return true;
        }
        #endregion
        /// <summary>
        /// Walks the focus map's feature selection and displays each feature by its feature class:
        /// line classes through display2D and cube classes through display3D. Other features are
        /// logged and skipped. A failed feature does not stop the loop. The TOC, the viewer and the
        /// map are refreshed once at the end.
        /// </summary>
        public void DisplaySelected()
        {
            IMxDocument document = Util.document();
            IMap map = document.FocusMap;
            ISelection selection = map.FeatureSelection;
            IEnumFeatureSetup enumFeatureSetup = selection as IEnumFeatureSetup;
            // AllFields makes the enumerated features carry every field, which the display methods
            // read by name.
            enumFeatureSetup.AllFields = true;
            IEnumFeature enumFeature = selection as IEnumFeature;

            enumFeature.Reset();
            IFeature f = enumFeature.Next();
            while (f != null) {
                IFeatureClass fc = f.Class as IFeatureClass;

                if (UtilGSX.isSeismicLinesFeatureClass(fc)) {
                    if (!display2D(map, f)) {
                        Logger.log("Failed to display2D()");
                    }
                }
                else if (UtilGSX.isSeismicCubesFeatureClass(fc)) {
                    if (!display3D(map, f)) {
                        Logger.log("Failed to display3D()");
                    }
                }
                else {
                    Logger.log("Trying to display feature that is not seismic line nor seismic cube.");
                }
                f = enumFeature.Next();
            }
            document.UpdateContents();
            Viewer viewer = new Viewer();
            viewer.TOCChanged();
            redrawMap();
        }
        #endregion display
        #region kPicks
        /// <summary>
        /// Projects the mouse movement since Pold onto the slice normal and turns that distance
        /// into whole slice steps. dl / Length is the share of the slice's extent moved, and
        /// multiplying by the span divided by the step gives steps. With Length 1000, range 100 to
        /// 300, step 2 and dl 25, ns is 2.5, which Convert.ToInt32 rounds to 2, so the number rises
        /// by 4.
        /// </summary>
        private void updateSliceNrFromMouse(int X, int Y)
        {
            Logger.log("Entered STControllerMx.updateSliceNrFromMouse()");
            SliceLayer layer = ActiveLayer as SliceLayer;
            if (layer == null) {
                return;
            }
            IActiveView av = Util.map() as IActiveView;
            IPoint Pnow = av.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);
            double DX = Pnow.X - Pold.X;
            double DY = Pnow.Y - Pold.Y;
            Logger.log("DX", DX);
            Logger.log("DY", DY);
            double dl = DX * layer.normal[0] + DY * layer.normal[1];
            Logger.log("dl", dl);
            int ns = Convert.ToInt32(dl / layer.Length * (layer.Rng[1] - layer.Rng[0]) / layer.Rng[2]);
            Logger.log("ns", ns);
            layer.SliceNumber = layer.SliceNumber + ns * layer.Rng[2];

            SetSliceX(layer.SliceNumber);
            // Pold advances only when a step is taken, so moves shorter than half a step add up
            // until they make one.
            if (ns != 0) Pold = Pnow;

            Logger.log("Leaving STControllerMx.updateSliceNrFromMouse()");
        }

        /// <summary>
        /// Activates the seismic layer nearest the click, by each layer's distanceToPoint, and
        /// selects it in the TOC. Clicking the layer that is already active skips the redraw. On an
        /// inline or crossline slice it starts a drag and records the click point as Pold.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        public void SelectSeismicMouseDown(int Button, int Shift, int X, int Y)
        {
            Logger.log("Entered STControllerMx.SelectSliceMouseDown()");
            try {
                IMxDocument document = Util.document();
                IActiveView av = (IActiveView)document.FocusMap;

                IPoint P = av.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);

                List<ISeismicLayer> slayers = Util.findLayers<ISeismicLayer>();
                Logger.log("#found ISeismicLayers", slayers.Count);

                // Only a strictly smaller distance replaces the current choice, so ties keep the
                // first layer found.
                double minDist = Double.MaxValue;
                ISeismicLayer closest = null;
                foreach (ISeismicLayer sl in slayers) {
                    Logger.log("ISeismicLayer.Name", (sl as ILayer).Name);
                    double d = sl.distanceToPoint(P);
                    if (d < minDist) {
                        closest = sl;
                        minDist = d;
                    }
                }
                if (closest == null)
                    return;

                Logger.log("closest", (closest as ILayer).Name);
                bool redraw = true;
                if (activeLayer != null && closest.Guid == activeLayer.Guid) {
                    redraw = false;
                }
                Logger.log("Changing ActiveLayer");
                ActiveLayer = closest;
                document.CurrentContentsView.SelectedItem = closest;
                document.UpdateContents();
                if (redraw)
                    this.redraw(null);

                if (ActiveLayer is SliceLayer) {
                    if ((ActiveLayer as SliceLayer).SliceType != SliceLayer.SliceTypeE.TIMESLICE) {
                        isMovingSlice = true;
                        // Setting the property rather than the field also passes the flag to the
                        // slice layer and redraws it once.
                        IsMovingSliceInMap = true;
                    }
                }
                Pold = P;
            }
            catch (Exception E) {
                Logger.log("Exception caught: " + E.Message);
            }
            Logger.log("Leaving STControllerMx.SelectSliceMouseDown()()");
        }

        public void SelectSeismicMouseMove(int Button, int Shift, int X, int Y)
        {
            if (isMovingSlice) {
                updateSliceNrFromMouse(X, Y);
            }
        }

        /// <summary>
        /// The map-drag flag is cleared first, so anything the final step triggers sees the drag as
        /// over. The extent is then redrawn once for the whole drag.
        /// </summary>
        public void SelectSeismicMouseUp(int Button, int Shift, int X, int Y)
        {
            IsMovingSliceInMap = false;
            if (isMovingSlice) {
                updateSliceNrFromMouse(X, Y);
                redraw();
            }
            isMovingSlice = false;
        }

        /// <summary>
        /// Keeps the controller's flag and the active slice layer's flag in step, and turning the
        /// flag on redraws the active layer once. The flag is stored here even when no slice layer
        /// is active.
        /// </summary>
        public bool IsMovingSliceInMap {
            set {
                isMovingSliceInMap = value;
                SliceLayer layer = ActiveLayer as SliceLayer;
                if (layer != null) {
                    layer.IsMovingSliceInMap = value;
                    if (value)
                        redrawActive();
                }
            }
            get {
                return isMovingSliceInMap;
            }
        }
        #endregion
        #region zoom
        /// <summary>
        /// Does nothing when no layer is active. Otherwise the viewer zooms to the layer by its
        /// Guid.
        /// </summary>
        public void zoomToSeismic()
        {
            if (activeLayer == null)
                return;
            int guid = activeLayer.Guid;
            Viewer viewer = new Viewer();
            viewer.zoomToSeismic(guid);
        }
        #endregion
        #region flip camera
        /// <summary>
        /// Keeps no state here and only forwards the request to a new Viewer.
        /// </summary>
        public void flipCamera()
        {
            Viewer viewer = new Viewer();
            viewer.flipCamera();
        }
        #endregion flip camera
    }
}
