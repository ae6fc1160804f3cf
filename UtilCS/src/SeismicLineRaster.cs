/*
 * Finds the raster dataset for a seismic line and opens it when found, recording the raster's
 * expected path along the way. The constructor chooses the route. With no URL, the name is looked
 * up as a raster in the given workspace. With a file URL, the file's folder is opened as a file
 * geodatabase when Util.isGdb says so, or otherwise as a plain raster folder. With a urn:name:
 * URL, the name after the prefix is looked up in the given workspace. Both public fields are
 * filled in by these private steps, and rasterDataset stays null whenever no raster is opened.
 */
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.IO;

namespace UtilCS
{
    public class SeismicLineRaster
    {
        /// <summary>
        /// Stays null when the raster is missing, when the workspace cannot be cast to a raster
        /// workspace, or when the URL scheme is neither file nor urn.
        /// </summary>
        public IRasterDataset rasterDataset = null;
        /// <summary>
        /// The same-workspace route sets this only when the raster is absent, so it stays empty
        /// after a successful lookup there.
        /// </summary>
        public string rasterPath = "";

        public SeismicLineRaster(IWorkspace ws, string name, string URL)
        {
            // An empty URL takes the name route, so it never reaches the Uri constructor.
            if (string.IsNullOrEmpty(URL))
            {
                oldWay(ws, name);
                return;
            }

            newWay(ws, URL);
        }

        private string fullRasterName(IWorkspace ws, string name)
        {
            // Outside remote databases the name is used as given. In a remote database, stored
            // names can carry a dotted prefix, so the loop accepts the first name ending in a dot
            // plus the name; for example, OWNER.Line1 matches Line1.
            if (ws.Type != esriWorkspaceType.esriRemoteDatabaseWorkspace)
            {
                return name;
            }

            var dataset_names = ws.get_DatasetNames(esriDatasetType.esriDTRasterDataset);
            var dataset_name = dataset_names.Next();
            while (dataset_name != null)
            {
                if (dataset_name.Name.EndsWith("." + name))
                {
                    return dataset_name.Name;
                }

                dataset_name = dataset_names.Next();
            }

            // An empty result makes the caller's hasRaster check fail, so the caller takes its
            // not-found branch.
            return "";
        }

        private bool hasRaster(IWorkspace ws, string name)
        {
            UtilCS.Logger.log("Entered hasRaster()");
            UtilCS.Logger.log("Searching for", name);

            bool has_raster = false;

            var dataset_names = ws.get_DatasetNames(esriDatasetType.esriDTRasterDataset);
            var dataset_name = dataset_names.Next();
            while (dataset_name != null)
            {
                UtilCS.Logger.log("DatasetName", dataset_name.Name);
                // The comparison is exact and case-sensitive, and the enumeration stops at the
                // first match.
                if (dataset_name.Name == name)
                {
                    UtilCS.Logger.log("Found RasterDataset");
                    has_raster = true;
                    break;
                }

                dataset_name = dataset_names.Next();
            }

            UtilCS.Logger.log("has_raster", has_raster);
            UtilCS.Logger.log("Leaving hasRaster()");
            return has_raster;
        }

        private void rasterInSameWorkspace(IWorkspace ws, string name)
        {
            string wsPath = ws.PathName;
            string fullName = fullRasterName(ws, name);
            UtilCS.Logger.log("fullName", fullName);
            // When the raster is absent, only the expected path is recorded, built from the
            // workspace path and the short name rather than the prefixed one.
            if (!hasRaster(ws, fullName))
            {
                rasterPath = wsPath + "\\" + name;
                return;
            }

            // A workspace without IRasterWorkspaceEx leaves both fields unchanged.
            var worksp = ws as IRasterWorkspaceEx;
            if (worksp == null)
            {
                UtilCS.Logger.log("Could not cast to IRasterWorkspaceEx");
                return;
            }
            UtilCS.Logger.log("Casted to IRasterWorkspaceEx");
            // Opens with fullName, the name that hasRaster found.
            rasterDataset = worksp.OpenRasterDataset(fullName);
        }

        private void oldWay(IWorkspace ws, string name)
        {
            UtilCS.Logger.log("SeismicLine does not have URL field, using Name instead");
            rasterInSameWorkspace(ws, name);
        }

        private void fileURL(Uri uri)
        {
            UtilCS.Logger.log("URL is file");
            string path = uri.LocalPath;
            FileInfo fi = new FileInfo(path);
            string dir = fi.DirectoryName;
            string name = fi.Name;
            if (Util.isGdb(dir))
            {
                // The file's parent folder is the geodatabase and the file name is the raster
                // inside it. The path is recorded before the existence check, so it is available
                // even when the raster is missing.
                IRasterWorkspaceEx worksp = (IRasterWorkspaceEx)Util.rasterWorkspaceFactory(esriWorkspaceType.esriLocalDatabaseWorkspace).OpenFromFile(dir, 0);
                var ws = worksp as IWorkspace;
                rasterPath = Path.Combine(ws.PathName, name);
                if (!hasRaster(ws, name))
                {
                    return;
                }
                rasterDataset = worksp.OpenRasterDataset(name);
                return;
            }

            // For a plain folder, the file itself must exist; then its folder is opened as a file
            // system raster workspace, with the file name as the dataset name.
            rasterPath = path;
            if (!File.Exists(path))
            {
                return;
            }
            IRasterWorkspace ws_raster = (IRasterWorkspace)Util.rasterWorkspaceFactory(esriWorkspaceType.esriFileSystemWorkspace).OpenFromFile(dir, 0);
            rasterDataset = ws_raster.OpenRasterDataset(name);
        }

        private void urnURL(IWorkspace ws, Uri uri)
        {
            // For urn:name:MyRaster, the local path is name:MyRaster, which splits into exactly
            // two parts. The prefix check ignores case, and any other shape throws.
            var parts = uri.LocalPath.Split(':');
            if (parts.Length != 2 || parts[0].ToLower() != "name")
            {
                throw new Exception(
                    "The URL " + uri.AbsoluteUri + " is not a recognized URN. Were expecting something like: urn:name:MyRaster.");
            }

            string id = parts[1];
            rasterInSameWorkspace(ws, id);
        }

        private void newWay(IWorkspace ws, string URL)
        {
            UtilCS.Logger.log("SeismicLine does have URL field");
            // The Uri constructor throws when URL is not an absolute URI.
            Uri uri = new Uri(URL);
            if (uri.IsFile)
            {
                fileURL(uri);
                return;
            }
            // A scheme other than file or urn falls through, leaving both fields unchanged.
            if (uri.Scheme.ToLower() == "urn")
            {
                urnURL(ws, uri);
                return;
            }
        }
    }
}
