// Stand-in for the host's catalog and its dialog (ESRI.ArcGIS.Catalog, CatalogUI): the dialog
// hands back the dataset that the host queued as the user's pick, else asks the host's Ask, and
// reports a cancel when neither gives one.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Catalog
{
    public interface IGxObject { string Name { get; } }
    public interface IGxDataset : IGxObject { IDataset Dataset { get; } }
    public interface IEnumGxObject { IGxObject Next(); void Reset(); }
    public interface IGxObjectFilter { }
    public class GxFilterRasterDatasetsClass : IGxObjectFilter { }

    public class GxDatasetClass : IGxDataset
    {
        public GxDatasetClass(IDataset ds) { Dataset = ds; }
        public IDataset Dataset { get; }
        public string Name { get { return Dataset.Name; } }
    }

    class EnumGxObject : ListCursor<IGxObject>, IEnumGxObject
    {
        public EnumGxObject(IEnumerable<IGxObject> items) : base(items) { }
    }
}

namespace ESRI.ArcGIS.CatalogUI
{
    using ESRI.ArcGIS.Catalog;

    public class GxDialog
    {
        static readonly Queue<IDataset> s_picks = new Queue<IDataset>();

        /// <summary>The host queues what the user will pick in the next dialog.</summary>
        public static void QueuePick(IDataset ds) { s_picks.Enqueue(ds); }

        /// <summary>How the host asks the user when nothing is queued; null is a cancel.</summary>
        public static Func<IDataset> Ask;

        public bool AllowMultiSelect { get; set; }
        public string Title { get; set; }
        public IGxObjectFilter ObjectFilter { get; set; }

        public bool DoModalOpen(int parentWindow, out IEnumGxObject Selection)
        {
            IDataset ds = s_picks.Count > 0 ? s_picks.Dequeue() : Ask?.Invoke();
            if (ds == null) { Selection = null; return false; }
            Selection = new EnumGxObject(new List<IGxObject> { new GxDatasetClass(ds) });
            return true;
        }
    }
}
