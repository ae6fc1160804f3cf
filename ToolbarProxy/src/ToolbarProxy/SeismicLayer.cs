//----------------------------------------------------------------------------
// Purpose: This is the base class for both BaseMapLayer and SliceLayer.
//----------------------------------------------------------------------------
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ToolbarProxy
{
	/// <summary>
	/// Abstract base for the seismic map layers. Holds the geodatabase location of the layer's
	/// feature (workspace, feature class, OID), its display settings, and the shared persistence
	/// that subclasses call before writing their own members.
	/// </summary>
	public abstract class SeismicLayer : ISeismicLayer
    {
        #region members
        /// <summary>
        /// Geodatabase workspace containing the feature class.
        /// </summary>
        protected IWorkspace workspace = null;

        /// <summary>
        /// The name of the feature class.
        /// </summary>
        protected string featureClassName;
       
        /// <summary>
        /// The ID of the feature in the feature class.
        /// </summary>
        protected int oid;

        /// <summary>
        /// The name of the layer
        /// </summary>
        protected string name;
        
        /// <summary>
        /// True if the layer is visible in the displayed map.
        /// </summary>
        protected bool visible;

        /// <summary>
        /// True if the layer is currently active i e the selected layer.
        /// </summary>
        protected bool isActive = false;
        
        /// <summary>
        /// The recommended minimum sample value for visualization.
        /// </summary>
        protected double sampleMinEffective;
        
        /// <summary>
        /// The recommended maximum sample value for visualization.
        /// </summary>
        protected double sampleMaxEffective;
        
        /// <summary>
        /// True if the color ramp should displayed in reversed order.
        /// </summary>
        bool reverseColorRamp = false;

        /// <summary>
        /// Defines which "Contour colors" to use when displaying the base map
        /// </summary>
        string colorRamp;

        /// <summary>
        /// True if the layer should be drawn from a graphics cache.
        /// </summary>
        protected bool cached = false;

        /// <summary>
        /// The maximum visible scale i e if the map is zoomed in beyond
        /// this value the data will not be drawn.
        /// </summary>
        protected double maximumScale;

        /// <summary>
        /// The minimum visible scale i e if the map is zoomed out beyond
        /// this value the data will not be drawn.
        /// </summary>
        protected double minimumScale;

		/// <summary>
		/// If false, color ramp will be aligned to minValue of layer. Otherwise
		/// color ramp wil be symetric relative to zero.
		/// </summary>
        bool zeroCenterColorRamp = true;

        /// <summary>
        /// Backing list for the layer-extension methods below. The order of insertion is the index
        /// used by get_Extension and RemoveExtension.
        /// </summary>
        protected List<object> Extensions = new List<object>();
        #endregion

        /// <summary>
        /// Abstract method. Reimplemented by sub classes. (SliceLayer, BaseMapLayer)
        /// </summary>
        public abstract double distanceToPoint(ESRI.ArcGIS.Geometry.IPoint pnt);

        #region properties
        public IWorkspace Workspace
        {
            get { return workspace; }
            set { workspace = value; }
        }

        public string workspacePathName
        {
            // Throws if no workspace has been set or loaded yet.
            get { return workspace.PathName; }
        }
        
        public string FeatureClassName
        {
            get { return featureClassName; }
            set 
            {
                UtilCS.Logger.log("SeismicLayer.FeatureClassName.set", value);
                featureClassName = value;
            }
        }
        
        public int OID
        {
            get { return oid; }
            set { oid = value; }
        }
        
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        /// <summary>
        /// Returns the ID of the first extension that is an ILayerIdentificationExtClass. Returns
        /// -1 when the list is null or has no such extension.
        /// </summary>
        static int findLayerID(ESRI.ArcGIS.Carto.ILayerExtensions extensions)
        {
            if (extensions != null)
            {
                for (int n = 0; n < extensions.ExtensionCount; n++)
                {
                    ILayerIdentificationExtClass layerIDExt = extensions.Extension[n] as ILayerIdentificationExtClass;
                    if (layerIDExt != null)
                        return layerIDExt.ID;
                }
            }

            return -1;
        }


        public int Guid
        {
            get
            {
                // The cast gives null unless the concrete layer implements ILayerExtensions, and
                // then the result is -1.
                return findLayerID(this as ESRI.ArcGIS.Carto.ILayerExtensions); // map layer position vs selected map layer
            }
        }


        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        public double SampleMinEffective
        {
            get { return sampleMinEffective; }
            set { sampleMinEffective = value; }
        }

        public double SampleMaxEffective
        {
            get { return sampleMaxEffective; }
            set { sampleMaxEffective = value; }
        }

        public bool ZeroCenterColorRamp
        {
            get { return zeroCenterColorRamp; }
            set { zeroCenterColorRamp = value; }
        }

        public bool ReverseColorRamp
		{
			get { return reverseColorRamp; }
			set { reverseColorRamp = value; }
		}

		public string ColorRamp
		{
            get 
            {
                UtilCS.Logger.log("SeismicLayer.ColorRamp.get");
                return colorRamp; 
            }
            set 
            {
                UtilCS.Logger.log("SeismicLayer.ColorRamp.set, name", value);
                colorRamp = value; 
            }
		}

        public bool Cached
        {
            get { return cached; }
            set { cached = value; }
        }

        public double MaximumScale
        {
            get { return maximumScale; }
            set { maximumScale = value; }
        }

        public double MinimumScale
        {
            get { return minimumScale; }
            set { minimumScale = value; }
        }
        #endregion

        #region Extenions handling
        public void AddExtension(object ext)
		{
			Extensions.Add(ext);
		}

		public int ExtensionCount
		{
			get { return Extensions.Count; }
		}

		/// <summary>
		/// Removing an extension shifts the indexes of every later extension down by one.
		/// </summary>
		public void RemoveExtension(int Index)
		{
			Extensions.RemoveAt(Index);

		}

		public object get_Extension(int Index)
		{
			return Extensions[Index];
		}
		#endregion

		#region persistence
		/// <summary>
		/// The write order here must match LoadSeismicLayerFromConnection followed by LoadSeismicLayer field
		/// for field. Any change needs a new file version in the subclass.
		/// </summary>
		public void SaveSeismicLayer(IVariantStream Stream)
    {
        UtilCS.Logger.log("Entered SeismicLayer.SaveSeismicLayer()");

        // The workspace type and connection properties are stored instead of a path so the
        // workspace can be reopened through its factory. This throws if Workspace is null.
        ESRI.ArcGIS.Geodatabase.esriWorkspaceType workspaceType = Workspace.WorkspaceFactory.WorkspaceType;
        IPropertySet2 conn = Workspace.ConnectionProperties as IPropertySet2;
        Stream.Write(workspaceType);
        Stream.Write(conn); 

        Stream.Write(featureClassName);
        UtilCS.Logger.log("featureClassName", featureClassName);

        Stream.Write(oid);
        UtilCS.Logger.log("oid", oid);

        Stream.Write(name);
        UtilCS.Logger.log("name", name);

        // A fixed -1 keeps the guid slot in the stream layout. The loader reads it and then
        // discards it.
        Stream.Write(-1);
        UtilCS.Logger.log("guid", oid);

        Stream.Write(visible);
        UtilCS.Logger.log("visible", visible);

        Stream.Write(isActive);
        UtilCS.Logger.log("isActive", isActive);

        Stream.Write(sampleMinEffective);
        UtilCS.Logger.log("sampleMinEffective", sampleMinEffective);

        Stream.Write(sampleMaxEffective);
        UtilCS.Logger.log("sampleMaxEffective", sampleMaxEffective);

        Stream.Write(zeroCenterColorRamp);
        UtilCS.Logger.log("zeroCenterColorRamp", zeroCenterColorRamp);

        Stream.Write(reverseColorRamp);
        UtilCS.Logger.log("reverseColorRamp", reverseColorRamp);

        Stream.Write(colorRamp);

        UtilCS.Logger.log("Leaving SeismicLayer.SaveSeismicLayer()");
    }

		/// <summary>
		/// Reads the older layout, which starts with a workspace path string instead of a type plus
		/// connection properties. The path is resolved to absolute and always opened as a local
		/// database workspace.
		/// </summary>
		public void LoadSeismicLayerFromPath(IVariantStream Stream)
		// Load version 1 or 2
		{
			UtilCS.Logger.log("Entered SeismicLayer.LoadSeismicLayerFromPath()");

			string workspacePath = Stream.Read() as string;
			workspacePath = UtilCS.Util.convertPathToAbsolutePath(workspacePath);
            UtilCS.Logger.log("workspacePath", workspacePath);
            
			IWorkspaceFactory workspaceFactory = UtilCS.Util.workspaceFactory(ESRI.ArcGIS.Geodatabase.esriWorkspaceType.esriLocalDatabaseWorkspace);
			Workspace = workspaceFactory.OpenFromFile(workspacePath, 0);

			LoadSeismicLayer(Stream);
            
			UtilCS.Logger.log("Leaving SeismicLayer.LoadSeismicLayerFromPath()");
		}

		/// <summary>
		/// Reads the layout written by SaveSeismicLayer: the workspace type, then the connection
		/// properties, then the common members.
		/// </summary>
		public void LoadSeismicLayerFromConnection(IVariantStream Stream)
		// Load version 2 or 3
		{
			UtilCS.Logger.log("Entered SeismicLayer.LoadSeismicLayerFromConnection()");

			ESRI.ArcGIS.Geodatabase.esriWorkspaceType workspaceType = (ESRI.ArcGIS.Geodatabase.esriWorkspaceType)Stream.Read();
			IPropertySet2 conn = Stream.Read() as IPropertySet2;


			IWorkspaceFactory workspaceFactory = UtilCS.Util.workspaceFactory(workspaceType);
			
			Workspace = workspaceFactory.Open(conn, 0);
		

			LoadSeismicLayer(Stream);

			UtilCS.Logger.log("Leaving SeismicLayer.LoadSeismicLayerFromConnection()");
		}

		
		/// <summary>
		/// Reads the common members in exactly the order SaveSeismicLayer writes them. The casts
		/// throw if the stream holds a different type in any slot.
		/// </summary>
		public void LoadSeismicLayer(IVariantStream Stream)
		// Load SeismicLayer members.
		{
			UtilCS.Logger.log("Entered SeismicLayer.LoadSeismicLayer() useRelativePaths = " 
				+ UtilCS.Util.useRelativePaths().ToString());

			featureClassName = Stream.Read() as string;
			UtilCS.Logger.log("featureClassName", featureClassName);
			oid = Convert.ToInt32(Stream.Read());
			UtilCS.Logger.log("oid", oid);

			name = Stream.Read() as string;
			UtilCS.Logger.log("name", name);

			// The stored guid is read only to advance the stream. It is not applied to the layer.
			int guid = (int)Stream.Read();
			UtilCS.Logger.log("guid", guid);

			visible = (bool)Stream.Read();
			UtilCS.Logger.log("visible", visible);

			isActive = (bool)Stream.Read();
			UtilCS.Logger.log("isActive", isActive);
			
			// A restored layer always starts inactive, whatever value was saved.
			isActive = false; // never restore isActive

			sampleMinEffective = (double)Stream.Read();
			UtilCS.Logger.log("sampleMinEffective", sampleMinEffective);
			
			sampleMaxEffective = (double)Stream.Read();
			UtilCS.Logger.log("sampleMaxEffective", sampleMaxEffective);
			
			zeroCenterColorRamp = (bool)Stream.Read();
            UtilCS.Logger.log("zeroCenterColorRamp", zeroCenterColorRamp);

			reverseColorRamp = (bool)Stream.Read();
			UtilCS.Logger.log("reverseColorRamp", reverseColorRamp);

			// If a saved ramp name is no longer known, it falls back to the default name, so
			// ColorRamp never keeps an unknown name after a load.
			colorRamp = Stream.Read() as string;
			if (ColorRamps.getColorRampIndexFromName(colorRamp) < 0)
			{
				UtilCS.Logger.log("color ramp: " + colorRamp + " has been deleted, reverting to default color ramp.");
				colorRamp = ColorRamps.getDefaultColorRampName();
			}

			UtilCS.Logger.log("Leaving SeismicLayer.LoadSeismicLayer()");
		}
        #endregion
        #region database methods
        #region properties read from FeatureClass
        /// <summary>
        /// Returns null when the field is absent, null or DBNull. Returns an empty string on
        /// workspace, feature class or feature lookup failures.
        /// </summary>
        public string URL
        {
            get
            {
                UtilCS.Logger.log("Entered SliceLayer.URL.get()");
                return getFeatureClassField("URL");
            }
        }


        /// <summary>
        /// Reads one field of the feature with ID oid from featureClassName. Every lookup failure
        /// returns an empty string, not null, so callers cannot tell a failure from an empty field
        /// value. The feature class is reopened on every call.
        /// </summary>
        private object getFeatureClassFieldObject(string FieldName)
        {
            IWorkspace ws = Workspace;
            if (ws == null)
            {
                UtilCS.Logger.log("Could not open FileGDBWorkspace.");
                return "";
            }

            IFeatureWorkspace fws = ws as IFeatureWorkspace;
            if (fws == null)
            {
                UtilCS.Logger.log("Workspace is not a IFeatureWorkspace.");
                return "";
            }

            UtilCS.Logger.log("FeatureClassName", featureClassName);
            IFeatureClass fc = fws.OpenFeatureClass(featureClassName);
            if (fc == null)
            {
                UtilCS.Logger.log("Could not open featureclass.");
                return "";
            }

            UtilCS.Logger.log("oid", oid);
            IFeature feature = fc.GetFeature(oid);
            if (feature == null)
            {
                UtilCS.Logger.log("Could not get feature.");
                return "";
            }

            int fieldIndex = fc.FindField(FieldName);
            if (fieldIndex < 0)
            {
                UtilCS.Logger.log("Could not find field: " + FieldName);
                return "";
            }


            return feature.Value[fieldIndex];
        }

        protected string getFeatureClassField(string FieldName)
        {
            object o = getFeatureClassFieldObject(FieldName);

            // Null and DBNull both map to null. The empty-string failure result passes through as
            // "".
            if (o == null || o == System.DBNull.Value) return null;

            return o.ToString();
        }

        public double getFeatureClassFieldDouble(string FieldName)
        {
            object o = getFeatureClassFieldObject(FieldName);
            if (o == null || o == System.DBNull.Value) return Double.NaN;

            try
            {
                return Convert.ToDouble(o);
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }
        #endregion
        #endregion
        }
    }
