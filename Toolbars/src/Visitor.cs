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
        /// to it, pops each leaf after its visit and the group itself on the way back.
        /// </summary>
        public static void visitBelowGroup(ref List<ILayer> path, VisitLayerDelegate func)
        {
            ICompositeLayer l = path.Last() as ICompositeLayer;
            int layerCount = l.Count;
            for (int i = 0; i < layerCount; ++i)
            {
                ILayer layer = l.get_Layer(i);
                path.Add(layer);
                if (layer is ICompositeLayer)
                {
                    visitBelowGroup(ref path, func);
                }
                else
                {
                    func(path);
                    path.RemoveAt(path.Count - 1);
                }
            }
            // Removes the group itself; its children were popped above or by the nested call.
            path.RemoveRange(path.Count-1, 1);
        }

        /// <summary>
        /// Each top-level entry is removed from path after its visit, so a callback sees only the
        /// layers that lead to the current one.
        /// </summary>
        public static void visitAll(VisitLayerDelegate func)
        {
            List<ILayer> path = new List<ILayer>();
            IMap map = UtilCS.Util.map();
            int layerCount = map.LayerCount;
            for (int i = 0; i < layerCount; ++i)
            {
                ILayer layer = map.get_Layer(i);
                path.Add(layer);
                if (layer is ICompositeLayer)
                {
                    visitBelowGroup(ref path, func);
                }
                else
                {
                    func(path);
                    path.RemoveAt(path.Count - 1);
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
                        // A copy, as the shared path list changes as the visit goes on.
                        path = new List<ILayer>(p);
                        return;
                    }
                }
            );
            return path;
        }

    }
}
