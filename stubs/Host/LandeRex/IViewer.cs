/*
 * Declares an IUnknown-based COM interface imported by GUID.
 */
using System.Runtime.InteropServices;

namespace LandeRex
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("58F854CD-39C8-40CB-A90E-DCBD92849E8F")]
    public interface IViewer
    {
        void TOCChanged();
        void setActiveLayer(int id);
        void setSlicePosition(int id, double position);
        void zoomToSeismic(int id);
        void flipCamera();
        void colorRampStretchChanged(int id, double sampleMinEffective, double sampleMaxEffective);
    }
}
