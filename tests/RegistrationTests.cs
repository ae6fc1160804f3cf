/*
 * Runs each class's COM registration function and checks that its CLSID key lands in the ESRI
 * component categories the class names. register climbs from the class to its bases and calls the
 * first static method marked ComRegisterFunction, passing the class itself.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
using Xunit;

namespace Tests
{
    public class RegistrationTests
    {
        /// <summary>
        /// The doubled braces give literal braces around the GUID, as CLSID keys are written.
        /// </summary>
        static string key(Type t) { return string.Format(@"HKEY_CLASSES_ROOT\CLSID\{{{0}}}", t.GUID); }

        static void register(Type t)
        {
            for (var c = t; c != null; c = c.BaseType)
            {
                var m = c.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.IsDefined(typeof(ComRegisterFunctionAttribute)));
                // The most derived registration function wins, and it is called with t, not c, so
                // a base class's function registers the derived type.
                if (m != null) { m.Invoke(null, new object[] { t }); return; }
            }
        }

        [Fact]
        public void EachClassIsRecordedUnderTheCategoriesItNames()
        {
            register(typeof(Toolbars.SeismicToolbarMx));
            register(typeof(Help.HelpMenu));
            register(typeof(Toolbars.MinAmplitude));
            register(typeof(Toolbars.CommandMenu));
            register(typeof(Toolbars.FeatureClassPage));
            register(typeof(Toolbars.RasterPage));
            register(typeof(Toolbars.MapPropertyPage));

            Assert.Contains(key(typeof(Toolbars.SeismicToolbarMx)), MxCommandBars.Keys);
            Assert.Contains(key(typeof(Help.HelpMenu)), MxCommandBars.Keys);
            // The Help menu is recorded in two command bar categories.
            Assert.Contains(key(typeof(Help.HelpMenu)), SxCommandBars.Keys);
            Assert.Contains(key(typeof(Toolbars.MinAmplitude)), MxCommands.Keys);
            Assert.Contains(key(typeof(Toolbars.CommandMenu)), MxCommands.Keys);
            Assert.Contains(key(typeof(Toolbars.FeatureClassPage)), GMxLayerPropertyPages.Keys);
            Assert.Contains(key(typeof(Toolbars.RasterPage)), LayerPropertyPages.Keys);
            Assert.Contains(key(typeof(Toolbars.MapPropertyPage)), PropertyPages.Keys);
            // The map page is a general property page, not a layer page.
            Assert.DoesNotContain(key(typeof(Toolbars.MapPropertyPage)), LayerPropertyPages.Keys);
        }
    }
}
