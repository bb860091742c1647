namespace Privifen.Library.Communications.Xrtd
{
	/// <summary>
	/// The sources of an XrtdEngine.
	/// </summary>
	[System.Serializable()]
	public class XrtdSourceCollection : System.Collections.CollectionBase
	{
		public XrtdSourceCollection()
		{
		}

		public int Add(XrtdSource val)
		{
			return this.List.Add(val);
		}
	}
}
