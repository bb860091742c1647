// Stand-in for the DDS query service (see QueryService.cs): this program serves the ASP.NET site of
// its folder (ddsws/queryservice.asmx) on the address and port of its settings, through
// HttpListener and the framework's own ASP.NET hosting.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Privifen.Stubs.DdsQueryService
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"];
			string site = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Program).Assembly.Location));
			Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://" + ConfigurationManager.AppSettings["Address"] + ":" + port + "/");
			listener.Start();
			Console.WriteLine("DDS query service stand-in listening on " + string.Join(" ", listener.Prefixes));
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				ThreadPool.QueueUserWorkItem(state => Serve(host, context));
			}
		}

		private static void Serve(Host host, HttpListenerContext context)
		{
			try
			{
				Dictionary<string, string> headers = new Dictionary<string, string>();
				foreach (string name in context.Request.Headers)
					headers[name] = context.Request.Headers[name];
				MemoryStream body = new MemoryStream();
				context.Request.InputStream.CopyTo(body);

				Response response = host.Process(context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.Url.Query.TrimStart('?'), headers, body.ToArray());

				context.Response.StatusCode = response.Status;
				foreach (KeyValuePair<string, string> header in response.Headers)
				{
					if (string.Compare(header.Key, "Content-Length", true) != 0)
						context.Response.Headers[header.Key] = header.Value;
				}
				context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				context.Response.StatusCode = 500;
			}
			finally
			{
				context.Response.Close();
			}
		}
	}

	[Serializable]
	public class Response
	{
		public int Status = 200;
		public Dictionary<string, string> Headers = new Dictionary<string, string>();
		public byte[] Body;
	}

	/// <summary>
	/// Lives in the site's application domain and runs each request through ASP.NET.
	/// </summary>
	public class Host : MarshalByRefObject
	{
		public Response Process(string verb, string path, string query, Dictionary<string, string> headers, byte[] body)
		{
			Worker worker = new Worker(verb, path, query, headers, body);
			HttpRuntime.ProcessRequest(worker);
			worker.Done.WaitOne();
			worker.Response.Body = worker.Output.ToArray();
			return worker.Response;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	/// <summary>
	/// One request: its verb, headers and body in, its status, headers and body out.
	/// </summary>
	public class Worker : SimpleWorkerRequest
	{
		private readonly string verb;
		private readonly string path;
		private readonly Dictionary<string, string> headers;
		private readonly byte[] body;
		public readonly Response Response = new Response();
		public readonly MemoryStream Output = new MemoryStream();
		public readonly ManualResetEvent Done = new ManualResetEvent(false);

		public Worker(string verb, string path, string query, Dictionary<string, string> headers, byte[] body)
			: base(path.TrimStart('/'), query, TextWriter.Null)
		{
			this.verb = verb;
			this.path = path;
			this.headers = headers;
			this.body = body;
		}

		public override string GetHttpVerbName()
		{
			return verb;
		}

		public override string GetUriPath()
		{
			return path;
		}

		public override string GetFilePath()
		{
			return path;
		}

		public override string GetPathInfo()
		{
			return "";
		}

		public override string GetFilePathTranslated()
		{
			return Path.Combine(GetAppPathTranslated(), path.TrimStart('/'));
		}

		public override string GetKnownRequestHeader(int index)
		{
			return GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
		}

		public override string GetUnknownRequestHeader(string name)
		{
			foreach (KeyValuePair<string, string> header in headers)
			{
				if (string.Compare(header.Key, name, true) == 0)
					return header.Value;
			}
			return null;
		}

		public override byte[] GetPreloadedEntityBody()
		{
			return body;
		}

		public override bool IsEntireEntityBodyIsPreloaded()
		{
			return true;
		}

		public override int ReadEntityBody(byte[] buffer, int size)
		{
			return 0;
		}

		public override void SendStatus(int statusCode, string statusDescription)
		{
			Response.Status = statusCode;
		}

		public override void SendKnownResponseHeader(int index, string value)
		{
			Response.Headers[GetKnownResponseHeaderName(index)] = value;
		}

		public override void SendUnknownResponseHeader(string name, string value)
		{
			Response.Headers[name] = value;
		}

		public override void SendResponseFromMemory(byte[] data, int length)
		{
			Output.Write(data, 0, length);
		}

		public override void EndOfRequest()
		{
			Done.Set();
		}
	}
}
