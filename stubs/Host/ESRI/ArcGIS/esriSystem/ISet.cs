/*
 * COM interface declaration for a set that gives its size through Count and is walked with Next
 * after Reset.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.esriSystem
{
   [Guid("33848E02-983B-11D1-8463-0000F875B9C6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   [ComImport]
   public interface ISet
   {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [return: MarshalAs(UnmanagedType.IUnknown)]
      object Next();

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Reset();

      [DispId(1610678278)]
      int Count
      {
         [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
         get;
      }
   }
}
