/*
 * Keeps a color ramp's amplitude stretch in step across two amplitude text boxes, a range slider,
 * a ramp combo, a reverse toggle, a zero-center command and the active seismic layer, and defines
 * the ArcMap commands that feed it. ColorRampController is a lazily created singleton. Text box
 * edits are validated against the other box and the layer's SampleMin/SampleMax, then placed on
 * the slider. Slider moves are mapped back to amplitudes. updateActiveLayerFromGui pushes the
 * result into ColorRamps and the selected seismic layers, and updateGuiFromActiveLayer runs the
 * reverse direction. Every GUI field of the controller is dereferenced without null checks, so all
 * of them must be assigned (MaxAmplitude.OnCreate supplies the max box) before any update path
 * runs. oldMin_/oldMax_ hold the last applied range and are the targets used when a typed value is
 * reverted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;


using UtilCS;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using System.Diagnostics;
using ToolbarProxy;

using LandeRex;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.DataSourcesRaster;

namespace Toolbars
{
    //=========================================================================
    public class ColorRampController
    {
        /// <summary>
        /// Created on the first call to instance(). HistogramCommand and MaxAmplitude reach the
        /// controller only through it, so they share the same text boxes and slider.
        /// </summary>
        private static ColorRampController instance_;
        protected TextBox minAmplitude_;

        //=========================================================================
        public static ColorRampController instance()
        {
            // The first call builds the controller with every GUI field null. Each later call
            // returns that same object.
            if(instance_ == null)
            {
                instance_ = new ColorRampController();
            }
            return instance_;
        }

        //=========================================================================
        private double oldMin_;

        /// <summary>
        /// Setter only. Each assignment adds another KeyDown and LostFocus handler, so assigning
        /// the same box twice makes every Enter or focus loss validate twice.
        /// </summary>
        public TextBox MinAmplitude
        {
            set
            {
                minAmplitude_ = value;
                minAmplitude_.KeyDown += new KeyEventHandler(minAmplitude__KeyDown);
                minAmplitude_.LostFocus += new EventHandler(minAmplitude__LostFocus);
            }
        }

        //-------------------------------------------------------------------------
        private void updateMinAmplitudeFromGui()
        {
            // Validates the typed min, clamps it to the sample range or mirrors it into the max
            // box, then refreshes the slider and the layers. Any rejection restores oldMin_ and
            // returns before the slider or the layers are touched.
            TextBox tb = minAmplitude_;
            Logger.log("ColorRampController.MinAmplitude", tb.Text);
            double new_min;
            double max;
            double abs, seismicSampleMin, seismicSampleMax;

            // If typed in number is not double or is bigger than max,
            // or the max box holds no number, revert to previous min
            double typed;
            // A min is accepted only if it parses, the max box also parses, and min <= max. For
            // example, typing 5 while the max box shows "03.0" reverts the box, and so does any
            // text while the max box is empty.
            bool valid = double.TryParse(tb.Text, out typed);
            if (!double.TryParse(maxAmplitude_.Text, out max)) valid = false;
            if (!valid || typed > max)
            {
                Logger.log("Typed in invalid min, reverting to old min");
                // oldMin_ is the min last applied by updateActiveLayerFromGui or
                // updateGuiFromActiveLayer. Before either has run it is the default 0.0, shown as
                // "00.0".
                minAmplitude_.Text = string.Format("{0:00.0}", oldMin_);
                return;
            }

            new_min = typed;

            // Get actual sample range from the active seismic file.
            abs = 0.0; // min abs of seismicSampleMin and seismicSampleMax
            seismicSampleMin = 0.0;
            seismicSampleMax = 0.0;
            // Both values stay 0.0 when there is no active layer or its workspace is not a feature
            // workspace.
            getSampleRangeFromActiveSeismicFeatureClass(out seismicSampleMin, out seismicSampleMax);

            // If ZeroCenterColorRamp is checked, update the max
            // textbox with the negative of min if necessary.
            if (isZeroCentered())
            {
                // The smaller magnitude is used so the mirrored range fits inside both sample
                // bounds. With SampleMin -80 and SampleMax 50, abs is 50. With no active layer abs
                // is 0, so every negative min collapses to zero.
                abs = Math.Min(Math.Abs(seismicSampleMin), Math.Abs(seismicSampleMax));

                // If new_min < -abs, set the min, and max back to abs.
                if (new_min < -abs)
                {
                    // Continuing the example above, a typed -70 becomes -50. The mirroring below
                    // then sets the max box to "50.0".
                    new_min = -abs;
                    minAmplitude_.Text = string.Format("{0:00.0}", new_min);
                }

                // If new_min > 0, this is invalid because we must-zero center.
                // Revert to old min.
                if (new_min > 0.0)
                {
                    // A positive min cannot be mirrored into a larger max, so the value is
                    // rejected rather than clamped.
                    Logger.log("Typed in min > 0.0, reverting to old min");
                    minAmplitude_.Text = string.Format("{0:00.0}", oldMin_);
                    return;
                }

                // Update the other text box so the ColorRamp is symetric with regard to zero.
                max = (-1.0) * new_min;
                // The min is mirrored into the max box, so a min of -20 writes "20.0" there.
                maxAmplitude_.Text = string.Format("{0:00.0}", max);
            }
            else
            {
                // It is not zero centered.  Check the bounds of the
                // seismic file to make sure they aren't exceeded.
                if (new_min < seismicSampleMin)
                {
                    // Only the text is clamped. The slider and layer updates below read the text
                    // box, so they see the clamped value. There is no upper-bound check here other
                    // than the min <= max test above.
                    minAmplitude_.Text = string.Format("{0:00.0}", seismicSampleMin);
                }
            }

            // The slider update reads the text boxes just written. The layer update then records
            // the final texts as oldMin_/oldMax_ for the next revert.
            updateRangeSlidersFromTextBoxes();
            updateActiveLayerFromGui();
        }
        /// <summary>
        /// Losing focus and pressing Enter both validate. Pressing Enter and then leaving the box
        /// runs the same update twice on the same text.
        /// </summary>
        void minAmplitude__LostFocus(object sender, EventArgs e)
        {
            updateMinAmplitudeFromGui();
        }
        void minAmplitude__KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                updateMinAmplitudeFromGui();
            }
        }

        /// <summary>
        /// Used by the reverse, combo, text box and layer-sync paths without null checks.
        /// </summary>
        protected RangeSlider rangeSlider_;
        public RangeSlider RangeSlider
        {
            get { return rangeSlider_; }
            set { rangeSlider_ = value; }
        }

        //-------------------------------------------------------------------------
        protected TextBox maxAmplitude_;
        /// <summary>
        /// Assigned from MaxAmplitude.OnCreate with that command's text box. As with MinAmplitude,
        /// every assignment adds another pair of handlers.
        /// </summary>
        public TextBox MaxAmplitude
        {
            set
            {
                maxAmplitude_ = value;
                maxAmplitude_.KeyDown += new KeyEventHandler(maxAmplitude__KeyDown);
                maxAmplitude_.LostFocus += new EventHandler(maxAmplitude__LostFocus);
            }
        }

        void maxAmplitude__LostFocus(object sender, EventArgs e)
        {
            updateMaxAmplitudeFromGui();
        }
        /// <summary>
        /// Mirror of updateMinAmplitudeFromGui for the high end. It rejects unparsable text, an
        /// unparsable min box, or a max below the min, and restores oldMax_ in each case.
        /// </summary>
        private void updateMaxAmplitudeFromGui()
        {
            TextBox tb = maxAmplitude_;
            Logger.log("ColorRampController.MaxAmplitude", tb.Text);
            double min;
            double new_max;
            double abs, seismicSampleMin, seismicSampleMax;

            // If typed in number is not double or is less than min,
            // or the min box holds no number, revert to previous max
            double typed;
            bool valid = double.TryParse(tb.Text, out typed);
            if (!double.TryParse(minAmplitude_.Text, out min)) valid = false;
            // Equality is accepted, so min 10 with max 10 passes. A max of 9 with that min is
            // reverted.
            if (!valid || min > typed)
            {
                Logger.log("Typed in invalid max, reverting to old max");
                maxAmplitude_.Text = string.Format("{0:00.0}", oldMax_);
                return;
            }

            new_max = typed;

            // Get actual sample range from the active seismic file.
            abs = 0.0;
            seismicSampleMin = 0.0;
            seismicSampleMax = 0.0;
            getSampleRangeFromActiveSeismicFeatureClass(out seismicSampleMin, out seismicSampleMax);

            // If ZeroCenterColorRamp is checked, update the min
            // textbox with the negative of max if necessary.
            double amin;
            if (isZeroCentered())
            {
                // With SampleMin -80 and SampleMax 50, abs is 50, so a typed 70 is cut to 50 and
                // the min box becomes "-50.0".
                abs = Math.Min(Math.Abs(seismicSampleMin), Math.Abs(seismicSampleMax));

                // If new_max > abs, set the max, and min back to abs.
                if (new_max > abs)
                {
                    new_max = abs;
                    maxAmplitude_.Text = string.Format("{0:00.0}", new_max);
                }

                // If new_max < 0, this is invalid because we must-zero center.
                // Revert to old max.
                if (new_max < 0.0)
                {
                    // A negative max cannot be mirrored into a smaller min, so the value is
                    // rejected.
                    Logger.log("Typed in max < 0.0, reverting to old max");
                    maxAmplitude_.Text = string.Format("{0:00.0}", oldMax_);
                    return;
                }

                // Update the other text box so the ColorRamp is symetric with regard to zero.
                amin = (-1.0) * new_max;
                // The max is mirrored into the min box, so a max of 20 writes "-20.0".
                minAmplitude_.Text = string.Format("{0:00.0}", amin);
            }
            else
            {
                // It is not zero centered.  Check the bounds of the
                // seismic file to make sure they aren't exceeded.
                if (new_max > seismicSampleMax)
                {
                    // Only the text is clamped down to SampleMax. The following updates read the
                    // box, so they use the clamped value.
                    maxAmplitude_.Text = string.Format("{0:00.0}", seismicSampleMax);
                }
            }

            updateRangeSlidersFromTextBoxes();
            updateActiveLayerFromGui();
        }
        void maxAmplitude__KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                updateMaxAmplitudeFromGui();
            }
        }
        //-------------------------------------------------------------------------
        protected ColorRampCombo colorRampCombo_;
        /// <summary>
        /// Combo whose currentColorRamp() index supplies the ramp name that
        /// updateActiveLayerFromGui writes to the layers.
        /// </summary>
        public ColorRampCombo ColorRampCombo
        {
            get { return colorRampCombo_; }
            set { colorRampCombo_ = value; }
        }

        /// <summary>
        /// Sets the global active ramp, stores the ramp in the layers, refreshes the table of
        /// contents, and recolors the slider. The layer update takes the ramp name from the combo's
        /// current selection rather than from i, so the combo must already show the new ramp.
        /// </summary>
        public void colorRampSelectedInComboBox(int i)
        {
            ColorRamps.setActiveColorRamp(i);  // This should not be necessary
            updateActiveLayerFromGui();
            Viewer viewer = new Viewer();
            viewer.TOCChanged();

            rangeSlider_.SetColorRamp(i);
        }

        //---------------------------------------------------------------------------
        protected ZeroCenterCommand zeroCenterCommand_;
        public ZeroCenterCommand ZeroCenterCommand
        {
            get { return zeroCenterCommand_; }
            set { zeroCenterCommand_ = value; }
        }
        
        /// <summary>
        /// The slider and ColorRamps are flipped first. updateActiveLayerFromGui then calls
        /// setReverseColorRamp again from reverseColorRamp_.Checked, so that control must already
        /// hold the new state or the earlier call is overwritten.
        /// </summary>
        public void reverseCommandGuiChecked(bool reverse)
        {
            rangeSlider_.Reverse = reverse;
            ColorRamps.setReverseColorRamp(reverse);
            updateActiveLayerFromGui();
            Viewer viewer = new Viewer();
            viewer.TOCChanged();
        }

        /// <summary>
        /// Set only for the duration of the slider update inside zeroCenterGuiChecked, so the
        /// centered mapping is used before the layer's flag has been rewritten.
        /// </summary>
        private bool isZeroCentering_ = false;
        /// <summary>
        /// Answers in this order: the forcing flag, then true when there is no active layer, then
        /// the layer's stored ZeroCenterColorRamp. It does not read the zero-center command's check
        /// state, so a new check takes effect only after updateActiveLayerFromGui stores it.
        /// </summary>
        public bool isZeroCentered()
        {
            if (isZeroCentering_)
            {
                return true;
            }

            // STController.Instance supplies the active layer that every sample-range and
            // zero-center query in this class reads.
            STControllerMx c = STController.Instance;
            if(c.ActiveLayer == null)
            {
                return true;
            }
            return c.ActiveLayer.ZeroCenterColorRamp;
        }

        public void zeroCenterGuiChecked(bool is_checked)
        {
            if (is_checked)
            {
                double amin = Convert.ToDouble(minAmplitude_.Text);
                double amax = Convert.ToDouble(maxAmplitude_.Text);

                double abs = Math.Min(Math.Abs(amin),
                                      Math.Abs(amax));
                amin = -abs;
                amax = abs;

                minAmplitude_.Text = string.Format("{0:00.0}", amin);
                maxAmplitude_.Text = string.Format("{0:00.0}", amax);

                // Forcing the flag makes updateRangeSlidersFromTextBoxes use the centered mapping
                // even though the layer may still say it is not centered. The flag is cleared
                // straight after so later queries read the layer.
                isZeroCentering_ = true;
                updateRangeSlidersFromTextBoxes();
                isZeroCentering_ = false;
            }
            // Runs whether the box is checked or unchecked, so unchecking keeps the current values,
            // stores the flag and places the thumbs for the linear mapping.
            updateActiveLayerFromGui();
            // With a layer present, the flag just written to it now decides which mapping places
            // the thumbs. Without a layer, the positions set earlier, if any, are kept.
            if (STController.Instance.ActiveLayer != null) updateRangeSlidersFromTextBoxes();
        }

        //---------------------------------------------------------------------------
        private ReverseColorRamp reverseColorRamp_;
        /// <summary>
        /// Toggle whose Checked state updateActiveLayerFromGui reads and updateGuiFromActiveLayer
        /// sets through setChecked.
        /// </summary>
        public ReverseColorRamp ReverseColorRamp 
        { 
            get { return reverseColorRamp_; }
            set { reverseColorRamp_ = value; }
        }

        /// <summary>
        /// Max counterpart of oldMin_. It is updated at the same two places and restored when a
        /// typed max is rejected.
        /// </summary>
        private double oldMax_;

        //---------------------------------------------------------------------------
        public void getSampleRangeFromActiveSeismicFeatureClass(out double min, out double max)
        {
            // The result defaults to 0.0 for both when there is no active layer or no feature
            // workspace. Otherwise it opens the layer's feature class by name on every call and
            // reads the SampleMin and SampleMax fields of the feature with the layer's OID, so
            // every validation and slider update does a geodatabase read.
            min = max = 0.0;
            STControllerMx c = STController.Instance;
            if (c.ActiveLayer == null) { return; }

            IFeatureWorkspace fws = c.ActiveLayer.Workspace as IFeatureWorkspace;
            if (fws != null)
            {
                IFeatureClass fc = fws.OpenFeatureClass(c.ActiveLayer.FeatureClassName);
                IFeature feature = fc.GetFeature(c.ActiveLayer.OID);
                // Both field names must exist in the feature class for the reads below to succeed.
                int sampleMinIdx = fc.FindField("SampleMin");
                int sampleMaxIdx = fc.FindField("SampleMax");
                min = Convert.ToDouble(feature.get_Value(sampleMinIdx));
                max = Convert.ToDouble(feature.get_Value(sampleMaxIdx));
            }
        }

        //-------------------------------------------------------------------------
        public bool canZeroCenterActiveSeismic()
        {
            double sampleMin, sampleMax;
            getSampleRangeFromActiveSeismicFeatureClass(out sampleMin, out sampleMax);
            // Strictly straddling zero is required. A range of 0 to 100 gives false, and so does
            // no active layer (0 and 0), even though isZeroCentered reports true in that case.
            return (sampleMin < 0.0) && (0.0 < sampleMax);
        }

        //-------------------------------------------------------------------------
        public void rangeSlidersMoved(double nmin, double nmax)
        {
            // Turns normalized thumb positions into amplitudes and pushes them to the layers. The
            // positions are read as fractions of the sample range, 0 at SampleMin and 1 at
            // SampleMax.
            Logger.log("Entered rangeSlidersMoved()");
            double sampleMin, sampleMax;
            getSampleRangeFromActiveSeismicFeatureClass(out sampleMin, out sampleMax);
            Logger.log("SampleMin", sampleMin);
            Logger.log("SampleMax", sampleMax);
            double new_min = sampleMin;
            double new_max = sampleMax;

            if (isZeroCentered())
            {
                // In centered mode only nmin is used and the max is its mirror. With SampleMin
                // -80: nmin 0 gives -80/80, nmin 0.25 gives -40/40, and nmin 0.5 gives 0/0. The
                // mirror is based on SampleMin alone, so it can exceed SampleMax.
                double t = 2.0 * nmin;
                new_min = (1.0 - t) * sampleMin;
                new_max = -new_min;
            }
            else
            {
                // Linear mapping: SampleMin 0, SampleMax 200, nmin 0.1 and nmax 0.9 give 20 and
                // 180.
                new_min = sampleMin + nmin * (sampleMax - sampleMin);
                new_max = sampleMin + nmax * (sampleMax - sampleMin);
            }

            minAmplitude_.Text = string.Format("{0:00.0}", new_min);
            maxAmplitude_.Text = string.Format("{0:00.0}", new_max);

            // The slider is not repositioned here because it is the source of these values. Only
            // the boxes, ColorRamps and the layers are updated.
            updateActiveLayerFromGui();

            Logger.log("Leaving rangeSlidersMoved()");
        }
        
        //-------------------------------------------------------------------------
        public void updateRangeSlidersFromTextBoxes()
        {
            // Inverse of rangeSlidersMoved. It reads the boxes, clamps them into the sample range,
            // and converts them to 0..1 thumb positions.
            Logger.log("Entered updateRangeSlidersFromTextBoxes()");
            double sampleMin, sampleMax;
            getSampleRangeFromActiveSeismicFeatureClass(out sampleMin, out sampleMax);
            double amin = Convert.ToDouble(minAmplitude_.Text);
            double amax = Convert.ToDouble(maxAmplitude_.Text);
            // Sometimes SampleMax and SampleMin are wrong when mixing the slices from a SEGY file with other types of slices.
            amin = Math.Max(amin, sampleMin);
            amax = Math.Min(amax, sampleMax);

            double nmin = 0.0;
            double nmax = 0.0;
            if (isZeroCentered() && sampleMin < 0.0)
            {
                // The centered branch needs SampleMin < 0 because it divides by SampleMin. With
                // SampleMin -80 and amin -40, nmin is 0.5*(-40)/(-80) = 0.25 and nmax is 0.75,
                // which matches rangeSlidersMoved.
                nmin = 0.5 * (sampleMin - amin) / sampleMin;
                nmax = 1.0 - nmin;
            }
            else
            {
                // SampleMin 0, SampleMax 200, amin 20 and amax 180 give 0.1 and 0.9. When the
                // range is empty (both 0.0, as with no active layer), double division yields NaN
                // or an infinity rather than an exception.
                nmin = (amin - sampleMin) / (sampleMax - sampleMin);
                nmax = (amax - sampleMin) / (sampleMax - sampleMin);
            }           
            Logger.log("nmin", nmin);
            Logger.log("nmax", nmax);
            rangeSlider_.setRangeSliderPositions(nmin, nmax);

            Logger.log("Leaving updateRangeSlidersFromTextBoxes()");
        }

        //-------------------------------------------------------------------------
        public void updateActiveLayerFromGui()
        {
            // Reads every control, records the range as oldMin_/oldMax_, and sets the global
            // ColorRamps state. If there is an active layer, it then writes the range, flags and
            // ramp name into it or its sibling slices. The global part runs even without an active
            // layer.
            Logger.log("Entered updateActiveLayerFromGui()");
            // Get the values from the GUI.
            double effectiveSampleMin = Convert.ToDouble(minAmplitude_.Text);
            double effectiveSampleMax = Convert.ToDouble(maxAmplitude_.Text);
            oldMin_ = effectiveSampleMin;
            oldMax_ = effectiveSampleMax;
            bool reverse_color_ramp = reverseColorRamp_.Checked;
            bool zero_centered = zeroCenterCommand_.Checked;
            string colorRamp = ColorRamps.getColorRampName(colorRampCombo_.currentColorRamp());

            ColorRamps.setReverseColorRamp(reverse_color_ramp);
            ColorRamps.setColorRampStretchLow(effectiveSampleMin);
            ColorRamps.setColorRampStretchHigh(effectiveSampleMax);
            Logger.log("colorRamp", colorRamp);

            // Also store the values in the layer.
            STControllerMx c = STController.Instance;
            if (c.ActiveLayer == null)
            {
                return;
            }

            // Where ActiveLayer is a SliceLayer, all other selected SliceLayers should also be set (TTP 906).
            List<ISeismicLayer> seismicLayerList = new List<ISeismicLayer>();
            // For a slice, every slice returned by Util.addBelowGroup under its parent composite
            // layer receives the settings. If no parent is found the list stays empty and no layer
            // is written.
            if (c.ActiveLayer is ISliceLayer)
            {
                ICompositeLayer parentCompositeLayer = UtilGSX.findParent(c.ActiveLayer as ISliceLayer);
                if (parentCompositeLayer != null)
                {
                    List<ISliceLayer> sl = new List<ISliceLayer>();
                    Util.addBelowGroup(parentCompositeLayer, ref sl);
                    foreach (ISliceLayer iSliceLayer in sl)
                    {
                        ISeismicLayer iSeismicLayer = iSliceLayer as ISeismicLayer;
                        seismicLayerList.Add(iSeismicLayer);
                    }
                }
            }
            else
            {
                seismicLayerList.Add(c.ActiveLayer);
            }

            // A single Viewer instance carries the stretch-change notice for every layer in the
            // list.
            Viewer viewer = new Viewer();
            foreach (ISeismicLayer isl in seismicLayerList)
            {
                // Set actual filter values and cube colorramp properties
                // in the currently selected cube.
                isl.SampleMinEffective = effectiveSampleMin;
                isl.SampleMaxEffective = effectiveSampleMax;
                isl.ReverseColorRamp = reverse_color_ramp;
                isl.ZeroCenterColorRamp = zero_centered;
                isl.ColorRamp = colorRamp;

                // Mark the cube as Modified
                ILayerIdentificationExtClass extension = UtilGSX.getLayerIdentificationExtClass(isl as ILayerExtensions);
                // Layers without the identification extension still get their properties written,
                // but they are not marked Modified and the viewer is not told about them.
                if (extension != null)
                {
                    extension.Modified = true;
                    int id = extension.ID;
                    viewer.colorRampStretchChanged(id, effectiveSampleMin, effectiveSampleMax);
                }
            }

            Logger.log("Leaving updateActiveLayerFromGui()");
        }

        //----------------------------------------------------------------------------
        public void updateGuiFromActiveLayer(ISeismicLayer sl)
        {
            // Copies a layer's stored stretch, ramp and flags into ColorRamps and every control,
            // and records them as the revert values. It does not write back to the layers.
            // HistogramCommand calls updateActiveLayerFromGui afterwards for that.
            Logger.log("Entered updateGuiFromActiveLayer()");
            Logger.log("SampleMinEffective", sl.SampleMinEffective);
            Logger.log("SampleMaxEffective", sl.SampleMaxEffective);
            Logger.log("ReverseColorRamp", sl.ReverseColorRamp);
            Logger.log("ZeroCenterColorRamp", sl.ZeroCenterColorRamp);
            double effectiveSampleMin = sl.SampleMinEffective;
            double effectiveSampleMax = sl.SampleMaxEffective;

            // Set stretch and min-max in MX.
            ColorRamps.setColorRampStretchLow(effectiveSampleMin);
            ColorRamps.setColorRampStretchHigh(effectiveSampleMax);

            oldMin_ = effectiveSampleMin;
            oldMax_ = effectiveSampleMax;

            // The layer's ramp becomes the active ramp, shown by the slider and the combo.
            string colorRamp = sl.ColorRamp;
            // The layer stores the ramp by name, and the index found from it drives both the
            // global active ramp and the combo.
            int defaultColorMapIndex = ColorRamps.getColorRampIndexFromName(colorRamp);
            ColorRamps.setActiveColorRamp(defaultColorMapIndex); // This is hack because must differentiate ToolbarProxy from Mx.

            minAmplitude_.Text = string.Format("{0:00.0}", effectiveSampleMin);
            maxAmplitude_.Text = string.Format("{0:00.0}", effectiveSampleMax);
            rangeSlider_.ColorMap = colorRamp;
            rangeSlider_.Reverse = sl.ReverseColorRamp;
            // This must follow the text assignments above because it reads the boxes. The
            // zero-center choice and sample range it uses come from the controller's active layer,
            // not from sl.
            updateRangeSlidersFromTextBoxes();
            reverseColorRamp_.setChecked(sl.ReverseColorRamp);
            colorRampCombo_.setColorRamp(defaultColorMapIndex);
            zeroCenterCommand_.setChecked(sl.ZeroCenterColorRamp);
            Logger.log("Leaving updateGuiFromActiveLayer()");
        }
    }

    //=========================================================================
    /// <summary>
    /// Summary description for CommandMenu.
    /// </summary>
    [Guid("96d3883c-d0a2-4fa4-803f-83c67bc2c574")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.CommandMenu")]
    public sealed class CommandMenu : BaseMenu
    {
        #region COM Registration Function(s)
        /// <summary>
        /// The registration pair runs during COM registration and unregistration of the assembly,
        /// as for each command below.
        /// </summary>
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Registration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Unregistration(registerType);
        }
        #endregion

        /// <summary>
        /// Builds the menu as a separator followed by two commands referenced by ProgId.
        /// "Toolbars.FlipCamera" matches the ProgId declared on FlipCamera below.
        /// </summary>
        public CommandMenu()
        {
            BeginGroup(); //Separator
            AddItem("Toolbars.ZoomToSeismic");
            AddItem("Toolbars.FlipCamera");
        }

        /// <summary>
        /// The caption is the label ArcMap shows. Name is the menu's internal identifier.
        /// </summary>
        public override string Caption
        {
            get { return "Commands"; }
        }
        public override string Name
        {
            get { return "CommandMenu"; }
        }
    }
    //=========================================================
    [Guid("8562DC36-BD3E-4CD7-BA7D-D8CC6278A94B")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.Cooler")]
    public sealed class Cooler : BaseCommand
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Registration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Unregistration(registerType);
        }

        #endregion

        /// <summary>
        /// Every caption field shares the one string, which also names the Shift+F5 shortcut. No
        /// bitmap is set.
        /// </summary>
        public Cooler()
        {
            m_category = "Cyvelio";
            m_caption = m_message = m_toolTip = "Cooler (Decreased Saturation) Color Ramp (Shift+F5)";
            m_name = "Toolbars.Cooler";
            m_bitmap = null;
        }

        /// <summary>
        /// The hook is ignored, so no application reference is kept.
        /// </summary>
        public override void OnCreate(object hook)
        {
        }

        /// <summary>
        /// Clicking only writes a log entry. No ramp or saturation is changed here.
        /// </summary>
        public override void OnClick()
        {
            Logger.log("Cooler.OnClick()");
        }
    }
    //=========================================================
    [Guid("9399597C-A420-4666-B44E-F95CD695CB8E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.FlipCamera")]
    public sealed class FlipCamera : BaseCommand
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Registration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            UtilCS.ArcGISCategory.Unregistration(registerType);
        }

        #endregion

        //==========================================================================
        public FlipCamera()
        {
            // The bitmap comes from the embedded resource "RotateCamera.bmp". Unlike the guarded
            // loads in HistogramCommand and MaxAmplitude, a failed lookup propagates out of this
            // constructor.
            m_category = "Cyvelio";
            m_caption = m_toolTip = "Flip Camera";
            m_message = "Rotate camera 180 degrees around active seismic.";
            m_name = "Toolbars.FlipCamera";
            string bitmapResourceName = "RotateCamera.bmp";
            m_bitmap = new Bitmap(GetType(), bitmapResourceName);
        }

        public override bool Enabled
        {
            get
            {
                // The command is available only under the Cyvelio licence check.
                return UtilCS.Util.isUsingCyvelioLicense();
            }
        }

        //-------------------------------------------------------------
        public override void OnCreate(object hook)
        {
        }

        //------------------------------------------------------------
        public override void OnClick()
        {
            // All camera work happens in STController.flipCamera.
            Logger.log("FlipCamera.OnClick()");
            STController.Instance.flipCamera();
        }
    }
    //=========================================================
    [Guid("fbba06d5-18a3-438a-bd29-8bdd9b8cd118")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.HistogramCommand")]
    public sealed class HistogramCommand : BaseCommand
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // Registers the class under the ArcMap command category. The doubled braces in the
            // format produce a key such as HKEY_CLASSES_ROOT\CLSID\{guid}.
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Register(string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID));
        }
        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Unregister(string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID));
        }

        #endregion
        #endregion

        /// <summary>
        /// Native dialog from CppLibrary.dll. The string is marshalled with the default ANSI
        /// setting, zerocentered is passed as 0 or 1, and OnClick treats cancel == 0 as acceptance
        /// of the returned range.
        /// </summary>
        [DllImport("CppLibrary.dll")]
        static extern void showCubeHistogramDialog(string cubePath, double minRng, double maxRng, int zerocentered,
          out double resultMinRng, out double resultMaxRng, out int cancel);

        /// <summary>
        /// The line variant also receives the histogram counts with their length n and the data min
        /// and max, because the caller computes them in managed code.
        /// </summary>
        [DllImport("CppLibrary.dll")]
        static extern void showLineHistogramDialog(string rasterName, double[] hist, int n, double min, double max, double minRng, double maxRng, int zerocentered,
            out double resultMinRng, out double resultMaxRng, out int cancel);

        //-------------------------------------------------
        private IApplication m_application;

        //--------------------------------------------------------------------------
        public HistogramCommand()
        {
            // The bitmap name is taken from the type name, giving "HistogramCommand.bmp". A load
            // failure is only traced, and the command is left without an image.
            m_category = "Cyvelio";
            m_caption = "Histogram";
            m_message = "Histogram";
            m_toolTip = "Histogram";
            m_name = "Toolbars.Histogram";
            try
            {
                string bitmapResourceName = GetType().Name + ".bmp";
                m_bitmap = new Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        //--------------------------------------------------------------------------
        public override void OnCreate(object hook)
        {
            // With a null hook the method returns before setting m_enabled. Otherwise the command
            // is enabled only when the hook is ArcMap.
            if (hook == null)
                return;

            m_application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;
        }

        // private
        private void getHistogram(IWorkspace ws, string rasterName, out double[] ha, out double min, out double max)
        {
            // Opens the named raster from the workspace, builds its default raster, and computes
            // statistics and a histogram for band 0 only. The counts are returned as a double
            // array along with the band's minimum and maximum.
            IRasterWorkspaceEx raster_ws = ws as IRasterWorkspaceEx;
            IRasterDataset raster_dataset = raster_ws.OpenRasterDataset(rasterName);
            IRaster raster = raster_dataset.CreateDefaultRaster();
            IRasterBandCollection raster_bands = raster as IRasterBandCollection;
            IRasterBand raster_band = raster_bands.Item(0);
            raster_band.ComputeStatsAndHist();
            IRasterHistogram histogram = raster_band.Histogram;
            ha = histogram.Counts as double[];
            Logger.log("ha: length" + ha.Length.ToString());
            IRasterStatistics raster_statistics = raster_band.Statistics;
            min = raster_statistics.Minimum;
            max = raster_statistics.Maximum;
            Logger.log("min=" + min.ToString());
            Logger.log("max=" + max.ToString());
        }
        
        //------------------------------------------------------------------------
        public override void OnClick()
        {            
            // Opens a histogram dialog for the active layer's range and stores the accepted range
            // on the layer. Slices use the cube dialog with the cube path. Line layers get a
            // managed histogram first. Other layer types skip both dialogs but still go through
            // the GUI sync at the end.
            STControllerMx stc = STController.Instance;
            if(stc != null && stc.ActiveLayer != null)
            {
                ISeismicLayer sl = stc.ActiveLayer;
                
                // Safety check. Don't use IsSeismicLayer becasue it is set regardless
                // of where the ISeismicLayer is valid.
                if (sl is ISliceLayer)
                {
                    string cubePath = (sl as ISliceLayer).CubePath;
                    Logger.log("cubePath", cubePath);

                    double minRng = sl.SampleMinEffective;
                    double maxRng = sl.SampleMaxEffective;
                    // Convert.ToInt32 turns the bool into 1 or 0 for the native call.
                    int zerocentered = Convert.ToInt32(sl.ZeroCenterColorRamp);
                    double resultMinRng, resultMaxRng;
                    int cancel;
                    showCubeHistogramDialog(cubePath, minRng, maxRng, zerocentered,
                            out resultMinRng, out resultMaxRng, out cancel);
                    Logger.log("showCubeHistogramDialog resultRng = " + resultMinRng.ToString()
                        + ", " + resultMaxRng.ToString() + " cancel = " + cancel.ToString());
                    // Only an accepted dialog changes the layer. On cancel the layer keeps its
                    // range, but the sync below still runs.
                    if (cancel == 0)
                    {
                        sl.SampleMinEffective = resultMinRng;
                        sl.SampleMaxEffective = resultMaxRng;
                    }
                }
                else if (sl is ILineLayer)
                {
                    // The raster name comes from the concrete LineLayer, while the branch test
                    // uses the ILineLayer interface.
                    string rasterName = (sl as LineLayer).rasterName();
                    Logger.log("LineLayer.rasterName", rasterName);

                    double minRng = sl.SampleMinEffective;
                    double maxRng = sl.SampleMaxEffective;
                    int zerocentered = Convert.ToInt32(sl.ZeroCenterColorRamp);
                    double[] histogram;
                    double histMin, histMax;
                    getHistogram(sl.Workspace, rasterName,
                        out histogram, out histMin, out histMax);
                    double resultMinRng, resultMaxRng;
                    int cancel;
                    // The histogram length is passed explicitly because the native side receives
                    // only the array data.
                    showLineHistogramDialog(rasterName, histogram, histogram.Length, histMin, histMax, minRng, maxRng, zerocentered,
                            out resultMinRng, out resultMaxRng, out cancel);
                    Logger.log("showLineHistogramDialog resultRng = " + resultMinRng.ToString()
                        + ", " + resultMaxRng.ToString() + " cancel = " + cancel.ToString());
                    if (cancel == 0)
                    {
                        sl.SampleMinEffective = resultMinRng;
                        sl.SampleMaxEffective = resultMaxRng;
                    }
                }
                // Set the overall stretch and reverse flags in the rest of the application.
                ColorRampController.instance().updateGuiFromActiveLayer(sl);
                ColorRampController.instance().updateActiveLayerFromGui();
            }
        }
    }
    //=========================================================

    //=========================================================
    [Guid("4CB71F8E-ACAA-4044-8737-DF1DAA5B03C4")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Toolbars.MaxAmplitude")]
    public class MaxAmplitude : BaseCommand, IToolControl
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        [ComVisible(false)]
        static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction()]
        [ComVisible(false)]
        static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Register(string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID));
        }
        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Unregister(string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID));
        }

        #endregion
        #endregion

        //-------------------------------------------------
        private IApplication m_application;

        /// <summary>
        /// Created with the command, so the controller receives an existing box in OnCreate. Its
        /// text stays empty until the controller fills it, and while it is empty every typed min is
        /// reverted.
        /// </summary>
        public TextBox textBox = new TextBox();

        //--------------------------------------------------------------------------
        public MaxAmplitude()
        {
            // The box is set to 50 pixels wide, single line and centered, and its fallback bitmap
            // is loaded under a guard.
            m_category = "Cyvelio";
            m_caption = "High";
            m_message = "Color ramp stretch: high.";
            m_toolTip = "High Value";
            m_name = "Toolbars.MaxAmplitude";
            textBox.Width = 50;
            textBox.BorderStyle = BorderStyle.Fixed3D;
            textBox.Text = "";
            textBox.Multiline = false;
            textBox.TextAlign = HorizontalAlignment.Center;
            textBox.BackColor = System.Drawing.SystemColors.Control;
            try
            {
                string bitmapResourceName = "ActiveSeismic.bmp";
                m_bitmap = new Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        //-------------------------------------------------------------
        public override void OnCreate(object hook)
        {
            // A null hook returns early, so the box is never handed to the controller. Each later
            // OnCreate re-registers it and adds another pair of controller handlers.
            if (hook == null)
                return;

            m_application = hook as IApplication;

            //Disable if it is not ArcMap
            if (hook is IMxApplication)
                m_enabled = true;
            else
                m_enabled = false;

            // This is where the controller gets its max box. Until this runs, any controller path
            // that reads maxAmplitude_ fails.
            ColorRampController.instance().MaxAmplitude = textBox;
        }

        //------------------------------------------------------------
        public override void OnClick()
        {

        }
        /// <summary>
        /// Returning true lets the control be placed on any command bar type.
        /// </summary>
        public bool OnDrop(ESRI.ArcGIS.SystemUI.esriCmdBarType barType)
        {
            return true;
        }
        public void OnFocus(ESRI.ArcGIS.SystemUI.ICompletionNotify complete)
        {
        }
        /// <summary>
        /// ArcMap hosts the box through this window handle. Reading Handle creates the window if it
        /// does not exist yet.
        /// </summary>
        public int hWnd
        {
            get 
            {
                return textBox.Handle.ToInt32();
            }
        }

        //
        public void setText(string txt)
        {
            textBox.Text = txt;
        }

        /// <summary>
        /// Uses the same "00.0" pattern as the controller, so 3.5 shows as "03.5" and 123.0 shows
        /// as "123.0".
        /// </summary>
        public void setValue(double value)
        {
            setText(string.Format("{0:00.0}", value));
        }

        public string getText()
        {
            return textBox.Text;
        }
    }
    //=========================================================
}
