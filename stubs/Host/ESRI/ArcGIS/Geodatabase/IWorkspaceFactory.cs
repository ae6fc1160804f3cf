using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Only four members here; the ArcObjects IWorkspaceFactory also has Create, Copy and Move,
    /// among others.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("F173FC16-D63A-11D1-AA81-00C04FA33A15")]
    public interface IWorkspaceFactory
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IWorkspace Open([In][MarshalAs(UnmanagedType.Interface)] IPropertySet ConnectionProperties, [In] int hWnd);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IWorkspace OpenFromFile([In][MarshalAs(UnmanagedType.BStr)] string fileName, [In] int hWnd);
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsWorkspace([In][MarshalAs(UnmanagedType.BStr)] string fileName);
        [DispId(1610678281)]
        esriWorkspaceType WorkspaceType { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
