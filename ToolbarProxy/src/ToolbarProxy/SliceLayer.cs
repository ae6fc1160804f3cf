//----------------------------------------------------------------------------
// Purpose: This class implements a map layer for data management of ET Slice.
//			FeatureClassName, property of base class SeismicLayer, contains
//          a comma separated list of database fields where the slice information
//          is stored.
//----------------------------------------------------------------------------
using System;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;

namespace ToolbarProxy
{
	/// <summary>
	/// A map layer for one seismic slice, drawn as a polyline over four corner coordinates. Load
	/// restores the base fields and then the slice fields, and finally derives the normal and the
	/// outline. Setting SliceNumber or Position rebuilds the outline at once, so rng, xc, yc and
	/// sliceType must be set before either is assigned.
	/// </summary>
	[Guid("e65f5daf-6cac-4bcd-b79c-c254f02e19b9")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("ToolbarProxy.SliceLayer")]
	public class SliceLayer : SeismicLayer, ISliceLayer, ILayer, IGeoDataset, IPersistVariant, ILayerExtensions
	{
		/// <summary>
		/// PAST_LAST marks an unset type: calculateNormal throws on it, and SetOutline draws it
		/// like a time slice.
		/// </summary>
		public enum SliceTypeE { INLINE, CROSSLINE, TIMESLICE, PAST_LAST };

        /// <summary>
        /// Returned as Extent, so the extent stays null until Load or AreaOfInterest sets it.
        /// </summary>
        ESRI.ArcGIS.Geometry.IEnvelope aoi = null;
		
		ESRI.ArcGIS.Geometry.ISpatialReference spatialReference = 
			new UnknownCoordinateSystemClass();
		// spatialReference for display
		
		ESRI.ArcGIS.Geometry.ISpatialReference nativeSpatialReference = 
			new UnknownCoordinateSystemClass();
		// spatialReference for cube data

		double[]	rng = null;
		/// <summary>
		/// Four corner X values. Inline outlines run between edges 0→3 and 1→2, crossline outlines
		/// between edges 0→1 and 3→2, and time slices join all four in order.
		/// </summary>
		double[]	xc = null;
		double[]	yc = null;
		/// <summary>
		/// The setter clamps this into rng[0]..rng[1], but Load assigns the stored value without
		/// clamping.
		/// </summary>
		double		sliceNumber;

		/// <summary>
		/// Becomes false only when Load meets a file version newer than this class writes.
		/// </summary>
		bool valid = true;
		
		SliceTypeE	sliceType = SliceTypeE.PAST_LAST;
		/// <summary>
		/// Unit direction vector along the slice's sweep, filled by calculateNormal; time slices
		/// leave it unchanged.
		/// </summary>
		public double[]    normal = new double[2];

		/// <summary>
		/// Rebuilt by SetOutline and read by Draw and distanceToPoint; it stays null until
		/// SetOutline first runs.
		/// </summary>
		ESRI.ArcGIS.Geometry.IPolyline	outline = null;
	
		/// <summary>
		/// Corner-to-corner distance along the sweep direction, set by calculateNormal or read back
		/// by Load.
		/// </summary>
		double length;
		/// <summary>
		/// While true, the active slice is drawn with a thinner 0.5 line.
		/// </summary>
		bool		isMovingSliceInMap = false;
		
		//current version of slice layer stream.
		const int currentFileVersion = 3;
	
		public IEnvelope AreaOfInterest
		{
			get { return aoi; }
			set { aoi = value; }
		}

		/// <summary>
		/// Every point gets Z awareness turned off and the display spatial reference, so it matches
		/// the outline it is added to.
		/// </summary>
		IPoint newPoint()
		{
			ESRI.ArcGIS.Geometry.IPoint pnt = new PointClass();
			ESRI.ArcGIS.Geometry.IZAware  z = pnt as ESRI.ArcGIS.Geometry.IZAware ;
			z.ZAware = false;
			pnt.SpatialReference = spatialReference;

			return pnt;
		}

