// Stand-in for the host: libraries that the parts name in a using but take nothing from. A
// referenced namespace exists only where it holds a type, so each holds one marker.
namespace ESRI.ArcGIS.Server { public static class ServerLibrary { } }
namespace ESRI.ArcGIS.Output { public static class OutputLibrary { } }
namespace ESRI.ArcGIS.Controls { public static class ControlsLibrary { } }
namespace ESRI.ArcGIS.DataSourcesFile { public static class DataSourcesFileLibrary { } }
namespace ESRI.ArcGIS.DataSourcesFGDB { public static class DataSourcesFGDBLibrary { } }
