using System;
using System.Text;

namespace Privifen.Library.Data
{
	/// <summary>
	/// The parameters of a DataCommand.
	/// </summary>
	[Serializable()]
	public class ParameterCollection : System.Collections.CollectionBase
	{
		public Parameter this[int index]
		{
			get { return (Parameter)this.List[index]; }
			set { this.List[index] = value; }
		}

		public Parameter Add(Parameter val)
		{
			this.List.Add(val);
			return val;
		}

		/// <summary>
		/// Makes this collection hold a copy of each parameter of the source.
		/// </summary>
		public void Copy(ParameterCollection source)
		{
			this.Clear();
			foreach (Parameter parameter in source)
			{
				this.Add(parameter.Clone());
			}
		}

		/// <summary>
		/// The parameters as name=value pairs joined by '&amp;', for example "team=home&amp;period=2".
		/// </summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			foreach (Parameter parameter in this)
			{
				if (text.Length > 0)
				{
					text.Append('&');
				}
				text.Append(parameter.ToString());
			}
			return text.ToString();
		}
	}
}
