/*
 * Declares parameterless and parameterized callback signatures for layer, slice, slice-range and
 * color-ramp changes.
 */
namespace Toolbars
{
    public delegate void ActiveLayerChangedDelegate();
    public delegate void SetSliceDelegate(double sliceNr);
    public delegate void SetSlicesDelegate(double min, double max, double step, string prefix);
    public delegate void SetColorRampDelegate(int i);


}
