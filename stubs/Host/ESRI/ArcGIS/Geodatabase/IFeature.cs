using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geometry;
using stdole;

namespace ESRI.ArcGIS.Geodatabase
{
    /// <summary>
    /// Local copy of the COM interface matched by Guid; members are declared in vtable order, so
    /// adding or moving one shifts every later slot.
    /// </summary>
    [ComImport, Guid("D4803EE9-79F4-11D0-97FC-0080C7F79481"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFeature : IObject
    {
        // Field values cross as VARIANT, so a boxed .NET primitive, string or null maps to a
        // variant value. The indexed form feature.Value[i] is HostIndexing's.
        [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)]
        object get_Value([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void set_Value([In] int Index, [In] [MarshalAs(UnmanagedType.Struct)] object Value);

        [DispId(1610874881)]
        IGeometry Shape
        {
            [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get;
            [MethodImpl(MethodImplOptions.InternalCall)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set;
        }
    }
}
