using System.Collections.Generic;
using ESRI.ArcGIS.Carto;

namespace UtilCS
{
    public class FindLayers
    {

        /// <summary>
        /// https://support.esri.com/en/technical-article/000001106
        ///    How to efficiently find all layers of a given type in the map document using ArcObjects
        /// "the IMap, and the IMap interface itself can only give you the top level layers (although IMap.Layer can give you the layer objects of interest"
        /// The following function scans the map, including group layers, searching for layers of type T, and returns a collection of all found layers
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static List<T> findLayers<T>(IMap map) where T : class
        {
            // Holds matches in map order, with members of a group layer placed where the group
            // sits. An empty map gives an empty list, not null.
            var result = new List<T>();

            // IMap.Layer gives only top-level layers, so anything nested inside group layers is
            // reached through addBelowGroup.
            for (int i = 0, end = map.LayerCount; i < end; ++i)
            {
                var layer = map.Layer[i];
                // A layer that matches T is added as a whole and is never searched inside, even if
                // it is also a composite layer.
                var itemLayer = layer as T;
                if (itemLayer != null)
                {
                    result.Add(itemLayer);
                }
                else
                {
                    //see if this is a group layer
                    var composite = layer as ICompositeLayer;
                    if (composite != null)
                    {
                        addBelowGroup<T>(composite, ref result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Recurses once per level of group nesting. The list is filled in place, so the ref adds
        /// nothing beyond sharing the caller's list.
        /// </summary>
        private static void addBelowGroup<T>(ICompositeLayer group, ref List<T> layers) where T : class
        {
            for (int i = 0, end = group.Count; i < end; i++)
            {
                // get_Layer is called a second time below when the cast fails, so each
                // non-matching child costs two COM calls.
                var itemLayer = group.get_Layer(i) as T;
                if (itemLayer != null)
                {
                    layers.Add(itemLayer);
                }
                else
                {
                    //may be group layer
                    var composite = group.get_Layer(i) as ICompositeLayer;
                    if (composite != null)
                    {
                        addBelowGroup<T>(composite, ref layers);
                    }
                }
            }
        }
    }
}
