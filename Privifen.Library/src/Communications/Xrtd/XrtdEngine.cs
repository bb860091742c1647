/*
 * Routes incoming requests from listening sources to agents and returns their responses. Sources
 * are added with AddSource and begin listening at once if Start has already run, or later when
 * Start is called; both paths give the source a dispatcher that calls DispatchRequest. The sources
 * collection doubles as the lock that guards the started flag. DispatchRequest first tries an
 * agent built from the request's Host, then one registered for its method through MapMethod, and
 * answers with a bad-request status when neither exists. Every completed dispatch is reported to
 * RequestDispatched, and Dispose detaches and disposes the sources.
 */
using System;
using System.Reflection;
using System.Collections;

namespace Privifen.Library.Communications.Xrtd
{
	public class XrtdEngine : IDisposable
	{
		/// <summary>
		/// Read and written only while holding the lock on sources, so Start and AddSource agree on
		/// whether a new source must listen immediately.
		/// </summary>
		bool started;
		/// <summary>
		/// Invoked with the source, the request and the final response after each dispatch that
		/// does not throw, including bad-request answers.
		/// </summary>
		public DispatchRequestEvent RequestDispatched;
		/// <summary>
		/// Also the lock object for Start, AddSource and Dispose.
		/// </summary>
		protected XrtdSourceCollection sources = new XrtdSourceCollection();
		/// <summary>
		/// MapMethod stores keys uppercased, so lookups through GetAgentFromMethod ignore case.
		/// </summary>
		private Hashtable methodMap = new Hashtable(); // maps method to IXrtdAgent

		public XrtdEngine()
		{
		}

		#region Public
		/// <summary>
		/// Start XRTD engine listening on it's sources.
		/// </summary>
		public void Start()
		{
			// Each call assigns a fresh dispatcher and calls Listen again on every source already
			// in the list.
			lock(sources)
			{
				// Set under the lock, so AddSource can't also make a new source listen.
				started = true;
				foreach(XrtdSource source in sources)
				{
					source.Dispatcher = new RequestDispatcher(DispatchRequest);
					source.Listen();
				}
			}
		}

		/// <summary>
		/// Add a new source using a uri such as http://:9090/, tcp://localhost:9090/...etc
		/// </summary>
		/// <param name="sourceUri">Uri to use in a new source.</param>
		/// <returns>Source of the new source that was added.</returns>
		public XrtdSource AddSource(string sourceUri)
		{
			return AddSource(XrtdSource.Create(sourceUri));
		}

		/// <summary>
		/// Add a new source to the list of sources. If XrtdEngine is started, it will also begin listening.
		/// </summary>
		/// <param name="newSource">new source to add.</param>
		/// <returns>The new source unless the source was already in the list, then it just returns the old source.</returns>
		public XrtdSource AddSource(XrtdSource newSource)
		{
			XrtdSource oldSource;
			lock(sources)
			{
				// Duplicates are judged by Equals, so a different instance that compares equal is
				// not added and the instance already held is returned instead.
				oldSource = FindSource(newSource);
				if(oldSource != null) return oldSource;
				sources.Add(newSource);
				if(started)
				{
					newSource.Dispatcher = new RequestDispatcher(DispatchRequest);
					newSource.Listen();
				}
				return newSource;
			}
		}

		/// <summary>
		/// Find out if a source is in the list.
		/// </summary>
		/// <param name="newSource">The source to look for.</param>
		/// <returns><see cref="bool"/> true in the source is in the list.</returns>
		public bool ContainsSource(XrtdSource newSource)
		{
			// Reads the collection without taking the lock; AddSource calls FindSource only while
			// holding it.
			foreach(XrtdSource source in sources)
			{
				if(source.Equals(newSource)) return true;
			}
			return false;
		}

		/// <summary>
		/// Find out if a source is in the list an find out what the object is in the list that equals it if matching instances are found in the list.
		/// </summary>
		/// <param name="newSource">The source to look for.</param>
		/// <returns>Source if found or null.</returns>
		public XrtdSource FindSource(XrtdSource newSource)
		{
			foreach(XrtdSource source in sources)
			{
				if(source.Equals(newSource)) return source;
			}
			return null;
		}

