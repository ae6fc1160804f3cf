// Stand-in for the host's geodatabase (ESRI.ArcGIS.Geodatabase, DataSourcesGDB, DataSourcesRaster)
// read from plain files, so that a user can make input: a workspace is a folder; a feature class
// is <name>.csv (a header of field names, one row per feature, OIDs from 1, the shape as WKT in a
// Shape column); a raster dataset is an ESRI ASCII grid <name>.asc (several grids one after
// another for several bands).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriDatasetType
    {
        esriDTAny = 1, esriDTFeatureDataset = 4, esriDTFeatureClass = 5, esriDTTable = 10,
        esriDTRasterDataset = 12, esriDTMosaicDataset = 26
    }

    public interface IWorkspace
    {
        string PathName { get; }
        esriWorkspaceType Type { get; }
        IWorkspaceFactory WorkspaceFactory { get; }
        IPropertySet ConnectionProperties { get; }
        IEnumDatasetName get_DatasetNames(esriDatasetType DatasetType);
    }

    public interface IFeatureWorkspace { IFeatureClass OpenFeatureClass(string Name); }
    public interface IRasterWorkspaceEx { IRasterDataset OpenRasterDataset(string Name); }

    public interface IDatasetName { string Name { get; } esriDatasetType Type { get; } }
    public interface IEnumDatasetName { IDatasetName Next(); void Reset(); }

    public interface IDataset
    {
        string Name { get; }
        string BrowseName { get; }
        esriDatasetType Type { get; }
        IWorkspace Workspace { get; }
    }

    public interface IObjectClass { string AliasName { get; } }
    public interface IObject { IObjectClass Class { get; } int OID { get; } }

    public interface IFeatureClass : IObjectClass
    {
        esriGeometryType ShapeType { get; }
        int FindField(string Name);
        IFeature GetFeature(int ID);
        int FeatureCount(object QueryFilter);
    }

    public interface IEnumFeature { IFeature Next(); void Reset(); }
    public interface IEnumFeatureSetup { bool AllFields { get; set; } }

    class DatasetName : IDatasetName
    {
        public string Name { get; set; }
        public esriDatasetType Type { get; set; }
    }

    class EnumDatasetName : ListCursor<IDatasetName>, IEnumDatasetName
    {
        public EnumDatasetName(IEnumerable<IDatasetName> names) : base(names) { }
    }

    /// <summary>A folder of .csv feature classes and .asc rasters.</summary>
    public class FolderWorkspace : IWorkspace, IFeatureWorkspace, IRasterWorkspaceEx, IRasterWorkspace, IDataset
    {
        readonly string m_path;
        readonly FolderWorkspaceFactory m_factory;

        internal FolderWorkspace(string path, FolderWorkspaceFactory factory)
        {
            m_path = path.TrimEnd('/', '\\');
            m_factory = factory;
        }

        public string PathName { get { return m_path; } }
        public esriWorkspaceType Type { get { return m_factory.WorkspaceType; } }
        public IWorkspaceFactory WorkspaceFactory { get { return m_factory; } }
        public IPropertySet ConnectionProperties
        {
            get
            {
                var ps = new PropertySetClass();
                ps.SetProperty("DATABASE", m_path);
                return ps;
            }
        }
        public string Name { get { return Path.GetFileName(m_path); } }
        public string BrowseName { get { return Name; } }
        esriDatasetType IDataset.Type { get { return esriDatasetType.esriDTAny; } }
        public IWorkspace Workspace { get { return this; } }

        /// <summary>A remote database qualifies its dataset names by the owner, as in "sde.Name".</summary>
        string qualify(string name) { return Type == esriWorkspaceType.esriRemoteDatabaseWorkspace ? "sde." + name : name; }

        /// <summary>
        /// The owner is always "sde" in this stub, while an enterprise geodatabase qualifies names
        /// by the owning user, so a prefix naming any other owner is left on the name.
        /// </summary>
        string unqualify(string name)
        {
            return Type == esriWorkspaceType.esriRemoteDatabaseWorkspace && name.StartsWith("sde.") ? name.Substring(4) : name;
        }

        public IEnumDatasetName get_DatasetNames(esriDatasetType DatasetType)
        {
            var names = new List<IDatasetName>();
            if (DatasetType == esriDatasetType.esriDTFeatureClass || DatasetType == esriDatasetType.esriDTAny)
                names.AddRange(files("*.csv").Select(n => new DatasetName { Name = qualify(n), Type = esriDatasetType.esriDTFeatureClass }));
            if (DatasetType == esriDatasetType.esriDTRasterDataset || DatasetType == esriDatasetType.esriDTAny)
                names.AddRange(files("*.asc").Select(n => new DatasetName { Name = qualify(n), Type = esriDatasetType.esriDTRasterDataset }));
            return new EnumDatasetName(names);
        }

        IEnumerable<string> files(string pattern)
        {
            return Directory.GetFiles(m_path, pattern).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal);
        }

        string file(string name, string ext)
        {
            string f = Path.Combine(m_path, Path.GetFileNameWithoutExtension(unqualify(name)) + ext);
            if (!File.Exists(f)) throw new COMException("Dataset not found: " + name + " in " + m_path);
            return f;
        }

        public IFeatureClass OpenFeatureClass(string Name) { return new CsvFeatureClass(file(Name, ".csv"), this); }
        public IRasterDataset OpenRasterDataset(string Name) { return new AsciiGridRasterDataset(file(Name, ".asc"), this); }
    }

    /// <summary>Opens folders as workspaces of one type; the connection property DATABASE names the folder.</summary>
    public abstract class FolderWorkspaceFactory : IWorkspaceFactory
    {
        public abstract esriWorkspaceType WorkspaceType { get; }
        public virtual bool IsWorkspace(string fileName) { return Directory.Exists(fileName); }
        public IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            if (!IsWorkspace(fileName)) throw new COMException("Not a workspace: " + fileName);
            return new FolderWorkspace(fileName, this);
        }
        public IWorkspace Open(IPropertySet ConnectionProperties, int hWnd)
        {
            return OpenFromFile((string)ConnectionProperties.GetProperty("DATABASE"), hWnd);
        }
    }

    /// <summary>A feature read from one row of a CSV feature class.</summary>
    class CsvFeature : IFeature
    {
        readonly CsvFeatureClass m_class;
        readonly object[] m_values;
        public CsvFeature(CsvFeatureClass fc, int oid, object[] values, IGeometry shape)
        {
            m_class = fc; OID = oid; m_values = values; Shape = shape;
        }
        public IObjectClass Class { get { return m_class; } }
        public int OID { get; }
        public IGeometry Shape { get; set; }
        public object get_Value(int Index) { return Index == m_class.ShapeField ? Shape : m_values[Index]; }
        /// <summary>
        /// Writing at the Shape column's index stores into the row values and leaves Shape
        /// unchanged, unlike ArcGIS, where it sets the feature's shape; edits here stay in memory
        /// and never reach the .csv file.
        /// </summary>
        public void set_Value(int Index, object Value) { m_values[Index] = Value; }
    }

    public class CsvFeatureClass : IFeatureClass, IDataset, IGeoDataset
    {
        readonly string[] m_fields;
        readonly List<CsvFeature> m_features = new List<CsvFeature>();
        readonly FolderWorkspace m_workspace;
        readonly ISpatialReference m_sr = new UnknownCoordinateSystemClass();

        internal CsvFeatureClass(string file, FolderWorkspace ws)
        {
            m_workspace = ws;
            Name = Path.GetFileNameWithoutExtension(file);
            var rows = File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(splitCsv).ToList();
            m_fields = rows[0];
            ShapeField = FindField("Shape");
            for (int r = 1; r < rows.Count; r++)
            {
                var values = new object[m_fields.Length];
                for (int c = 0; c < m_fields.Length; c++) values[c] = c < rows[r].Length ? typed(rows[r][c]) : DBNull.Value;
                var shape = ShapeField >= 0 ? Wkt.parse(rows[r][ShapeField], m_sr) : null;
                m_features.Add(new CsvFeature(this, r, values, shape));
            }
        }

        internal int ShapeField { get; }
        public string Name { get; }
        public string BrowseName { get { return Name; } }
        public string AliasName { get { return Name; } }
        public esriDatasetType Type { get { return esriDatasetType.esriDTFeatureClass; } }
        public IWorkspace Workspace { get { return m_workspace; } }
        public ISpatialReference SpatialReference { get { return m_sr; } }
        public IEnvelope Extent
        {
            get
            {
                var env = new EnvelopeClass();
                foreach (var f in m_features) if (f.Shape != null) env.Union(f.Shape.Envelope);
                return env;
            }
        }
        public esriGeometryType ShapeType
        {
            // With no features, or a first feature without a shape, this gives esriGeometryNull;
            // ArcGIS takes the shape type from the shape field's definition, not from the rows.
            get { return m_features.Count > 0 && m_features[0].Shape != null ? m_features[0].Shape.GeometryType : esriGeometryType.esriGeometryNull; }
        }
        /// <summary>
        /// The query filter is ignored and every feature is counted, while ArcGIS counts only the
        /// features that match the filter.
        /// </summary>
        public int FeatureCount(object QueryFilter) { return m_features.Count; }
        public IEnumerable<IFeature> Features { get { return m_features; } }

        public int FindField(string Name)
        {
            return Array.FindIndex(m_fields, f => string.Equals(f, Name, StringComparison.OrdinalIgnoreCase));
        }

        public IFeature GetFeature(int ID)
        {
            if (ID < 1 || ID > m_features.Count) throw new COMException("No feature with OID " + ID + " in " + Name);
            return m_features[ID - 1];
        }

        /// <summary>
        /// Each value gets its type from its own text (int, then double, then string), so one
        /// column can mix types, unlike a geodatabase field, which has a single type.
        /// </summary>
        static object typed(string s)
        {
            if (s.Length == 0) return DBNull.Value;
            int i; double d;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
            return s;
        }

        /// <summary>Splits one CSV line; a value in double quotes may hold commas and doubled quotes.</summary>
        static string[] splitCsv(string line)
        {
            var values = new List<string>();
            var cur = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { cur.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else cur.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { values.Add(cur.ToString()); cur.Clear(); }
                else cur.Append(c);
            }
            values.Add(cur.ToString());
            return values.Select(v => v.Trim()).ToArray();
        }
    }
}

namespace ESRI.ArcGIS.DataSourcesGDB
{
    using ESRI.ArcGIS.Geodatabase;

    /// <summary>A file geodatabase: a folder whose name ends in .gdb.</summary>
    [ProgId("esriDataSourcesGDB.FileGDBWorkspaceFactory")]
    public class FileGDBWorkspaceFactoryClass : FolderWorkspaceFactory
    {
        public override esriWorkspaceType WorkspaceType { get { return esriWorkspaceType.esriLocalDatabaseWorkspace; } }
        public override bool IsWorkspace(string fileName)
        {
            // Only the folder's name and existence are checked here; ArcGIS also needs the
            // geodatabase's own files inside the folder.
            return fileName != null && fileName.TrimEnd('/', '\\').EndsWith(".gdb", StringComparison.OrdinalIgnoreCase) && Directory.Exists(fileName);
        }
    }

    /// <summary>The database server: a folder opened as a remote database.</summary>
    [ProgId("esriDataSourcesGDB.SdeWorkspaceFactory")]
    public class SdeWorkspaceFactoryClass : FolderWorkspaceFactory
    {
        public override esriWorkspaceType WorkspaceType { get { return esriWorkspaceType.esriRemoteDatabaseWorkspace; } }
    }
}
