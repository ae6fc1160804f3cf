using ESRI.ArcGIS.Geodatabase;

namespace UtilCS
{
	public class FieldUtil
	{
		/// <summary>
		/// Get value of a field
		/// </summary>
		/// <param name="fc">Feature class that holds the field</param>
		/// <param name="f">Feature with field</param>
		/// <param name="name">Name of field</param>
		/// <param name="value">Value os the field of the feature</param>
		/// <returns>If the field name exists in the feature class, returns true, otherwise it returns false</returns>
		public static bool getField(IFeatureClass fc, IFeature f, string name, ref object value)
		{
			// Returns false only when the field does not exist. In that case value is left
			// unchanged.
			int idx = fc.FindField(name);
			if (idx < 0)
			{
				return false;
			}

			// A null field value comes back as DBNull, not null.
			value = f.get_Value(idx);
			return true;
		}

		/// <summary>
		/// Get a field value of type string
		/// </summary>
		/// <param name="fc">Feature class that holds the field</param>
		/// <param name="f">Feature with field</param>
		/// <param name="name">Name of field</param>
		/// <param name="s">Value of field</param>
		/// <returns>If the field name exists in the feature class, returns true, otherwise it returns false</returns>
		public static bool getFieldString(IFeatureClass fc, IFeature f, string name, ref string s)
		{
			int idx = fc.FindField(name);
			if (idx < 0)
			{
				return false;
			}

			var obj = f.get_Value(idx);
			// A DBNull value becomes "" here. A null value would throw.
			s = obj.ToString();
			return true;
		}

		/// <summary>
		/// Get a field value of type int
		/// </summary>
		/// <param name="fc">Feature class that holds the field</param>
		/// <param name="f">Feature with field</param>
		/// <param name="name">Name of field</param>
		/// <param name="i">Value of field</param>
		/// <returns>If the field name exists in the feature class, returns true, otherwise it returns false</returns>
		public static bool getFieldInt(IFeatureClass fc, IFeature f, string name, ref int i)
		{
			int idx = fc.FindField(name);
			if (idx < 0)
			{
				return false;
			}

			var obj = f.get_Value(idx);
			// Convert.ToInt32 throws for DBNull and for values that do not fit. Doubles are
			// rounded rather than truncated.
			i = System.Convert.ToInt32(obj);
			return true;
		}

		/// <summary>
		/// Get a field value of type double
		/// </summary>
		/// <param name="fc">Feature class that holds the field</param>
		/// <param name="f">Feature with field</param>
		/// <param name="name">Name of field</param>
		/// <param name="d">Value of field</param>
		/// <returns>If the field name exists in the feature class, returns true, otherwise it returns false</returns>
		public static bool getFieldDouble(IFeatureClass fc, IFeature f, string name, ref double d)
		{
			int idx = fc.FindField(name);
			if (idx < 0)
			{
				return false;
			}

			var obj = f.get_Value(idx);
			d = System.Convert.ToDouble(obj);
			return true;
		}

		/// <summary>
		/// Checks if a field exists in a feature class
		/// </summary>
		/// <param name="fc">Feature class that holds the field</param>
		/// <param name="f">Feature with field</param>
		/// <param name="name">Name of field</param>
		/// <returns></returns>
		public static bool hasField(IFeatureClass fc, IFeature f, string name)
		{
			// The feature argument is not used; only the class schema is checked.
			int idx = fc.FindField(name);
			if (idx < 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Get value of a field
		/// </summary>
		/// <param name="f">Feature with field</param>
		/// <param name="name">Name of field</param>
		/// <param name="value">Value os the field of the feature</param>
		/// <returns>If the field name exists in the feature class, returns true, otherwise it returns false</returns>
		public static bool getField(IFeature f, string name, ref object value)
		{
			// If the feature's class is not an IFeatureClass, fc is null and the call below
			// throws.
			var fc = f.Class as IFeatureClass;
			return getField(fc, f, name, ref value);
		}

		/// <summary>
		/// A simplier way to get the value of a string field
		/// </summary>
		/// <param name="f">Feature with field</param>
		/// <param name="name">Name of field</param>
		/// <param name="value">Value of field</param>
		/// <returns>If the field name exists in the feature class, returns true, otherwise it returns false</returns>
		public static bool getStringField(IFeature f, string name, ref string value)
		{
			var fc = f.Class as IFeatureClass;
			object obj = null;
			if (!getField(fc, f, name, ref obj))
			{
				return false;
			}

			value = obj.ToString();
			return true;
		}
	}
}
