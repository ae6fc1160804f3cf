using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.Carto
{
    /// <summary>
    /// Embedded interop type; the Guid must match the COM interface exactly, and member order fixes
    /// the vtable slots, so never reorder or insert members.
    /// </summary>
    [Guid("BB6A78CA-9C28-4F75-899F-DFF65174082C")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ILayerExtensions
    {
        [DispId(1610678272)]
        int ExtensionCount { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddExtension([MarshalAs(UnmanagedType.IUnknown), In] object ext);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveExtension([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object get_Extension([In] int Index);
    }
}
