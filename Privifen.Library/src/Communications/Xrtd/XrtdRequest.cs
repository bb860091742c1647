/*
 * Represents a request: method, url and remote endpoint on top of the shared message parts.
 * Assigning Url splits off the query string, unescapes each key=value pair into a header and lets
 * a method parameter replace the method. InitialLine renders the request line with spaces escaped.
 * Signing hashes the lowercased url and chosen header values together with the body bytes, so Sign
 * and VerifySignature must be given the same flags and header list.
 */
using System;
using System.IO;
using System.Text;
using System.Net;

using Privifen.Library.Tools;
using Privifen.Library.Security;

namespace Privifen.Library.Communications.Xrtd
{
	public class XrtdRequest : XrtdMessage
	{
		private string method;
		private string url;
		private IPEndPoint remoteIpEndPoint;

		public XrtdRequest()
		{
		}

		public override void CopyTo(XrtdMessage message)
		{
			base.CopyTo (message);
			XrtdRequest request = message as XrtdRequest;
			if(request != null)
			{
				request.Url = Url;
				request.Method = Method;
				request.remoteIpEndPoint = remoteIpEndPoint;
			}
		}

		/// <summary>
		/// Prepare a url for publishing.
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public static string EncodeUrl(string url)
		{
			// Only spaces are escaped, so "/a b" and "/a%20b" round-trip through DecodeUrl.
			return url == null ? null : url.Replace(" ", "%20");
		}

		/// <summary>
		/// Restore a url that was prepared for publishing.
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public static string DecodeUrl(string url)
		{
			return url == null ? null : url.Replace("%20", " ");
		}

		public IPEndPoint RemoteIpEndPoint => remoteIpEndPoint;

	    public void SetRemoteIpEndPoint(IPEndPoint remoteIpEndPoint)
		{
			// Stores a new endpoint, so later changes to the caller's object do not affect the
			// request.
			this.remoteIpEndPoint = new IPEndPoint(remoteIpEndPoint.Address, remoteIpEndPoint.Port);
		}



		public override string InitialLine
		{
			get
			{
				// Example: method "GET", url "/a b" gives "GET /a%20b HTTP/1.1" for Http and "GET
				// /a%20b" otherwise.
				StringBuilder line = new StringBuilder(method);
				line.Append(" ");
				line.Append(EncodeUrl(url));
				if (Scheme == XrtdScheme.Http)
				{
					line.Append(" ");
					line.Append(Version);
				}
				return line.ToString();
			}
		}

		public string Method
		{
			get{return method;}
			set{method = value;}
		}

		public string Url
		{
			get
			{
				// An unset or empty url reads as "/".
				if(url == null || url == string.Empty) return "/";
				return url;
			}
			set
			{
				// The value must not be null.
				int queryStart = value.IndexOf('?');
				if(queryStart < 0) url = value;
				else
				{
					url = value.Substring(0, queryStart);
					string queryString = value.Substring(queryStart+1, value.Length-(queryStart+1));
					string[] parts = queryString.Split('&');
					for(int i=0; i<parts.Length; i++)
					{
						// Example "/p?a=1&b=x%20y&=z&c" gives url "/p" and headers a=1 and b="x
						// y"; "=z" with an empty name and "c" without '=' are skipped.
						queryStart = parts[i].IndexOf('=');
						if(queryStart <= 0) continue;
						Headers.Add(XrtdMessage.HexUnescape(parts[i].Substring(0, queryStart)).Trim(), XrtdMessage.HexUnescape(parts[i].Substring(queryStart+1, parts[i].Length-(queryStart+1))).Trim());
					}
					// Headers match names without regard to case, so "?METHOD=post" also sets
					// Method to "POST"; the header is removed so it is not sent on.
					string newMethod = Headers["method"];
					if(newMethod != null)
					{
						method = newMethod.ToUpper();
						Headers.Remove("method");
					}
				}
			}
		}

		public byte[] CreateHash(bool hashUrl, bool hashBody, params string[] hashHeaders)
		{
			StringBuilder sb = new StringBuilder();
			if(hashUrl) sb.Append(Url);
			// A missing header adds nothing, and values are concatenated without separators in the
			// order given.
			foreach(string header in hashHeaders) sb.Append(Headers[header]);
			MemoryStream ms = new MemoryStream();
			StreamWriter writer = new StreamWriter(ms, System.Text.Encoding.Unicode);
			// The text is lowercased and written as UTF-16 before the raw body bytes are appended.
			writer.Write(sb.ToString().ToLower());
			writer.Flush();
			if(hashBody && Body != null) StreamTools.CopyStream(Body, ms);
			byte[] data = ms.ToArray();
			ms.Close();
			return AsymmetricEncryption.CreateHash(data);
		}

		public void Sign(string keyInfo, bool hashUrl, bool hashBody, params string[] hashHeaders)
		{
			this.Signature = AsymmetricEncryption.SignToString(keyInfo, CreateHash(hashUrl, hashBody, hashHeaders));
		}

		public bool VerifySignature(string keyInfo, bool hashUrl, bool hashBody, params string[] hashHeaders)
		{
			// A missing or empty signature fails without calling verification.
			if(this.Signature == null || this.Signature.Length < 1) return false;
			return AsymmetricEncryption.VerifySignature(keyInfo, CreateHash(hashUrl, hashBody, hashHeaders), this.Signature);
		}

	}
}
