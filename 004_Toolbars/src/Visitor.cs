using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;
using UtilCS;

namespace Toolbars
{
    public class Visitor
    {
        public delegate void VisitLayerDelegate(List<ILayer> path);

        /// <summary>
        /// Expects path to end in a group layer. It visits each leaf with the full path that leads
        /// to it and pops one entry per level on the way back.
        /// </summary>
        public static void visitBelowGroup(ref List<ILayer> path, VisitLayerDelegate func)
        {
            ICompositeLayer l = path.Last() as ICompositeLayer;
            int layerCount = l.Count;
            for (int i = 0; i < layerCount; ++i)
            {
                ILayer layer = l.get_Layer(i);
                path.Add(layer);
                if (layer as ICompositeLayer != null)
                {
                    visitBelowGroup(ref path, func);
                }
                else
                {
                    func(path);
                }
            }
            // Removes the last child that was added; group entries are popped by the nested call,
            // so path returns to its entry state only when the group has children.
            path.RemoveRange(path.Count-1, 1);
        }

        /// <summary>
        /// Top-level entries are never removed from path, so a callback sees earlier top-level
        /// layers ahead of the current one.
        /// </summary>
        public static void visitAll(VisitLayerDelegate func)
        {
            List<ILayer> path = new List<ILayer>();
            IMap map = UtilCS.Util.map();
            List<ILayer> layers = new List<ILayer>();
            int layerCount = map.LayerCount;
            for (int i = 0; i < layerCount; ++i)
            {
                ILayer layer = map.get_Layer(i);
                path.Add(layer);
                if (layer as ICompositeLayer != null)
                {
                    visitBelowGroup(ref path, func);
                }
                else
                {
                    func(path);
                }
            }//for layers in map
        }

        public static List<ILayer> findPath(ToolbarProxy.ISeismicLayer sl)
        {
            List<ILayer> path = new List<ILayer>();
            Visitor.visitAll(delegate(List<ILayer> p)
                {
                    ToolbarProxy.ISeismicLayer l = p.Last() as ToolbarProxy.ISeismicLayer;
                    if (l != null && l.Guid == sl.Guid)
                    {
                        // Keeps a reference to the shared, mutating path list rather than a copy,
                        // so its contents after visitAll are not the matched path.
                        path = p;
                        return;
                    }
                }
            );
            return path;
        }

    }
}
