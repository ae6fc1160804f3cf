/*
 * Finds and removes metadata objects of a given class among a layer's extensions by scanning them
 * in index order.
 */
using System.Xml.Serialization;

using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;

using UtilCS; 

using ToolbarProxy; 

namespace Toolbars
{
    class LayerExts
    {
        /// <summary>
        /// Returns the first extension that is a T and its position, or null with index -1. For
        /// extensions [A, FeatureClassMetaData, B] and T = FeatureClassMetaData, the result is the
        /// second one with index 1.
        /// </summary>
        public static T findMetaData<T>(ILayerExtensions extensions, out int index) where T : class
        {
            Logger.log("LayerExts.findMetaData()");

            T metaData = null;

            index = 0; 
            while ( index < extensions.ExtensionCount)
            {
                metaData = (extensions.get_Extension(index) as T);
                if (null != metaData)
                {
                    Logger.log("MetaData found at index", index);
                    return metaData;
                }

                index++; 
            }

            Logger.log("MetaData not found"); 

            index = -1;
            return null; 
        }
        
        /// <summary>
        /// Removes only the first match and does nothing when there is none.
        /// </summary>
        public static void removeMetaData<T>(ILayerExtensions extensions) where T : class
        {
            Logger.log("LayerExts.removeMetaData()"); 

            int index = -1;
            findMetaData<T>(extensions, out index);

            if (index >= 0)
            {
                extensions.RemoveExtension(index);
            }
        }
    }
}
