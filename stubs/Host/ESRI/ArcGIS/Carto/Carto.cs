// Stand-in for the host's map library (ESRI.ArcGIS.Carto): the map with its layers, feature
// selection, refreshes and active-view events, and the group, feature, raster and mosaic layers,
// each with its layer extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriDrawPhase { esriDPGeography = 1, esriDPAnnotation = 2, esriDPSelection = 4 }
}

namespace ESRI.ArcGIS.Carto
{
    public enum esriViewDrawPhase { esriViewNone = 0, esriViewBackground = 1, esriViewGeography = 2, esriViewGeoSelection = 4, esriViewGraphics = 8 }

    public interface ILayer
    {
        string Name { get; set; }
        bool Valid { get; }
        IEnvelope AreaOfInterest { get; }
        double MinimumScale { get; set; }
        double MaximumScale { get; set; }
        bool Visible { get; set; }
        bool ShowTips { get; set; }
        string get_TipText(double x, double y, double Tolerance);
        bool Cached { get; set; }
        int SupportedDrawPhases { get; }
        ISpatialReference SpatialReference { set; }
        void Draw(esriDrawPhase DrawPhase, IDisplay Display, ITrackCancel TrackCancel);
    }

    public interface ICompositeLayer { int Count { get; } ILayer get_Layer(int Index); }
    public interface IGroupLayer : ILayer { void Add(ILayer Layer); void Delete(ILayer Layer); }
    public interface IFeatureLayer : ILayer { IFeatureClass FeatureClass { get; set; } }
    public interface IRasterLayer : ILayer { string FilePath { get; } }
    public interface IMosaicLayer : ILayer { }
    public interface ISelection { }

    public interface IMap
    {
        string Name { get; set; }
        int LayerCount { get; }
        ILayer get_Layer(int Index);
        void AddLayer(ILayer Layer);
        void DeleteLayer(ILayer Layer);
        ISelection FeatureSelection { get; }
        void SelectFeature(ILayer Layer, IFeature Feature);
        void ClearSelection();
    }

    public interface IActiveView
    {
        IScreenDisplay ScreenDisplay { get; }
        IEnvelope Extent { get; set; }
        void Refresh();
        void PartialRefresh(esriViewDrawPhase phase, object Data, IEnvelope envelope);
        void ContentsChanged();
    }

    public delegate void IActiveViewEvents_ContentsChangedEventHandler();
    public delegate void IActiveViewEvents_ItemAddedEventHandler(object Item);
    public delegate void IActiveViewEvents_ItemDeletedEventHandler(object Item);

    public interface IActiveViewEvents_Event
    {
        event IActiveViewEvents_ContentsChangedEventHandler ContentsChanged;
        event IActiveViewEvents_ItemAddedEventHandler ItemAdded;
        event IActiveViewEvents_ItemDeletedEventHandler ItemDeleted;
    }

