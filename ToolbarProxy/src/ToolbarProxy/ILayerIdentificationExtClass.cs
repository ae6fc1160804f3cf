/*
 * Read-write identity data for a layer: an integer ID, a modified flag and an integer checksum.
 */
using System;
using System.Windows.Forms;
using stdole;
using System.Runtime.InteropServices;

namespace ToolbarProxy
{
    [Guid("38B8D7B7-22F9-8073-F26D-969F201CCB31")]
    public interface ILayerIdentificationExtClass
    {
        int ID { get; set; }

        bool Modified { get; set; }

        int LayerChecksum { get; set; }
    }
}
