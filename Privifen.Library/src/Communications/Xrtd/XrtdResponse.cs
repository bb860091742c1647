/*
 * Represents a response: a status code and description on top of the shared message parts.
 * InitialLine writes "RESPONSE" or, for Http, the version before the code and description.
 * BuildHttpErrorPage gives an Http error response a small HTML body and turns a bodiless OK into
 * no-content.
 */
using System;
using System.Text;

namespace Privifen.Library.Communications.Xrtd
{
	public class XrtdResponse : XrtdMessage
	{
		#region Properties
		private int statusCode;
		private string statusDescrip;

		public XrtdResponse()
		{
		}

		public override void CopyTo(XrtdMessage message)
		{
			base.CopyTo (message);
			XrtdResponse response = message as XrtdResponse;
			if(response != null)
			{
				response.StatusCode = StatusCode;
				response.StatusDescription = StatusDescription;
			}
		}

		public override string InitialLine
		{
			get
			{
				StringBuilder line = new StringBuilder();

				// Example: code 404 with description "Not Found" gives "HTTP/1.1 404 Not Found"
				// for Http and "RESPONSE 404 Not Found" otherwise.
				if (Scheme == XrtdScheme.Http) line.Append(Version);
				else line.Append("RESPONSE");

				line.Append(" ");
				line.Append(statusCode);
				line.Append(" ");
				line.Append(statusDescrip);
				
				return line.ToString();
			}
		}

		public int StatusCode
		{
			get{return statusCode;}
			set
			{
				statusCode = value;
				// The default description is filled only when none is set, so a later code change
				// keeps the earlier text; SetStatus replaces both.
				if(statusDescrip == null) statusDescrip = XrtdStatus.StatusMessage(statusCode);
			}
		}

		public string StatusDescription
		{
			get{return statusDescrip;}
			set{statusDescrip = value;}
		}
		#endregion properties

		public void SetStatus(int status)
		{
			this.statusCode = status;
			statusDescrip = XrtdStatus.StatusMessage(status);
		}

		public void BuildHttpErrorPage()
		{
			if(Scheme != XrtdScheme.Http) return;
			if(Body != null) return;
			// Responses below 300 get no page, and OK without a body becomes no-content.
			if(StatusCode < 300)
			{
				if(StatusCode == XrtdStatus.CodeOk && Body == null) SetStatus(XrtdStatus.CodeNoContent);
				return;
			}
			StringBuilder page = new StringBuilder();
			page.Append("<HTML>\r\n");
			page.Append("\t<HEAD>\r\n");
			page.Append("\t\t<TITLE>");
			page.Append(string.Format("{0} {1}", StatusCode.ToString(), StatusDescription));
			page.Append("</TITLE>\r\n");
			page.Append("\t</HEAD>\r\n");
			page.Append("\t<BODY>\r\n");
			page.Append("\t\t<H1>");
			page.Append(string.Format("{0} {1}", StatusCode.ToString(), StatusDescription));
			page.Append("</H1>\r\n");
			page.Append("\t</BODY>\r\n");
			page.Append("</HTML>\r\n");
			// Content-Length is set here so ToString does not need to measure the new body.
			byte[] bodyBytes = System.Text.Encoding.ASCII.GetBytes(page.ToString());
			Body = new System.IO.MemoryStream(bodyBytes);
			ContentLength = bodyBytes.Length.ToString();
			ContentType = "text/html";
		}
	}
}