    /// <summary>The layers' shared part: name, visibility, scales and the list of layer extensions.</summary>
    public abstract class LayerBase : ILayer, ILayerExtensions
    {
        readonly List<object> m_extensions = new List<object>();
        public string Name { get; set; }
        public virtual bool Valid { get { return true; } }
        public virtual IEnvelope AreaOfInterest { get { return null; } }
        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }
        public bool Visible { get; set; } = true;
        public bool ShowTips { get; set; }
        public string get_TipText(double x, double y, double Tolerance) { return ""; }
        public bool Cached { get; set; }
        public int SupportedDrawPhases { get { return (int)esriDrawPhase.esriDPGeography; } }
        public ISpatialReference SpatialReference { get; set; }
        public virtual void Draw(esriDrawPhase DrawPhase, IDisplay Display, ITrackCancel TrackCancel) { }
        public int ExtensionCount { get { return m_extensions.Count; } }
        public void AddExtension(object ext) { m_extensions.Add(ext); }
        public void RemoveExtension(int Index) { m_extensions.RemoveAt(Index); }
        public object get_Extension(int Index) { return m_extensions[Index]; }
    }

    public class GroupLayerClass : LayerBase, IGroupLayer, ICompositeLayer
    {
        readonly List<ILayer> m_layers = new List<ILayer>();
        public int Count { get { return m_layers.Count; } }
        public ILayer get_Layer(int Index) { return m_layers[Index]; }
        public void Add(ILayer Layer) { m_layers.Add(Layer); }
        public void Delete(ILayer Layer) { m_layers.Remove(Layer); }
        public override void Draw(esriDrawPhase DrawPhase, IDisplay Display, ITrackCancel TrackCancel)
        {
            if (!Visible) return;
            foreach (var l in m_layers.ToList()) l.Draw(DrawPhase, Display, TrackCancel);
        }
    }

    /// <summary>A layer over a dataset, which it also stands for (as IDataset), as the host's layers do.</summary>
    public abstract class DatasetLayer : LayerBase, IDataset
    {
        protected abstract IDataset Dataset { get; }
        string IDataset.Name { get { return Dataset.Name; } }
        public string BrowseName { get { return Dataset.BrowseName; } }
        public esriDatasetType Type { get { return Dataset.Type; } }
        public IWorkspace Workspace { get { return Dataset.Workspace; } }
    }

    public class FeatureLayerClass : DatasetLayer, IFeatureLayer
    {
        public IFeatureClass FeatureClass { get; set; }
        protected override IDataset Dataset { get { return (IDataset)FeatureClass; } }
        public override IEnvelope AreaOfInterest { get { return (FeatureClass as IGeoDataset)?.Extent; } }

        public override void Draw(esriDrawPhase DrawPhase, IDisplay Display, ITrackCancel TrackCancel)
        {
            var fc = FeatureClass as CsvFeatureClass;
            if (!Visible || fc == null) return;
            Display.SetSymbol(new SimpleLineSymbolClass { Color = new RgbColorClass { Red = 120, Green = 120, Blue = 120 } });
            foreach (var f in fc.Features)
            {
                if (f.Shape is IPoint) Display.DrawPoint(f.Shape);
                else if (f.Shape != null) Display.DrawPolyline(f.Shape);
            }
        }
    }

    /// <summary>
    /// This stub's raster layer keeps LayerBase's empty Draw, so it draws nothing, unlike the
    /// library's raster layer, which renders the raster's cells.
    /// </summary>
    public class RasterLayerClass : DatasetLayer, IRasterLayer
    {
        IRasterDataset m_raster;
        public void CreateFromDataset(IRasterDataset ds) { m_raster = ds; Name = ((IDataset)ds).Name; }
        protected override IDataset Dataset { get { return (IDataset)m_raster; } }
        /// <summary>
        /// This stub builds the path from the workspace, the dataset name and ".asc" whatever the
        /// raster's format, whereas the library returns the raster's actual file path.
        /// </summary>
        public string FilePath { get { return Workspace.PathName + "/" + ((IDataset)m_raster).Name + ".asc"; } }
        public override IEnvelope AreaOfInterest { get { return (m_raster as IGeoDataset)?.Extent; } }
    }

    public class MosaicLayerClass : DatasetLayer, IMosaicLayer
    {
        IRasterDataset m_raster;
        public void CreateFromDataset(IRasterDataset ds) { m_raster = ds; Name = ((IDataset)ds).Name; }
        protected override IDataset Dataset { get { return (IDataset)m_raster; } }
    }

    /// <summary>The features the user selected, read once through IEnumFeature.</summary>
    public class FeatureSelection : ListCursor<IFeature>, ISelection, IEnumFeature, IEnumFeatureSetup
    {
        public FeatureSelection(IEnumerable<IFeature> features) : base(features) { }
        public bool AllFields { get; set; }
    }

    public class MapClass : IMap, IActiveView, IActiveViewEvents_Event
    {
        readonly List<ILayer> m_layers = new List<ILayer>();
        readonly List<IFeature> m_selection = new List<IFeature>();
        readonly ScreenDisplayClass m_display = new ScreenDisplayClass();

        public string Name { get; set; } = "Layers";
        public int LayerCount { get { return m_layers.Count; } }
        public ILayer get_Layer(int Index) { return m_layers[Index]; }
        public IEnumerable<ILayer> Layers { get { return m_layers; } }

        /// <summary>The host puts a new layer on top of the list.</summary>
        public void AddLayer(ILayer Layer)
        {
            m_layers.Insert(0, Layer);
            ItemAdded?.Invoke(Layer);
            ContentsChanged?.Invoke();
        }

        public void DeleteLayer(ILayer Layer)
        {
            if (m_layers.Remove(Layer))
            {
                ItemDeleted?.Invoke(Layer);
                ContentsChanged?.Invoke();
            }
        }

        /// <summary>A new enumeration of the selected features each time, as the host hands out.</summary>
        public ISelection FeatureSelection
        {
            get { return new FeatureSelection(m_selection); }
        }

        /// <summary>
        /// This stub ignores the layer and appends the feature even if it is already selected,
        /// unlike the library, which adds it to that layer's selection set only once.
        /// </summary>
        public void SelectFeature(ILayer Layer, IFeature Feature) { m_selection.Add(Feature); }
        public void ClearSelection() { m_selection.Clear(); }

        public IScreenDisplay ScreenDisplay { get { return m_display; } }
        public ScreenDisplayClass Display { get { return m_display; } }
        public IEnvelope Extent
        {
            get { return m_display.Transformation.VisibleBounds; }
            // Setting the extent redraws at once in this stub, whereas in the library setting
            // Extent does not redraw until Refresh is called.
            set { m_display.Transformation.VisibleBounds = value; Refresh(); }
        }

        /// <summary>Counts the redraws that the map was asked for; the host's window repaints on each.</summary>
        public int RefreshCount { get; private set; }
        public event Action Refreshed;
        public void Refresh() { RefreshCount++; Refreshed?.Invoke(); }
        /// <summary>
        /// This stub redraws everything, ignoring the phase and envelope, whereas the library
        /// redraws only the given phase within the envelope.
        /// </summary>
        public void PartialRefresh(esriViewDrawPhase phase, object Data, IEnvelope envelope) { Refresh(); }
        void IActiveView.ContentsChanged() { ContentsChanged?.Invoke(); }

        public event IActiveViewEvents_ContentsChangedEventHandler ContentsChanged;
        public event IActiveViewEvents_ItemAddedEventHandler ItemAdded;
        public event IActiveViewEvents_ItemDeletedEventHandler ItemDeleted;

        /// <summary>Draws every visible layer, bottom first, on the display.</summary>
        public void Draw()
        {
            for (int i = m_layers.Count - 1; i >= 0; i--)
                if (m_layers[i].Visible) m_layers[i].Draw(esriDrawPhase.esriDPGeography, m_display, null);
        }
    }
}
