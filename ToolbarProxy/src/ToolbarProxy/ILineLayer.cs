/*
 * Line layer contract: a navigation lookup that returns a bool, and a read-only URL string.
 */
using System;
using System.Windows.Forms;
using stdole;
using System.Runtime.InteropServices;

namespace ToolbarProxy
{
    [Guid("458B47FC-A36D-4E2D-B16D-D8DC0A4D9C35")]
    public interface ILineLayer
    {
         bool findNavigation();

         string URL { get; }
    }
}