        /// <summary>
        /// Any type other than INLINE or CROSSLINE falls through to the full rectangle, including
        /// the unset PAST_LAST.
        /// </summary>
        public void SetOutline()
        {
            if (sliceType == SliceTypeE.INLINE)
                InlOutline();
            #region crossline
            else if (sliceType == SliceTypeE.CROSSLINE)
                CrlOutline();
            #endregion
            else
                TOutline();
        }
	
		/// <summary>
		/// Interpolates both ends by Position n. For example, with n = 0.25, xc[0] = 0 and xc[3] =
		/// 100, pnt0.X is 0.75*0 + 0.25*100 = 25. pnt1 gets the same fraction along the opposite
		/// edge, 1→2.
		/// </summary>
		void InlOutline()
		{
			UtilCS.Logger.log("Entered InlOutline()");

			outline = new ESRI.ArcGIS.Geometry.PolylineClass();
			outline.SpatialReference = spatialReference;
			ESRI.ArcGIS.Geometry.IPoint pnt0 = newPoint();
			ESRI.ArcGIS.Geometry.IPoint pnt1 = newPoint();
			double n=Position;
			pnt0.X = (1-n)*xc[0]+n*xc[3];
			pnt0.Y = (1-n)*yc[0]+n*yc[3];
			pnt1.X = (1-n)*xc[1]+n*xc[2];
			pnt1.Y = (1-n)*yc[1]+n*yc[2];
			ESRI.ArcGIS.Geometry.IPointCollection pntColl 
				= outline as ESRI.ArcGIS.Geometry.IPointCollection;
			pntColl.AddPoint(pnt0, System.Type.Missing, System.Type.Missing);
			pntColl.AddPoint(pnt1, System.Type.Missing, System.Type.Missing);

			UtilCS.Logger.log("Leaving InlOutline()");
		}

		/// <summary>
		/// Same interpolation, along edge 0→1 for the start point and edge 3→2 for the end point.
		/// </summary>
		void CrlOutline()
		{
			UtilCS.Logger.log("Entered CrlOutline()");

			outline = new ESRI.ArcGIS.Geometry.PolylineClass();
			outline.SpatialReference = spatialReference;
			ESRI.ArcGIS.Geometry.IPoint pnt0 = newPoint();
			ESRI.ArcGIS.Geometry.IPoint pnt1 = newPoint();
			double n=Position;
			pnt0.X = (1-n)*xc[0]+n*xc[1];
			pnt0.Y = (1-n)*yc[0]+n*yc[1];
			pnt1.X = (1-n)*xc[3]+n*xc[2];
			pnt1.Y = (1-n)*yc[3]+n*yc[2];
			ESRI.ArcGIS.Geometry.IPointCollection pntColl 
				= outline as ESRI.ArcGIS.Geometry.IPointCollection;
			pntColl.AddPoint(pnt0, System.Type.Missing, System.Type.Missing);
			pntColl.AddPoint(pnt1, System.Type.Missing, System.Type.Missing);

			UtilCS.Logger.log("Leaving CrlOutline()");
		}

		void TOutline()
		{
			outline = new ESRI.ArcGIS.Geometry.PolylineClass();
			outline.SpatialReference = spatialReference;
			ESRI.ArcGIS.Geometry.IPointCollection pntColl 
				= outline as ESRI.ArcGIS.Geometry.IPointCollection;
			// Five points: at n = 4, m wraps back to 0, so the ring closes on the first corner.
			for (int n=0; n<=4; n++)
			{
				int m = n%4;
				ESRI.ArcGIS.Geometry.IPoint pnt = newPoint();
				pnt.X = xc[m];
				pnt.Y = yc[m];
				pntColl.AddPoint( pnt, System.Type.Missing, System.Type.Missing);
			}
		}

