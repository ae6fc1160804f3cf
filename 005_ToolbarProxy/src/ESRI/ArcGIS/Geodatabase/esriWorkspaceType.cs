using System;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// The TypeIdentifier scope and name let this enum unify with the same enum from other interop
    /// assemblies.
    /// </summary>
    [Guid("05597973-048F-11D2-AA97-00C04FA33A15")]
    [TypeIdentifier("0475BDB1-E5B2-4CA2-9127-B4B1683E70C2", "ESRI.ArcGIS.Geodatabase.esriWorkspaceType")]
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
