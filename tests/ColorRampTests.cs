/*
 * Drives the colour ramp controls of the seismic toolbar the way a user would, and checks the
 * shared ramp library on its own. Controls are reached from each toolbar item's window handle, and
 * input goes in by calling their protected OnKeyDown and OnMouse handlers through reflection. Most
 * tests display Line1, whose samples run from -8 to 5, so the expected slider fractions and box
 * texts are worked from that 13-unit span. The library test appends a ramp to the installed
 * ColorRamps.txt file and restores the saved text in a finally block, so later tests see the
 * original list.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.SystemUI;
using Toolbars;
using ToolbarProxy;
using Xunit;

namespace Tests
{
    /// <summary>The colour ramp controls on the active seismic, and the rules of the ramp library.</summary>
    public class ColorRampTests
    {
        /// <summary>
        /// Turns a toolbar item's hWnd back into its WinForms control; the caller casts the result
        /// to the control type it expects for that ProgID.
        /// </summary>
        static Control control(Session s, string progId)
        {
            return Control.FromHandle(new IntPtr(s.item<IToolControl>(progId).hWnd));
        }

        /// <summary>Raises a protected input event on a control, as the user's key or mouse does.</summary>
        internal static void raise(Control c, string on, EventArgs e)
        {
            // The handler is looked up by name and by the exact runtime type of e, so a
            // MouseEventArgs must go to a handler declared with MouseEventArgs, not a plain
            // EventArgs.
            c.GetType().GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        /// <summary>
        /// Sets the text and then presses Return, since the boxes act on the Enter key and not on
        /// each text change.
        /// </summary>
        static void type(Control box, string text)
        {
            box.Text = text;
            raise(box, "OnKeyDown", new KeyEventArgs(Keys.Return));
        }

        static LineLayer line(Session s)
        {
            // Displaying the Lines selection makes Line1 the active layer, which every control
            // below then edits.
            TestHost.selectAndDisplay(s, "Lines");
            return (LineLayer)s.layer("Line1");
        }

        [Fact]
        public void RampDropDownListsTheFileRampsWithPreviewsAndChoosingOneSetsTheLayersRamp()
        {
            var s = TestHost.session();
            var layer = line(s);
            var combo = (ComboBox)control(s, "Toolbars.ColorRampCombo");

            // Each drop-down item is a MyBitmap whose ToString is the ramp name and whose bitmap_
            // holds its preview strip.
            var items = combo.Items.Cast<MyBitmap>().ToList();
            Assert.Equal("Red to White to Blue", items[0].ToString());
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), items[0].bitmap_.GetPixel(0, 0).ToArgb());
            // Pixel 163 on row 7 is at the right end of the preview, so Red to White to Blue ends
            // there in pure blue.
            Assert.Equal(System.Drawing.Color.FromArgb(0, 0, 255).ToArgb(), items[0].bitmap_.GetPixel(163, 7).ToArgb());
            // Picking by name rather than by a fixed index keeps the test independent of where
            // Gray sits in the file.
            combo.SelectedIndex = items.FindIndex(i => i.ToString() == "Gray");

            Assert.Equal("Gray", layer.ColorRamp);
            // The choice also becomes the library's active ramp, not only the layer's.
            Assert.Equal("Gray", ColorRamps.getColorRampName(ColorRamps.getActiveColorRamp()));
        }

        [Fact]
        public void DraggingTheSliderAndTurningTheWheelStretchTheActiveLayer()
        {
            var s = TestHost.session();
            var layer = line(s);
            var slider = (RangeSlider)control(s, "Toolbars.ColorRampCommand");
            // Zero centring is turned off on both the layer and the command, so each thumb moves
            // alone and maps linearly onto -8..5.
            layer.ZeroCenterColorRamp = false;
            s.item<ZeroCenterCommand>("Toolbars.ZeroCenterCommand").setChecked(false);

            // samples span -8..5 over the slider's 200 pixels: pixel 199 is High, drag it to the middle
            raise(slider, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 199, 10, 0));
            raise(slider, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 99, 10, 0));
            raise(slider, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 99, 10, 0));
            // High at 99/199 of the span gives -8 + 13 × 99 / 199 ≈ -1.53, checked to one decimal.
            Assert.Equal(-8 + 13 * 99 / 199.0, layer.SampleMaxEffective, 1);
            Assert.Equal(layer.SampleMaxEffective, double.Parse(control(s, "Toolbars.MaxAmplitude").Text), 1);

            // A wheel delta of 120 at the High side moves High up, and the new maximum still
            // follows High × 13 - 8.
            raise(slider, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 50, 10, 120));
            Assert.Equal(slider.High * 13 - 8, layer.SampleMaxEffective, 1);
            Assert.True(slider.High > 99 / 199.0);
        }

        [Fact]
        public void DraggingEitherThumbWhileZeroCentredKeepsTheThumbsMirrored()
        {
            var s = TestHost.session();
            var layer = line(s);
            var slider = (RangeSlider)control(s, "Toolbars.ColorRampCommand");

            // -5..5 of the samples -8..5 puts Low at 0.1875 of the 200 pixels; drag it to 50, then past the middle
            raise(slider, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 10, 0));
            raise(slider, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 50, 10, 0));
            // With zero centring on, Low at pixel 50 puts High at the mirrored fraction 1 -
            // 50/199, and the range stays symmetric about zero.
            Assert.Equal(1 - 50 / 199.0, slider.High, 6);
            Assert.Equal(-layer.SampleMaxEffective, layer.SampleMinEffective);
            raise(slider, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 150, 10, 0));
            // Dragging Low past the middle cannot cross High: both stop at 0.5, so the minimum
            // never exceeds the maximum.
            raise(slider, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 150, 10, 0));
            Assert.Equal(0.5, slider.High, 6);
            Assert.True(layer.SampleMinEffective <= layer.SampleMaxEffective);

            // the high thumb drags both the same way
            raise(slider, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 120, 10, 0));
            raise(slider, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 149, 10, 0));
            // Pressing at pixel 120 now takes High, and moving it to 149 sets High to 149/199
            // while Low mirrors it.
            Assert.Equal(149 / 199.0, slider.High, 6);
            Assert.Equal(-layer.SampleMaxEffective, layer.SampleMinEffective);
            Assert.True(layer.SampleMaxEffective > 0);
        }

        [Fact]
        public void LowAndHighBoxesRevertBadInputClipToTheSamplesAndMirrorWhenZeroCentred()
        {
            var s = TestHost.session();
            Control low = control(s, "Toolbars.MinAmplitude"), high = control(s, "Toolbars.MaxAmplitude");
            // with the other box still empty, a typed value is reverted
            type(low, "-3");
            // Before any seismic is displayed nothing holds a range, so the typed value does not
            // stay.
            Assert.NotEqual("-3", low.Text);
            var layer = line(s);
            string before = low.Text;

            type(low, "abc");
            // Text that does not parse puts the previous value back.
            Assert.Equal(before, low.Text);
            type(low, "-3");
            // With zero centring on, -3 in Low writes its mirror into High; values are shown with
            // two integer digits and one decimal.
            Assert.Equal("03.0", high.Text);
            Assert.Equal(-3, layer.SampleMinEffective);
            Assert.Equal(3, layer.SampleMaxEffective);
            type(low, "2");
            // A positive Low under zero centring is refused and the box goes back to -03.0.
            Assert.Equal("-03.0", low.Text);
            type(high, "9");
            // 9 is above the sample maximum 5, so High clips to 5 and Low mirrors to -5.
            Assert.Equal("05.0", high.Text);
            Assert.Equal("-05.0", low.Text);

            // Clicking turns zero centring off; afterwards -20 clips to the sample minimum -8 and
            // High keeps 5.
            s.item<ICommand>("Toolbars.ZeroCenterCommand").OnClick();
            type(low, "-20");
            Assert.Equal("-08.0", low.Text);
            Assert.Equal("05.0", high.Text);
            // The command's click writes through to the layer's flag.
            Assert.False(layer.ZeroCenterColorRamp);
        }

        [Fact]
        public void ZeroCentreAndReverseAreCheckedCommandsOnTheActiveLayer()
        {
            var s = TestHost.session();
            var layer = line(s);
            var zero = s.item<ICommand>("Toolbars.ZeroCenterCommand");
            var reverse = s.item<ICommand>("Toolbars.ReverseColorRamp");

            reverse.OnClick();
            Assert.True(reverse.Checked);
            Assert.True(layer.ReverseColorRamp);
            // Reversing is held both on the layer and in the library.
            Assert.True(ColorRamps.getReverseColorRamp());

            zero.OnClick();
            Assert.False(zero.Checked);
            // the thumbs move to the linear places of -5..5 (Low at 3/13 of 199 pixels): dragging Low keeps High
            var slider = (RangeSlider)control(s, "Toolbars.ColorRampCommand");
            // Low at 3/13 of 199 is about pixel 46, so this press grabs Low; dragging it to 20
            // must leave High at 5.
            raise(slider, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 46, 10, 0));
            raise(slider, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 20, 10, 0));
            raise(slider, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 20, 10, 0));
            Assert.Equal(5, layer.SampleMaxEffective, 6);
            // A minimum of -6 makes the range lopsided; turning zero centring back on then has to
            // make it symmetric again.
            type(control(s, "Toolbars.MinAmplitude"), "-6");
            zero.OnClick();
            Assert.True(layer.ZeroCenterColorRamp);
            Assert.Equal(-layer.SampleMaxEffective, layer.SampleMinEffective);
        }

        [Fact]
        public void HistogramDialogsGetTheActiveSeismicsRange()
        {
            var s = TestHost.session();
            // With no active layer the histogram command is clicked once with nothing to show.
            STController.Instance.ActiveLayer = null;
            s.item<ICommand>("Toolbars.HistogramCommand").OnClick();
            var layer = line(s);
            double min = layer.SampleMinEffective;

            // The histogram dialogs are native, so their names are read from captured native
            // standard error.
            string err = TestHost.nativeStderr(() => s.item<ICommand>("Toolbars.HistogramCommand").OnClick());
            TestHost.selectAndDisplay(s, "Cubes");
            // With Cube1 displayed the same command picks the cube dialog instead of the line one.
            err += TestHost.nativeStderr(() => s.item<ICommand>("Toolbars.HistogramCommand").OnClick());

            Assert.Contains("showLineHistogramDialog", err);
            Assert.Contains("showCubeHistogramDialog", err);
            // Opening the dialogs leaves the line's range and validity untouched.
            Assert.Equal(min, layer.SampleMinEffective);
            Assert.True(layer.Valid);
        }

        [Fact]
        public void RampLibraryInterpolatesEvenlyKnowsItsNamesAndReloadsItsFile()
        {
            TestHost.start();
            int rwb = ColorRamps.getColorRampIndexFromName("Red to White to Blue");
            var table = new int[5];
            // Asks for five evenly spaced colours of the ramp; entries 0, 2 and 4 land on its red,
            // white and blue stops.
            ColorRamps.getColorRampTable(rwb, table);
            var rgb = table.Select(c => { byte r = 0, g = 0, b = 0, a = 0; ColorRamps.Color_int2rgba(c, ref r, ref g, ref b, ref a); return new[] { r, g, b, a }; }).ToList();

            Assert.Equal(new byte[] { 255, 0, 0, 255 }, rgb[0]);
            // Entry 1 lies halfway from red to white: green and blue are (0 + 255) / 2 = 127.5,
            // which comes out as 128.
            Assert.Equal(new byte[] { 255, 128, 128, 255 }, rgb[1]);
            Assert.Equal(new byte[] { 255, 255, 255, 255 }, rgb[2]);
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, rgb[4]);
            // An unknown name gives -1 rather than a default index.
            Assert.Equal(-1, ColorRamps.getColorRampIndexFromName("No Such Ramp"));

            string file = Path.Combine(Path.GetDirectoryName(typeof(ColorRamps).Assembly.Location), "ColorRamps.txt");
            string saved = File.ReadAllText(file);
            try
            {
                // A line holds a name and then semicolon-separated r,g,b colour stops; appended
                // last, the new ramp takes the last index.
                File.AppendAllText(file, "Test Ramp;1,2,3;4,5,6\n");
                ColorRamps.reloadSystemColorRamps();
                int i = ColorRamps.getColorRampIndexFromName("Test Ramp");
                Assert.Equal("Test Ramp", ColorRamps.getColorRampName(i));
                Assert.Equal(i + 1, ColorRamps.numColorRamps());
            }
            finally
            {
                // The file is put back and reloaded even when an assertion fails, so other tests
                // see the original ramps.
                File.WriteAllText(file, saved);
                ColorRamps.reloadSystemColorRamps();
            }
        }
    }
}
