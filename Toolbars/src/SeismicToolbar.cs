/*
 * Abstract base toolbar captioned "Seismic". It adds its items by COM ProgId in display order, in
 * three groups separated by BeginGroup: selection and slicing, colour ramp controls, and view and
 * analysis commands. Each string has to match the ProgId under which the item is registered for
 * the host to resolve it.
 */
using ESRI.ArcGIS.ADF.BaseClasses;

namespace Toolbars
{
    /// <summary>
    /// The seismic toolbar: every command, tool and control of this part that registers in the
    /// command category, and the Commands menu.
    /// </summary>
    public abstract class SeismicToolbar : BaseToolbar
    {
        public SeismicToolbar()
        {
            AddItem("Toolbars.DisplaySelected");
            AddItem("Toolbars.ActiveSeismic");
            AddItem("Toolbars.SelectFromTOC");
            AddItem("Toolbars.SelectSlice");
            AddItem("Toolbars.SliceCombo");
            AddItem("Toolbars.Bwd");
            // BeginGroup places a separator before the next added item.
            BeginGroup(); //Separator
            AddItem("Toolbars.ColorRampCombo");
            AddItem("Toolbars.ColorRampCommand");
            AddItem("Toolbars.MinAmplitude");
            AddItem("Toolbars.MaxAmplitude");
            AddItem("Toolbars.ZeroCenterCommand");
            AddItem("Toolbars.ReverseColorRamp");
            AddItem("Toolbars.HistogramCommand");
            AddItem("Toolbars.Warmer");
            AddItem("Toolbars.Cooler");
            BeginGroup(); //Separator
            AddItem("Toolbars.ZoomToSeismic");
            AddItem("Toolbars.FlipCamera");
            AddItem("Toolbars.CommandMenu");
            AddItem("Toolbars.Arbline");
            AddItem("Toolbars.Analyze2D");
            AddItem("Toolbars.Analyze3D");
        }

        public override string Caption
        {
            // The host shows this text as the toolbar's title.
            get { return "Seismic"; }
        }
    }
}
