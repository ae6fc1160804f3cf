/*
 * COM interface that reads vertical exaggeration, vertical domain and depth conversion velocity
 * through out parameters and sets each one through an In parameter.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LandeRex
{
   [ComImport]
   [Guid("809E35D7-C7AB-4936-A026-18E082868B49")]
   public interface ICyvelio3DExtension
   {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(1)]
      void get_vertical_exaggeration(out double zs);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(2)]
      void set_vertical_exaggeration([In] double zs);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(3)]
      void get_vertical_domain(out int vd);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(4)]
      void set_vertical_domain([In] int vd);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(5)]
      void get_depth_conversion_velocity(out double v);

      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [DispId(6)]
      void set_depth_conversion_velocity([In] double v);
   }
}