		/// <summary>
		/// Active slices draw green at width 1.8, inactive ones blue at 1.2. Inline and crossline
		/// slices also get a square at the outline's start point and a black label, and time slices
		/// get the outline only.
		/// </summary>
		public void Draw(esriDrawPhase DrawPhase, IDisplay Display,
			ESRI.ArcGIS.esriSystem.ITrackCancel TrackCancel)
		{
			if (!Visible)
				return;

			ESRI.ArcGIS.Display.IRgbColor rgbColor = new RgbColorClass();
			ESRI.ArcGIS.Display.ISimpleLineSymbol sym = new SimpleLineSymbolClass();
			if (isActive)
			{
				sym.Width = 1.8;
				rgbColor.Green = 255;
				if (isMovingSliceInMap)
					sym.Width = 0.5;
			}
			else
			{
				sym.Width = 1.2;
				rgbColor.Blue = 255;
			}
			ESRI.ArcGIS.Display.IColor col = rgbColor;
			sym.Color = col;
			Display.SetSymbol(sym as ESRI.ArcGIS.Display.ISymbol);

			// All drawing calls below must stay between StartDrawing and FinishDrawing.
			Display.StartDrawing(Display.hDC, (short)esriScreenCache.esriNoScreenCache);
			Display.DrawPolyline(outline);

			ESRI.ArcGIS.Display.ISimpleMarkerSymbol startSign
				= new ESRI.ArcGIS.Display.SimpleMarkerSymbolClass();
			startSign.Style = esriSimpleMarkerStyle.esriSMSSquare;
			startSign.Size = 3.0;
			if (isActive)
				startSign.Size = 4.5;
			startSign.Color = col;
			Display.SetSymbol(startSign as ESRI.ArcGIS.Display.ISymbol);

			if ( sliceType != SliceTypeE.TIMESLICE)
			{
				ESRI.ArcGIS.Geometry.IPointCollection pntColl 
					= outline as ESRI.ArcGIS.Geometry.IPointCollection;
				Display.DrawPoint(pntColl.get_Point(0));

				string text;
				if (sliceType == SliceTypeE.INLINE)
					text = "Inl ";
				else
					text = "Crl ";
				text += sliceNumber.ToString();
				ESRI.ArcGIS.Geometry.IPoint textPoint = newPoint();
				double r = 0.15;
				// The label sits 15% of the line's length beyond the start point, on the side away
				// from the end. With a start at (0,0) and an end at (100,0), it lands at (-15,0).
				textPoint.X = (1+r)*pntColl.get_Point(0).X - r*pntColl.get_Point(1).X;
				textPoint.Y = (1+r)*pntColl.get_Point(0).Y - r*pntColl.get_Point(1).Y;
			
				ESRI.ArcGIS.Display.TextSymbol textSymbol = new TextSymbolClass();

				System.Drawing.Font fnt 
					= new System.Drawing.Font("Arial", 9.0f, System.Drawing.FontStyle.Regular);
				textSymbol.Font = ESRI.ArcGIS.ADF.COMSupport.OLE.GetIFontDispFromFont(fnt);
				fnt.Dispose();

				
				// The same color object is reused and set to black for the label text.
				rgbColor.Red=rgbColor.Green=rgbColor.Blue=0;	//black
				textSymbol.Color = rgbColor;

				textSymbol.VerticalAlignment = esriTextVerticalAlignment.esriTVACenter;


				ESRI.ArcGIS.Display.ITextPath txtpath = new BezierTextPathClass();
				
				ESRI.ArcGIS.Display.ISimpleTextSymbol simpleTextSymbol 
					= (ESRI.ArcGIS.Display.ISimpleTextSymbol) textSymbol;
				simpleTextSymbol.TextPath = txtpath;

				Display.SetSymbol (simpleTextSymbol as ESRI.ArcGIS.Display.ISymbol);


				Display.DrawText(textPoint, text);

			}

			Display.FinishDrawing();
		}

		#region IScreenDisplay impl

		/// <summary>
		/// Tips are always off, and the setter ignores its value.
		/// </summary>
		public bool ShowTips
		{
			get 
			{ 	// A tip for SliceLayer should be the slice type and number.
				return false; 
			}
			set 	{ }
		}

		/// <summary>
		/// The public setter has no getter; reading goes through the explicit IGeoDataset
		/// implementation below.
		/// </summary>
		public ESRI.ArcGIS.Geometry.ISpatialReference SpatialReference
		{
			set { spatialReference = value; }
		}

