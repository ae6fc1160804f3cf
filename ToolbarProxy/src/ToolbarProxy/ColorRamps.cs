/*
 * Wraps a native color-ramp library as static methods through P/Invoke, so the ramp list, the
 * active ramp, its reverse flag and its stretch limits are all held in the native library and kept
 * between calls. Names come back through preallocated StringBuilder buffers, and a name going in
 * is sent as a char array with a terminator. Ramp tables come back as packed ints, and
 * getColorRampList turns each one into a Color with the native int-to-RGBA call.
 */
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using UtilCS;

namespace ToolbarProxy
{
  public class ColorRamps
  {
    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern int Color_rgba2int(byte r, byte g, byte b, byte a);

    /// <summary>
    /// Splits one packed table entry into its four channels through the ref bytes, and
    /// getColorRampList relies on it for each entry, which is why it is public.
    /// </summary>
    [DllImport("Cyvelio.ColorRamps.dll")]
    public static extern void Color_int2rgba(int i, ref byte r, ref byte g, ref byte b, ref byte a);

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern int ColorRamps_numColorRamps();

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern void ColorRamps_getColorRampName(int i, int max_chars, [In, Out] StringBuilder name);

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern void ColorRamps_getDefaultColorRampName(int max_chars, [In, Out] StringBuilder name);

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern int ColorRamps_getColorRampIndexFromName([In] char[] name);

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern void ColorRamps_getColorRampTable(int i, int n, [In, Out] int[] table);

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern void ColorRamps_reloadSystemColorRamps();

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern int ColorRamps_getActiveColorRamp();

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern void ColorRamps_setActiveColorRamp(int i);

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern bool ColorRamps_getReverseColorRamp();

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern void ColorRamps_setReverseColorRamp(bool b);

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern double ColorRamps_getColorRampStretchLow();

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern void ColorRamps_setColorRampStretchLow(double d);

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern double ColorRamps_getColorRampStretchHigh();

    [DllImport("Cyvelio.ColorRamps.dll")]
    private static extern void ColorRamps_setColorRampStretchHigh(double d);

    public static int numColorRamps()
    {
      return ColorRamps_numColorRamps();
    }

    public static string getColorRampName(int i)
    {
      // The buffer is preallocated for 1000 characters, and its capacity is passed as max_chars to
      // bound what the native side writes into it.
      StringBuilder name = new StringBuilder(1000);
      ColorRamps_getColorRampName(i, name.Capacity, name);
      return name.ToString();
    }

    public static string getDefaultColorRampName()
    {
      StringBuilder name = new StringBuilder(1000);
      ColorRamps_getDefaultColorRampName(name.Capacity, name);
      return name.ToString();
    }

    public static int getColorRampIndexFromName(string sname)
    {
      // The native side receives only a char array with no length, so a terminator is appended to
      // mark the end of the name; for example "Rainbow" goes out as eight chars.
      sname += '\0';
      return ColorRamps_getColorRampIndexFromName(sname.ToCharArray());
    }

    public static void getColorRampTable(int i, int[] table)
    {
      // The array's length is sent as the entry count, so the caller picks how many colors are
      // sampled by how it sizes the array, and the native code fills it in place.
      ColorRamps_getColorRampTable(i, table.Length, table);
    }

    /// <summary>
    /// Appends n colors of ramp j to the list without clearing it, so entries pile up if the same
    /// list is passed twice; with n of zero nothing is added.
    /// </summary>
    public static void getColorRampList(int j, int n, ref List<Color> list)
    {
      Logger.log("Entered ColorRamps.getColorRampList()");
      int[] table = new int[n];
      ColorRamps.getColorRampTable(j, table);

      for (int i = 0; i < n; ++i)
      {
        int c = table[i];

        byte r = 0;
        byte g = 0;
        byte b = 0;
        byte a = 0;

        ColorRamps.Color_int2rgba(c, ref r, ref g, ref b, ref a);
        // Color.FromArgb takes alpha first, so the channels are reordered from the native r, g, b,
        // a order.
        list.Add(Color.FromArgb(a,r,g,b));
      }
      Logger.log("Leaving ColorRamps.getColorRampList()");
    }

    public static void reloadSystemColorRamps()
    {
      ColorRamps_reloadSystemColorRamps();
    }

    public static int getActiveColorRamp()
    {
      return ColorRamps_getActiveColorRamp();
    }

    /// <summary>
    /// Like the other setters below, this only forwards to the native library, which keeps the
    /// value for the matching getter; no range checks are done here.
    /// </summary>
    public static void setActiveColorRamp(int i)
    {
      ColorRamps_setActiveColorRamp(i);
    }

    public static bool getReverseColorRamp()
    {
      return ColorRamps_getReverseColorRamp();
    }

    public static void setReverseColorRamp(bool b)
    {
      ColorRamps_setReverseColorRamp(b);
    }

    public static double getColorRampStretchLow()
    {
      return ColorRamps_getColorRampStretchLow();
    }

    public static void setColorRampStretchLow(double d)
    {
      ColorRamps_setColorRampStretchLow(d);
    }

    public static double getColorRampStretchHigh()
    {
      return ColorRamps_getColorRampStretchHigh();
    }

    public static void setColorRampStretchHigh(double d)
    {
      ColorRamps_setColorRampStretchHigh(d);
    }
  }
}
