/*
 * Holds a named value and renders it as "name=value" query text, where an array or ArrayList value
 * is joined with ArraySeparator ('|' unless changed). ToQueryValue builds that text through
 * ArrayToQueryValue. Equality, the == and != operators, and hashing all compare that rendered text
 * rather than the fields, so two parameters are equal when they print the same.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Privifen.Library.Data
{
	#region Public Types
	public class Parameter : ICloneable
	{
		#region Constructors
		public Parameter()
		{}

		public Parameter(string parameterName, object parameterValue)
		{
			ParameterName = parameterName;
			ParameterValue = parameterValue;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// ParameterValue must not be null, because GetType is called on it first. An array or
		/// ArrayList becomes a joined string; any other value is returned unchanged.
		/// </summary>
		public object ToQueryValue()
		{
			Type valueType = ParameterValue.GetType();
			if (valueType.IsArray)
			{
				return ArrayToQueryValue((Array) ParameterValue);
			}
			else if (ParameterValue is ArrayList)
			{
				return ArrayToQueryValue(((ArrayList) ParameterValue).ToArray());
			}
			else
				return ParameterValue;
		}

		/// <summary>
		/// Copies references only, so a clone shares the same value object; an array value is not
		/// duplicated.
		/// </summary>
		public void Copy(Parameter source)
		{
			ParameterName = source.ParameterName;
			ParameterValue = source.ParameterValue;
			ArraySeparator = source.ArraySeparator;
		}
		#endregion // Public Methods

		#region ICloneable Members

		public Parameter Clone()
		{
			Parameter parameter = new Parameter();
			parameter.Copy(this);
			return parameter;
		}

		object System.ICloneable.Clone()
		{
			return Clone();
		}

		#endregion

		#region Private Methods
		private string ArrayToQueryValue(Array parameterList)
		{
			StringBuilder retVal = new StringBuilder();
			int count = 0;
			foreach (object each in parameterList)
			{
				// Counted by item, not by text, so an empty leading item keeps its separator.
				if (count++ > 0)
				{
					retVal.Append(ArraySeparator);
				}

				// An XmlText item contributes its Value, not its type name. For example, name
				// "ids" with the value {1, 2, 3} renders as "ids=1|2|3".
				XmlText xmlText = each as XmlText;
				if (xmlText != null)
				{
					retVal.Append(xmlText.Value);
				}
				else
					retVal.Append(each.ToString());
			}
			return retVal.ToString();
		}
		#endregion // Private Methods

		#region Public Operators
		/// <summary>
		/// Object.Equals treats two nulls as equal and one null as unequal, and otherwise calls the
		/// instance Equals below.
		/// </summary>
		public static bool operator == (Parameter parameterA, Parameter parameterB)
		{
			return Object.Equals(parameterA, parameterB);
		}

		public static bool operator != (Parameter parameterA, Parameter parameterB)
		{
			return !Object.Equals(parameterA, parameterB);
		}

		/// <summary>
		/// Compares this parameter's text with compare.ToString() case-sensitively, so a plain
		/// string "ids=1|2|3" also counts as equal.
		/// </summary>
		public override bool Equals(object compare)
		{
            int compareResult = string.Compare(this.ToString(), compare.ToString(), false, CultureInfo.InvariantCulture);
			if (compareResult == 0)
				return true;

			return false;
		}

		/// <summary>
		/// Lowercasing still gives text that is equal under the case-sensitive Equals the same
		/// hash.
		/// </summary>
		public override int GetHashCode()
		{
			return ToString().ToLower(CultureInfo.InvariantCulture).GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0}={1}", ParameterName, ToQueryValue().ToString());
		}
		#endregion

		#region Properties
		public string ParameterName
		{
			set { parameterName = value; }
			get { return parameterName; }
		}

		public object ParameterValue
		{
			set { parameterValue = value; }
			get { return parameterValue; }
		}

		public char ArraySeparator
		{
			set { arraySeparator = value; }
			get { return arraySeparator; }
		}
		#endregion
		#region Instance Data
		/// <summary>
		/// Used for new instances and for Clone, which copies the separator as well.
		/// </summary>
		private const char defaultArraySeparator = '|';
		private string parameterName;
		private object parameterValue;
		private char arraySeparator = defaultArraySeparator;
		#endregion
	}
	#endregion // Paramter
}