		ESRI.ArcGIS.Geometry.ISpatialReference ESRI.ArcGIS.Geodatabase.IGeoDataset.SpatialReference
		{
			get { return spatialReference; }
		}

		
		public ESRI.ArcGIS.Geometry.ISpatialReference NativeSpatialReference
		{
			get { return nativeSpatialReference; }
			set { nativeSpatialReference = value; }
		}

		/// <summary>
		/// True only when the SeismicZDomain field reads "depth", ignoring case. A null field or
		/// any other text counts as not depth.
		/// </summary>
		public bool VerticalDepthDomain
		{
			get { 
				string depthOrTime = getFeatureClassField("SeismicZDomain");
				return depthOrTime != null && depthOrTime.ToLower() =="depth"; 
			}
		}

		/// <summary>
		/// The layer draws only in the geography phase.
		/// </summary>
		public int SupportedDrawPhases
		{
			get { return (int) esriDrawPhase.esriDPGeography; }
		}

        public IEnvelope Extent
        {
            get { return AreaOfInterest; }
        }

        public bool Valid
        {
            get { return valid; }
        }
		
		public string get_TipText(double x, double y, double Tolerance)
		{
			return "";
		}
		#endregion IScreenDisplay impl

		public SliceTypeE SliceType
		{
			get { return sliceType; }
			set { sliceType = value; }
		}

		/// <summary>
		/// The enum's integer value: INLINE 0, CROSSLINE 1, TIMESLICE 2, PAST_LAST 3.
		/// </summary>
		public int ISliceType
		{
			get { return (int)sliceType; }
		}

		public double[] Rng
		{
			get { return rng; }
			set { rng=value; }
		}

		public double[] XC
		{
			get { return xc; }
			set {xc=value;} 
		}

		public double[] YC
		{
			get { return yc; }
			set { yc=value; }
		}

		/// <summary>
		/// Clamps the value and then rebuilds the outline. With rng = {100, 200, 2}, assigning 250
		/// stores 200.
		/// </summary>
		public double SliceNumber
		{
			get { return sliceNumber; }
			set { 
				/* Keep the sliceNumber value within the legal range. 
				 * This is a safety check where the UIs and Cup are allowed
				 * to make silly mistakes, and SliceLayer repairs this as
				 * the last line of defense.
				 */
				if (value < rng[0])
					sliceNumber = rng[0];
				else if (value > rng[1])
					sliceNumber = rng[1];
				else
					sliceNumber=value;
				SetOutline();
			}
		}

		public double Position
		{
			// Fraction of the way from rng[0] to rng[1]. With rng = {100, 200}, a sliceNumber of
			// 150 gives 0.5.
			get { return (sliceNumber-rng[0])/(rng[1]-rng[0]); }
			set 
			{	
				// Snaps to whole steps of |rng[2]|. A positive step counts up from rng[0], and a
				// negative step counts down from rng[1]. With rng = {100, 200, 4} and value 0.51,
				// n = round(12.75) = 13, giving 152. With a step of -4, the same value gives 148.
				int n=Convert.ToInt32(Math.Round(value*(rng[1]-rng[0])/Math.Abs(rng[2])));
				double v = (rng[2]>0 ? rng[0]+n*rng[2] : rng[1]+n*rng[2]);
				v = Math.Max(v, rng[0]);
				v = Math.Min(v, rng[1]);
				SliceNumber = v;
			}
		}

		public override double distanceToPoint(ESRI.ArcGIS.Geometry.IPoint pnt)
		{
			UtilCS.Logger.log("Entered distanceToPoint");

			// The outline is rebuilt first, so the distance reflects the current slice number.
			SetOutline();
			ESRI.ArcGIS.Geometry.IProximityOperator proxOp = outline as ESRI.ArcGIS.Geometry.IProximityOperator;

			double dst = proxOp.ReturnDistance(pnt);
			UtilCS.Logger.log("Leaving distanceToPoint");
			return dst;
		}

		public double Length
		{
			get { return length; }
			set { length=value; }
		}

		public bool IsMovingSliceInMap
		{
			get { return isMovingSliceInMap; }
			set { isMovingSliceInMap=value; }
		}