		/// <summary>
		/// Detach all sources from the engine and dispose the ones that can be disposed.
		/// </summary>
		public void Dispose()
		{
			try
			{
				// An exception from one source ends the loop, so later sources keep their
				// dispatcher and are not disposed; the message is only written to the console.
				lock(sources)
				{
					foreach(XrtdSource source in sources)
					{
						// Detaches the engine's callback before the source is disposed.
						source.Dispatcher = null;
						if(source is IDisposable) ((IDisposable)source).Dispose();
					}
				}
			}
			catch(System.Exception e){System.Console.WriteLine(e.Message);}
		}
		/// <summary>
		/// Dispatch a request to the agent for its host or, failing that, to the agent mapped to its method.
		/// </summary>
		/// <param name="listener">The dispatching source that the request came from.</param>
		/// <param name="request">The request that needs to be processed.</param>
		/// <returns>The response that is coming back from the agent.</returns>
		public XrtdResponse DispatchRequest(XrtdSource listener, XrtdRequest request)
		{
			// A null request gets a null response and RequestDispatched is not raised.
			if(request == null) return null;
			XrtdResponse response = null;
			try
			{
				// A missing User-Agent is filled with the entry assembly's name and version in the
				// form Name/Version.
				if(request.UserAgent == null)
				{
					Assembly currentAssembly = Assembly.GetEntryAssembly();
					AssemblyName name = currentAssembly.GetName();
					request.UserAgent = String.Format("{0}/{1}", name.Name, name.Version);
				}
				// The host is tried first, so a Host starting with tcp: or udp: wins over any
				// agent mapped to the method.
				IXrtdAgent agent = GetAgentFromHost(request.Host);
				if(agent == null) agent = GetAgentFromMethod(request.Method);
				if(agent == null)
				{
					response = new XrtdResponse();
					response.StatusCode = XrtdStatus.CodeBadRequest;
				}
				else response = agent.DoRequest(request);
				if(response != null)
				{
					// The response takes the request's scheme so it is written back in the same
					// form; for Http, BuildHttpErrorPage then adds an error page or turns a
					// bodiless OK into no-content.
					response.Scheme = request.Scheme;
					if(response.Scheme == XrtdScheme.Http) response.BuildHttpErrorPage();
				}

				// A handler that throws lands in the catch below, replacing the response with an
				// internal-server-error status.
				if(RequestDispatched != null) RequestDispatched(listener, request, response);
			}
			catch(System.Exception ex)
			{
				System.Console.WriteLine(ex.Message);
				// The caller gets an error status rather than no response or a partial one.
				response = new XrtdResponse();
				response.StatusCode = XrtdStatus.CodeInternalServerError;
			}
			return response;
		}

		/// <summary>
		/// Get the agent who services this method.
		/// </summary>
		/// <param name="method">The method to get the agent for.</param>
		/// <returns>IXrtdAgent that contains the agent for this method.</returns>
		public IXrtdAgent GetAgentFromMethod(string method)
		{
			lock(methodMap)
			{
				// A null method has no mapping and returns null rather than failing on ToUpper.
				if(method == null) return null;
				return methodMap[method.ToUpper()] as IXrtdAgent;
			}
		}

		/// <summary>
		/// Get an agent from the host name.
		/// </summary>
		/// <remarks>
		/// Protocol is composed of one or the other properties from the
		/// XrtdScheme enumeration. Port is the port to connect to. The port
		/// can be left off but the colon must remain. Strings must be in the
		/// following order:
		///		protocol:port/method?key=val&amp;key=val
		///	
		/// Example strings:
		///		tcp:712/somemethod?param1=value1&amp;param2=value2
		/// </remarks>
		/// <param name="host">Full string including protocol, port, method, and optional arguments.</param>
		/// <returns>A new agent for the tcp or udp protocol of the host, or null.</returns>
		public IXrtdAgent GetAgentFromHost(string host)
		{
			if(host == null) return null;
			// Example: "TCP:712/x" lowercases to "tcp:712/x", the text before the first colon is
			// "tcp", and an XrtdTcpAgent is created; "localhost:80" gives protocol "localhost" and
			// returns null.
			string lowHost = host.ToLower();
			if(lowHost == "localhost") return null;
			int colon   = lowHost.IndexOf(':');
			if(colon < 0) return null;
			Type thisType;
			// Find the protocol
			string protocol = lowHost.Substring(0, colon);
			if(protocol == "tcp") thisType = typeof(XrtdTcpAgent);
			else if(protocol == "udp") thisType = typeof(XrtdUdpAgent);
			else thisType = null;
			if(thisType == null) return null;
			// A new agent instance is created on every call, using the type's parameterless
			// constructor.
			return Activator.CreateInstance(thisType) as IXrtdAgent;
		}

		/// <summary>
		/// Map a method to an agent.
		/// </summary>
		/// <param name="method"></param>
		/// <param name="agent"></param>
		public void MapMethod(string method, IXrtdAgent agent)
		{
			lock(methodMap)
			{
				// Null arguments are ignored without error.
				if(method == null || agent == null) return;
				// Hashtable.Add throws on a duplicate key, so mapping "get" after "GET" fails;
				// call UnmapMethod first to replace an agent.
				methodMap.Add(method.ToUpper(), agent);
			}
		}

		/// <summary>
		/// Remove a mapping that was done with MapMethod() using the method as the key.
		/// </summary>
		/// <param name="method"></param>
		public void UnmapMethod(string method)
		{
			lock(methodMap)
			{
				if(method == null) return;
				// Removing a method that was never mapped does nothing.
				methodMap.Remove(method.ToUpper());
			}
		}

		#endregion public
	}
}
