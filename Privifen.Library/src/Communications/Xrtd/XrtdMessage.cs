/*
 * Holds the parts shared by requests and responses: a case-insensitive header collection through
 * which most properties read and write, a scheme that selects the version text, a body stream and
 * a time stamp. ToString renders the initial line supplied by the subclass, the headers and a
 * blank line, and WriteTo follows that text with the raw body bytes. Header values are stored as
 * strings and the typed getters parse them on every read. Static helpers unescape percent-encoded
 * query text, decoding runs of escaped bytes as UTF-8, and build a full url from a partial host
 * string.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Specialized;

using Privifen.Library.Tools;

namespace Privifen.Library.Communications.Xrtd
{
	public abstract class XrtdMessage : IDisposable
	{
		private NameValueCollection headers;
		private XrtdScheme scheme;
		private Stream streamBody;
		private DateTime timeStamp;

		public abstract string InitialLine
		{
			get;
		}
		
		public XrtdMessage()
		{
		}

		public void Dispose()
		{
			// Closes the body stream, so a message must not be disposed while another object still
			// reads its Body.
			if(streamBody != null) streamBody.Close();
		}

		public void SaveAs(string filename, bool includeHeaders)
		{
			// File.Create overwrites an existing file; with includeHeaders the file gets the full
			// wire form, otherwise only the body bytes.
			using(FileStream file = File.Create(filename))
			{
				if(includeHeaders) WriteTo(file);
				else if(Body != null) StreamTools.CopyStream(Body, file);
			}
		}

		public virtual void CopyTo(XrtdMessage message)
		{
			message.TimeStamp = this.TimeStamp;
			// Scheme is set before headers are copied because its setter resets the Version
			// header; the loop then restores the source's Version. The body is not copied.
			message.Scheme = this.Scheme;
			foreach(string key in Headers.Keys)
			{
				message.Headers[key] = Headers[key];
			}
		}
		#region Properties
		public XrtdScheme Scheme
		{
			get{return scheme;}
			set
			{
				scheme = value;
				// Removing Version first makes the getter fall back to the scheme's default, which
				// is then stored, so any earlier explicit version is replaced: Http gives
				// "HTTP/1.1", anything else "XRTD/1.0".
				Headers.Remove("Version");
				string version = Version; // Will be the correct version.
				Version = version;
			}
		}

		public NameValueCollection Headers
		{
			get
			{
				// Created lazily, so Headers never returns null.
				if(headers == null) headers = new NameValueCollection();
				return headers;
			}
		}

		public String UserAgent
		{
			get{return Headers["User-Agent"];}
			set{Headers["User-Agent"] = value;}
		}

		public String Host
		{
			get{return Headers["Host"];}
			set{Headers["Host"] = value;}
		}

		public String Server
		{
			get{return Headers["Server"];}
			set{Headers["Server"] = value;}
		}

		public String ContentType
		{
			get{return Headers["Content-Type"];}
			set{Headers["Content-Type"] = value;}
		}

		public String ContentLength
		{
			get{return Headers["Content-Length"];}
			set{Headers["Content-Length"] = value;}
		}

		/// <summary>
		/// Only the string ContentLength is serialized; this typed view parses the same header.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public long ContentLengthValue
		{
			// A missing header reads as 0, since Convert.ToInt64 returns 0 for null.
			get{return GetHeaderLong("Content-Length");}
			set{Headers["Content-Length"] = value.ToString();}
		}

		public bool ContentEncrypted
		{
			get{return GetHeaderBool("Content-Encrypted");}
			set{Headers["Content-Encrypted"] = value.ToString();}
		}

		public bool ContentPartial
		{
			get{return GetHeaderBool("Content-Partial");}
			set{Headers["Content-Partial"] = value.ToString();}
		}

		public String Version
		{
			get
			{
				string version = Headers["Version"];
				if(version != null) return version;
				if(scheme == XrtdScheme.Http) return "HTTP/1.1";
				return "XRTD/1.0";
			}
			set{Headers["Version"] = value;}
		}

		public Stream Body
		{
			get{return streamBody;}
			set{streamBody = value;}
		}

		public DateTime TimeStamp
		{
			get{return timeStamp;}
			set{timeStamp = value;}
		}

		/// <summary>
		/// Used in http to specify the client's secondary email address.
		/// </summary>
		public string From
		{
			get{return Headers["From"];}
			set{Headers["From"] = value;}
		}

		/// <summary>
		/// Local host specified in an event.
		/// </summary>
		public string LocalHost
		{
			get{return Headers["LocalHost"];}
			set{Headers["LocalHost"] = value;}
		}

		public string AsyncRemoteHost
		{
			get{return Headers["AsyncRemoteHost"];}
			set{Headers["AsyncRemoteHost"] = value;}
		}

		public string SourceName
		{
			get{return Headers["SourceName"];}
			set{Headers["SourceName"] = value;}
		}

		public string Target
		{
			get{return Headers["Target"];}
			set{Headers["Target"] = value;}
		}

		public string EventName
		{
			get{return Headers["EventName"];}
			set{Headers["EventName"] = value;}
		}

		public string Signature
		{
			get{return Headers["Signature"];}
			set{Headers["Signature"] = value;}
		}

		/// <summary>
		/// Message ID
		/// </summary>
		public long ID
		{
			get { return GetHeaderLong("ID"); }
			set { Headers["ID"] = value.ToString(); }
		}

		#endregion paroperties

		public long GetHeaderLong(string name)
		{
			// A missing header yields 0; text that is not a base-10 number throws.
			return Convert.ToInt64(Headers[name], 10);
		}

		public int GetHeaderInt(string name)
		{
			return Convert.ToInt32(Headers[name], 10);
		}

		public bool GetHeaderBool(string name)
		{
			string value = Headers[name];
			// Missing or empty values are false. A leading digit parses the whole value as an
			// integer, nonzero meaning true ("1" true, "0" false); otherwise only a leading y or
			// t, in any case, counts, so "Yes" and "true" are true and "no" false.
			if(value == null || value.Length < 1) return false;
			char ch = Char.ToLower(value[0]);
			if(Char.IsDigit(ch))
			{
				int intValue = Convert.ToInt32(value, 10);
				if(intValue == 0) return false;
				return true;
			}
			if(ch == 'y' || ch == 't') return true;
			return false;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(InitialLine);
			sb.Append("\r\n");
			// Fills in Content-Length from the body's length when it is missing, so rendering can
			// change the headers and needs a body stream that reports Length.
			if(Body != null && ContentLength == null) ContentLength = Body.Length.ToString();
			// Headers[i] joins repeated values of one name with commas, so duplicates added by the
			// reader become one line.
			for(int i=0; i<Headers.Count; i++)
			{
				string name = Headers.GetKey(i);
				// Http carries the version in its initial line, so the Version header is left out
				// there.
				if(Scheme == XrtdScheme.Http && name == "Version") continue;
				sb.Append(name);
				sb.Append(": ");
				sb.Append(Headers[i]);
				sb.Append("\r\n");
			}
			sb.Append("\r\n");
			return sb.ToString();
		}

		public void WriteTo(Stream stream)
		{
			WriteTo(stream, System.Text.Encoding.ASCII);
		}

		public void WriteTo(Stream stream, Encoding encoding)
		{
			// Header text is encoded with the given encoding (ASCII by default); the body is
			// copied as raw bytes afterwards.
			byte[] bytes = encoding.GetBytes(this.ToString());
			stream.Write(bytes, 0, bytes.Length);
			if(Body != null) StreamTools.CopyStream(Body, stream);
		}

		public static string HexUnescape(string input)
		{
			return HexUnescape(input, false);
		}

		/// <summary>
		/// Unexpand a queryString.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string HexUnescape(string str, bool noSpecialChars)
		{
			if(str == null || str.Length == 0)
				return string.Empty;

			// Result.
			System.Text.StringBuilder result = new System.Text.StringBuilder(str.Length);
			int intSkip = 0;
			int intIndex;
			result.Length = 0;
            
			do 
			{
				int intIndexPam; // Index of percent in pattern

				// Scroll to next encoded char.
				intIndexPam = str.IndexOf('%', intSkip);
				// A percent with fewer than two characters after it is treated as no escape, so
				// "ab%2" is copied unchanged.
				if(str.Length - intIndexPam < 3) intIndexPam	= -1;
				// Example "a%20b": the first pass copies "a", decodes %20 to a space and moves to
				// index 4; the next pass finds no percent and copies "b", giving "a b".
				intIndex = (intIndexPam == -1) ? str.Length : intIndexPam;

				// Copy unencoded part of the string
				result.Append(str.Substring(intSkip, intIndex - intSkip));
            
				if(intIndexPam != -1) 
				{
					char ch = (char) 0;
					// Also check to see if encoding is UTF8
					byte[] bytes = new byte[str.Length - intIndexPam];
					char[] chars = new char[str.Length - intIndexPam];
					int iByte = 0;

					// Collects consecutive characters of 0x80 and above into bytes so multi-byte
					// UTF-8 sequences decode together, e.g. "%C3%A9" gives two bytes and one
					// character; the first character below 0x80 ends the run and is appended after
					// it.
					do 
					{
						ch = HexUnescape_NoCheck(str, ref intIndex);
						if (ch < 0x80) break;
						bytes[iByte++] = (byte)ch;
					}while(intIndex < str.Length);

					if(iByte != 0) 
					{
						int iChar;
						// A decoder that throws on bytes that are not UTF-8 makes iChar 0.
						try { iChar = new UTF8Encoding(false, true).GetCharCount(bytes, 0, iByte); }
						catch(ArgumentException) { iChar = 0; }
						if(iChar == 0) 
						{
							// Not utf8? Just assign byte by byte then.
							for(int ch1 = 0; ch1 < iByte; ch1++) result.Append((char)bytes[ch1]);
						}
						else
						{
							Encoding.UTF8.GetChars(bytes, 0, iByte, chars, 0);
							result.Append(chars, 0, iChar);
						}
					}

					if (ch < 0x80) 
					{
						// With noSpecialChars, a decoded # or ? is kept as its three-character
						// escape, such as "%23", so it cannot split a url or query.
						if(noSpecialChars && (ch == '#' || ch == '?')) result.Append(str.Substring(intIndex - 3, 3));
						else result.Append(ch);
					}
				}

				intSkip = intIndex;
			}
			while(intIndex < str.Length);

			return result.ToString();
		}

		public static string MakeHostFromPartial(string partialUrl, string defaultScheme, int defaultPort)
		{
			Uri u;
			if(UrlTools.IsUrl(partialUrl)) u = new Uri(partialUrl);
			else
			{
				if(defaultScheme.IndexOf(Uri.SchemeDelimiter) < 0) defaultScheme += Uri.SchemeDelimiter;
				u = new Uri(defaultScheme + partialUrl);
			}
			// Known schemes such as http already report a port, so defaultPort is applied only
			// when Port is -1 and a positive default is given.
			if(u.Port < 0 && defaultPort > 0) u = new Uri(u.Scheme + Uri.SchemeDelimiter+u.Authority+":"+defaultPort.ToString());
			return u.AbsoluteUri;
		}

		/// <summary> Assumes we have to avoid faults </summary>
		private static int FromHex_NoCheck(char digit) 
		{
			// Assumes a valid hex digit: '7' gives 7, 'B' and 'b' give 11.
			return (digit <= '9') ? (digit - '0') 
				: 10 + ((digit <= 'F') ? (digit - 'A') : (digit - 'a'));
		}

		private static bool IsHexDigit(char ch) 
		{
			return  (( ch >= '0' ) && ( ch <= '9' )) 
				||  (( ch >= 'A' ) && ( ch <= 'F' )) 
				||  (( ch >= 'a' ) && ( ch <= 'f' ));
		}

		private static char HexUnescape_NoCheck(string pattern, ref int index) 
		{
			// Only a percent followed by two hex digits is decoded, advancing index by 3; anything
			// else, including a lone '%', is returned as is and index advances by 1.
			if ((pattern[index] == '%') && (pattern.Length - index >= 3) && 
				IsHexDigit(pattern[index + 1]) && IsHexDigit(pattern[index + 2])) 
			{
				index += 1;
				char ch = Convert.ToChar(FromHex_NoCheck(pattern[index++]) * 0x10
					+ FromHex_NoCheck(pattern[index++]));
				return ch;
			}
            
			return pattern[index++];
		}
	}
}
