/*
 * Wraps either a composite seismic cube layer or a line layer for the drop-down, with the layer
 * name read once at construction and returned by ToString.
 */
using System;

namespace Toolbars
{
	public class CubeLayer
	{
		private ESRI.ArcGIS.Carto.ICompositeLayer compositeLayer;
		private ToolbarProxy.ILineLayer line;
		private String name;

		public CubeLayer(ESRI.ArcGIS.Carto.ICompositeLayer cl)
		{
			compositeLayer = cl;
			ESRI.ArcGIS.Carto.ILayer l = (ESRI.ArcGIS.Carto.ILayer)cl;
			name = l.Name;
		}

		public CubeLayer(ToolbarProxy.ILineLayer l)
		{
			line = l;
			ESRI.ArcGIS.Carto.ILayer lay = (ESRI.ArcGIS.Carto.ILayer)line;
			name = lay.Name;
		}

		/// <summary>
		/// A later rename of the layer is not reflected here.
		/// </summary>
		public override string ToString()
		{
			return name;
		}

		public ESRI.ArcGIS.Carto.ICompositeLayer CompositeLayer
		{
			get { return compositeLayer; }
		}

		public ToolbarProxy.ILineLayer Line
		{
			set { line = value; }
			get { return line; }
		}

	}
}
