using System;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// The host's workspace kinds, as the parts store them in saved layers.
    /// </summary>
    [Guid("05597973-048F-11D2-AA97-00C04FA33A15")]
    public enum esriWorkspaceType
    {
        /// <summary>
        /// Values are fixed by the COM type library and must not change.
        /// </summary>
        esriFileSystemWorkspace = 0,
        esriLocalDatabaseWorkspace = 1,
        esriRemoteDatabaseWorkspace = 2
    }
}
