/*
 * Adds or removes a COM class in the ArcMap command category. The class is keyed by a CLSID
 * registry path that is built from its GUID.
 */
using ESRI.ArcGIS.ADF.CATIDs;
using System;

namespace UtilCS
{
    /// <summary>
    /// Copied from
    /// http://stackoverflow.com/questions/8482115/are-mxcommandregister-and-mxcommandunregister-obsolete-parts-of-the-arcobjects
    /// </summary>
    public static class ArcGISCategory
    {
        public static void Registration(Type registerType)
        {
            // The doubled braces give literal braces, so the key reads
            // HKEY_CLASSES_ROOT\CLSID\{guid}. The same key is used for registration and
            // unregistration.
            string regKey = $@"HKEY_CLASSES_ROOT\CLSID\{{{registerType.GUID}}}";
            MxCommands.Register(regKey);
        }

        public static void Unregistration(Type registerType)
        {
            string regKey = $@"HKEY_CLASSES_ROOT\CLSID\{{{registerType.GUID}}}";
            MxCommands.Unregister(regKey);
        }
    }
}
