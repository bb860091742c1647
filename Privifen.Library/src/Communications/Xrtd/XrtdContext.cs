/*
 * Pairs one request with its response so both travel as a single object; the parameterless
 * constructor leaves both null until the properties are set.
 */
namespace Privifen.Library.Communications.Xrtd
{
	public class XrtdContext
	{
		private XrtdRequest   request;
		private XrtdResponse  response;

		public XrtdContext()
		{}

		public XrtdContext(XrtdRequest request, XrtdResponse response)
		{
			this.request = request;
			this.response = response;
		}

		public XrtdRequest Request
		{
			get { return this.request; }
			set { this.request = value; }
		}

		public XrtdResponse Response
		{
			get { return this.response; }
			set { this.response = value; }
		}
	}
}
