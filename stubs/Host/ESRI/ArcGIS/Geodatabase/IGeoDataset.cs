using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;
using stdole;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Embedded interop type identified by Guid; only the first two vtable slots are declared, in
    /// their native order.
    /// </summary>
    [ComImport, Guid("34C20004-4D3C-11D0-92D8-00805F7C28B0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGeoDataset
    {
        [DispId(1610678272)]
        ISpatialReference SpatialReference { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(1610678273)]
        IEnvelope Extent { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