		/// <summary>
		/// When the workspace, class, feature or field can't be found, the base lookup returns an
		/// empty string rather than null. That empty string passes this null check, and only
		/// RasterDirectory also rejects empty text.
		/// </summary>
		public string CubePath
		{
			get 
			{	
				UtilCS.Logger.log("Entered SliceLayer.CubePath.get()");
				string cubePath = getFeatureClassField("BrickFile");
				if (cubePath == null)
					return null;

				cubePath = UtilCS.Util.convertPathToAbsolutePath(workspace, cubePath);
				UtilCS.Logger.log("cubePath", cubePath);
				

				UtilCS.Logger.log("Leaving SliceLayer.CubePath.get()");


				return cubePath; 
			}
		}

		public string RasterDirectory
		{
			get 
			{	
				UtilCS.Logger.log("Entered SliceLayer.RasterDirectory.get()");
				string rasterDirectory = getFeatureClassField("RasterDirectory");
				if (rasterDirectory == null || rasterDirectory.Length == 0)
					return null;

				rasterDirectory = UtilCS.Util.convertPathToAbsolutePath(workspace, rasterDirectory);
				UtilCS.Logger.log("rasterDirectory", rasterDirectory);
				

				UtilCS.Logger.log("Leaving SliceLayer.RasterDirectory.get()");


				return rasterDirectory; 
			}
		}

		public string CubeSEGY
		{
			get 
			{	
				UtilCS.Logger.log("Entered SliceLayer.CubeSEGY.get()");
				string cubeSEGY = getFeatureClassField("SEGYFile");
				if (cubeSEGY == null)
					return null;

				cubeSEGY = UtilCS.Util.convertPathToAbsolutePath(workspace, cubeSEGY);

				UtilCS.Logger.log("Leaving SliceLayer.CubeSEGY.get()");

				return cubeSEGY; 
			}
		}

		public string CubeIndex
		{
			get 
			{	
				UtilCS.Logger.log("Entered SliceLayer.CubeIndex.get()");
				string cubeIndex = getFeatureClassField("IndexFile");
				if (cubeIndex == null)
					return null;

				cubeIndex = UtilCS.Util.convertPathToAbsolutePath(workspace, cubeIndex);

				UtilCS.Logger.log("Leaving SliceLayer.CubeIndex.get()");

				return cubeIndex; 
			}
		}

		public string CubeName
		{
			get 
			{	
				
				UtilCS.Logger.log("Entered SliceLayer.CubeName.get()");

				string cubeName = getFeatureClassField("Name");

				UtilCS.Logger.log("Leaving SliceLayer.CubeName.get()");

				return cubeName; 
				
			}
		}        

		public double SampleMin
		{
			get { return getFeatureClassFieldDouble("SampleMin"); }
		}

		public double SampleMax
		{
			get { return getFeatureClassFieldDouble("SampleMax"); }
		}

		/// <summary>
		/// Requires sliceType, xc and yc to be set, or it throws. Example for an inline slice:
		/// xc[0] = 0, xc[3] = 30, yc[0] = 0, yc[3] = 40 gives length 50 and normal (0.6, 0.8).
		/// Crosslines use corners 0→1 instead.
		/// </summary>
		public void calculateNormal()
		{
			UtilCS.Logger.log("Entered SliceLayer.calculateNormal()");

			if (sliceType == SliceLayer.SliceTypeE.PAST_LAST)
				throw new Exception("SliceLayer.calculateNormal(): sliceType is not set.");
			if (xc == null)
				throw new Exception("SliceLayer.calculateNormal(): xc is not set.");
			if (yc == null)
				throw new Exception("SliceLayer.calculateNormal(): yc is not set.");

			if (sliceType == SliceTypeE.INLINE)
			{
				double x = xc[3] - xc[0];
				double y = yc[3] - yc[0];
				length = Math.Sqrt(x*x + y*y);
				normal[0] = x/length;
				normal[1] = y/length;
				UtilCS.Logger.log("length", length);
				UtilCS.Logger.log("normal[0]", normal[0]);
				UtilCS.Logger.log("normal[1]", normal[1]);
			}
#region crossline
			else if (sliceType == SliceTypeE.CROSSLINE)
			{
				double x = xc[1] - xc[0];
				double y = yc[1] - yc[0];
				length = Math.Sqrt(x*x + y*y);
				normal[0] = x/length;
				normal[1] = y/length;
				UtilCS.Logger.log("length", length);
				UtilCS.Logger.log("normal[0]", normal[0]);
				UtilCS.Logger.log("normal[1]", normal[1]);
			}
#endregion
			UtilCS.Logger.log("Leaving SliceLayer.calculateNormal()");
		}

