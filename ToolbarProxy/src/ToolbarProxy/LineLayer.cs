/*
 * Shows one seismic line as a map layer. It finds its navigation polyline by opening the feature
 * class named featureClassName in Workspace and fetching the feature with oid, then draws that
 * polyline with a square marker at its first point. Load reads a version number and the
 * seismic-layer data, then runs findNavigation, whose result becomes the valid flag that Draw
 * checks first. The same polyline serves distanceToPoint, and its envelope serves as Extent.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using UtilCS;

namespace ToolbarProxy
{
  [GuidAttribute("881402de-a959-409e-88d4-e8bef2477967")]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId("ToolbarProxy.LineLayer")]
  public class LineLayer : SeismicLayer, ILineLayer, ILayer, IGeoDataset, IPersistVariant, ILayerExtensions
  {
    private IEnvelope areaOfInterest = null;
    private ISpatialReference spatialReference = null;
    private IPolyline navigation = null;
    /// <summary>
    /// Cleared at the start of findNavigation and by Load on a version it can't read, so the layer
    /// is not drawn while a lookup has failed.
    /// </summary>
    private bool valid = true;

    public IEnvelope AreaOfInterest
    {
      get { return areaOfInterest;  }
      set { areaOfInterest = value; }
    }

    public void Draw(esriDrawPhase DrawPhase, IDisplay Display, ITrackCancel TrackCancel)
    {
      if (!valid) return;
      if (!Visible) return;

      IRgbColor rgb = new RgbColorClass();

      ISimpleLineSymbol lsym = new SimpleLineSymbolClass();

      // The active layer is drawn green at width 1.8 and the others blue at width 1.2.
      if (isActive)
      {
        lsym.Width = 1.800;
        rgb.Green = 255;
      }
      else
      {
        lsym.Width = 1.200;
        rgb.Blue = 255;
      }

      IColor color = rgb;
      lsym.Color = color;

      Display.SetSymbol(lsym as ISymbol);

      // With no screen cache, the line and marker are drawn straight to the display's device
      // context between StartDrawing and FinishDrawing.
      Display.StartDrawing(Display.hDC, (short)esriScreenCache.esriNoScreenCache);
      //Delineate seismic line
      if (navigation != null)
        Display.DrawPolyline(navigation);

      var marker = new SimpleMarkerSymbolClass();
      marker.Style = esriSimpleMarkerStyle.esriSMSSquare;
      marker.Size = 3;
      // The start-point marker grows from 3 to 4.5 on the active line and uses the line's color,
      // which shows the end where the polyline begins.
      if (isActive)
      {
        marker.Size = 4.5;
      }
      marker.Color = color;
      Display.SetSymbol(marker as ISymbol);
      var pc = navigation as IPointCollection;
      // The cast gives null when navigation is null, so this check also covers a layer that has no
      // polyline.
      if (pc != null && pc.PointCount > 0)
      {
        var point = pc.get_Point(0);
        if (point != null)
          Display.DrawPoint(point);
      }

      Display.FinishDrawing();
    }

    public bool ShowTips
    {
      get { return false; }
      set { }
    }

    public ISpatialReference SpatialReference
    {
      get { return spatialReference; }
      set { spatialReference = value; }
    }

    public int SupportedDrawPhases
    {
      // The draw-phase values are distinct bit flags, so adding them gives the same result as
      // OR-ing them.
      get { return (int)esriDrawPhase.esriDPGeography + (int)esriDrawPhase.esriDPAnnotation + (int)esriDrawPhase.esriDPSelection; }
    }

    public bool Valid
    {
      get { return valid; }
    }

    public string get_TipText(double x, double y, double Tolerance)
    {
      return "";
    }

    public ESRI.ArcGIS.esriSystem.UID ID
    {      
      get 
      {
        Logger.log("LineLayer::ID");
        try
        {
          // The UID carries the class's ProgId string; if creating it throws, the message is
          // traced and null is returned.
          var ret = new UIDClass();
          ret.Value = "ToolbarProxy.LineLayer";
          Logger.log("Leaving LineLayer::ID");
          return ret;
        }
        catch (System.Exception e)
        {
          Trace.WriteLine(e.Message, "ID failed");
        }
        return null;
      }
    }

    private const int currentFileVersion = 3;

    public bool findNavigation()
    {
      Logger.log("Entered LineLayer.findNavigation()");
      // Marked invalid up front so that every early return below leaves valid false.
      valid = false;

      IWorkspace ws = Workspace;
      if (ws == null)
      {
        Logger.log("Could not open FileGDBWorkspace.");
        return false;
      }

      var fws = ws as IFeatureWorkspace;
      if (fws == null) 
      {
        Logger.log("Workspace is not a IFeatureWorkspace.");
        return false;
      }

      Logger.log("FeatureClassName", featureClassName);
      var fc = fws.OpenFeatureClass(featureClassName);
      if (fc == null)
      {
        Logger.log("Could not open featureclass.");
        return false;
      }

      Logger.log("oid", oid);
      IFeature feature = fc.GetFeature(oid);
      if (feature == null)
      {
        Logger.log("Could not get feature.");
        return false;
      }

      // A shape that is not a polyline stores null here, so Draw and distanceToPoint see no
      // navigation afterward.
      navigation = feature.Shape as IPolyline;

      if (navigation == null)
      {
        Logger.log("Shape is not a IPolyline.");
        return false;
      }

      areaOfInterest = feature.Shape.Envelope;

      valid = true;
      Logger.log("Leaving LineLayer.findNavigation()");
      return true;
    }

    public string rasterName()
    {
      Logger.log("Entered LineLayer.rasterName()");

      IWorkspace ws = Workspace;
      if (ws == null)
      {
        Logger.log("Could not open FileGDBWorkspace.");
        return null;
      }

      var fws = ws as IFeatureWorkspace;
      if (fws == null)
      {
        Logger.log("Workspace is not a IFeatureWorkspace.");
        return null;
      }

      Logger.log("FeatureClassName", featureClassName);
      var fc = fws.OpenFeatureClass(featureClassName);
      if (fc == null)
      {
        Logger.log("Could not open featureclass.");
        return null;
      }

      Logger.log("oid", oid);
      IFeature feature = fc.GetFeature(oid);
      if (feature == null)
      {
        Logger.log("Could not get feature.");
        return null;
      }

      string rname = "";

      // Lookup failures above return null, but from here on a string is returned even when
      // getFieldString reports a failure.
      if (!FieldUtil.getFieldString(fc, feature, "Name", ref rname))
      {
        Logger.log("Could not get feature.Name.");
      }

      Logger.log("Leaving LineLayer.rasterName()");
      return rname;
    }

    public void Load(IVariantStream Stream)
    {
      Logger.log("Entered LineLayer.Load()");

      int version = (int)Stream.Read();
      // A stream from a newer format is not read any further and leaves the layer invalid, so Draw
      // skips it.
      if (version > currentFileVersion)
      {
        valid = false;
        return;
      }

      // Versions below 3 are read through LoadSeismicLayerFromPath and version 3 through
      // LoadSeismicLayerFromConnection, so each stream is read in the layout it was written in.
      if (version < 3)
        LoadSeismicLayerFromPath(Stream);
      else  // version == 3
        LoadSeismicLayerFromConnection(Stream);

      // Runs after the seismic-layer data is read, because findNavigation uses Workspace,
      // featureClassName and oid.
      valid = findNavigation();
      Logger.log("Leaving LineLayer.Load()");
    }

    public void Save(IVariantStream Stream)
    {
      Logger.log("Entered LineLayer.Save");
 
      // The version is written before the layer data to match the first Read in Load; since it is
      // always 3, saved layers reload through the connection branch.
      Stream.Write(currentFileVersion);
      SaveSeismicLayer(Stream);
    
      Logger.log("Leaving LineLayer.Save");
    }

    public IPolyline Navigation
    {
      get { return navigation; }
      set { navigation = value; }
    }

    public override double distanceToPoint(IPoint pnt)
    {
      Logger.log("Entered LineLayer.distanceToPoint()");
      if (navigation == null)
      {
        Logger.log("navigation == null");
        // Returning double.MaxValue makes a layer with no usable line compare as farther away than
        // any real distance.
        return double.MaxValue;
      }

      if (navigation.IsEmpty)
      {
        Logger.log("navigation.IsEmpty");
        return double.MaxValue;
      }

      IPoint out_pnt = new PointClass();
      double dist_along_curve = 0;
      double distance = 0;
      bool b_on_right_side = true;

      // With esriNoExtension the line is not extended past its ends, so a point beyond an end is
      // measured to that endpoint.
      navigation.QueryPointAndDistance(
        esriSegmentExtension.esriNoExtension, pnt,
        true, out_pnt, ref dist_along_curve,
        ref distance, ref b_on_right_side);
      
      Logger.log("Leaving LineLayer.distanceToPoint()");
      // The value returned is the distance from the line to the point, which picks the closest
      // line; the true flag asks only for the distance along the line as a ratio of its length.
      return distance;
    }

    public IEnvelope Extent
    {
      get 
      {
        return areaOfInterest;
      }
    }
  }
}