		#region IPersist

		public ESRI.ArcGIS.esriSystem.UID ID
		{
			get 
			{
				UIDClass retval = new UIDClass();
				// Matches the ProgId attribute on this class.
				retval.Value = "ToolbarProxy.SliceLayer";
				return retval;
			}
		}

		/// <summary>
		/// Reads fields in exactly the order Save writes them. Versions 1 and 2 open the workspace
		/// from a file path, and version 3 opens it from connection properties.
		/// </summary>
		public void Load(IVariantStream Stream)
		{

			UtilCS.Logger.log("Entered SliceLayer.Load()");
			UtilCS.Logger.log("useRelativePaths", UtilCS.Util.useRelativePaths());

			int fileVersion = (int)Stream.Read();
			if (fileVersion > currentFileVersion)
			{
				// A newer stream is left unread past its version number, and the layer reports
				// itself invalid.
				valid = false;
				return;
			}

			// SeismicLayer members:
			if (fileVersion < 3)
				LoadSeismicLayerFromPath(Stream);
			else
				LoadSeismicLayerFromConnection(Stream); 

			// SliceLayer members:
			aoi = Stream.Read() as ESRI.ArcGIS.Geometry.IEnvelope;
			length = (double)Stream.Read();
			UtilCS.Logger.log("length", length);

			rng = new double[3];
			UtilCS.Util.readVector(Stream, rng, "rng");

			sliceNumber = (double)Stream.Read();
			UtilCS.Logger.log("sliceNumber", sliceNumber);

			sliceType = (SliceTypeE)Stream.Read();
			UtilCS.Logger.log("sliceType", sliceType);
			
			spatialReference = Stream.Read() as ESRI.ArcGIS.Geometry.ISpatialReference;

			// The base part already read a visible flag. This second value overwrites it.
			visible=(bool)Stream.Read();
			
			xc = new double[4];
			UtilCS.Util.readVector(Stream, xc, "xc");

			yc = new double[4];
			UtilCS.Util.readVector(Stream, yc, "yc");

			// Version 1 streams have no native reference, so the unknown coordinate system default
			// stays.
			if (fileVersion >= 2)
				nativeSpatialReference = Stream.Read() as ESRI.ArcGIS.Geometry.ISpatialReference;
			

			// Must come after xc, yc, rng, sliceType and sliceNumber are read, since both calls
			// use them. A stored PAST_LAST type makes calculateNormal throw here.
			calculateNormal();
			SetOutline();

			UtilCS.Logger.log("Leaving SliceLayer.Load()");
		}
		
		public void Save(IVariantStream Stream)
		{
			UtilCS.Logger.log("Entered SliceLayer.Save()");
			
			// Always version 3, so the base part is written in connection form and the native
			// reference is always included.
			Stream.Write(currentFileVersion);			 

			// SeismicLayer members:
			SaveSeismicLayer(Stream); 

			// SliceLayer members:
			Stream.Write(aoi);
			Stream.Write(length);			
			UtilCS.Util.writeVector(Stream, rng);
			Stream.Write(sliceNumber);
			Stream.Write(sliceType);
			Stream.Write(spatialReference);
			Stream.Write(visible);
			UtilCS.Util.writeVector(Stream, xc);
			UtilCS.Util.writeVector(Stream, yc);
			Stream.Write(nativeSpatialReference);

			UtilCS.Logger.log("Leaving SliceLayer::Save()");
		}

		#endregion IPersist
       
    }
}
