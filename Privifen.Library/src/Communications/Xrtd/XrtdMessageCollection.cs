/*
 * Keeps XrtdMessage items in a typed list built on CollectionBase: the indexer, Add, Insert,
 * Remove and lookups cast to and from the untyped inner List, and a nested enumerator does the
 * same for foreach. Clear differs from the base version because it disposes each item before
 * emptying the list.
 */
using System;
using System.Security.Cryptography;
using Privifen.Library.Security;
using Privifen.Library.Security.WebService;

namespace Privifen.Library.Communications.Xrtd
{
	/// <summary>Container for requests</summary>
	[Serializable()]
	public class XrtdMessageCollection : System.Collections.CollectionBase
	{
		#region Constructors
		public XrtdMessageCollection()
		{
		}

		public XrtdMessageCollection(XrtdMessageCollection val)
		{
			this.AddRange(val);
		}

		public XrtdMessageCollection(XrtdMessage[] val)
		{
			this.AddRange(val);
		}
		#endregion

		#region Properties
		public XrtdMessage this[int index]
		{
			get
			{
				return (XrtdMessage)this.List[index];
			}

			set 
			{
				this.List[index] = value;
			}
		}
		#endregion
            
		#region Methods

		/// <summary>Cleans up all the request</summary>
		public new void Clear()
		{
			// Each item is cast to XrtdRequest and disposed before base.Clear runs, so an item of
			// another type makes the cast throw and the list is left unchanged. This method hides
			// the base Clear rather than overriding it, so a call through a CollectionBase
			// reference skips the disposal.
			foreach(XrtdMessage request in this)
			{
				XrtdRequest drtdRequest = (XrtdRequest)request;
				drtdRequest.Dispose();
			}
			base.Clear();
		}
		public int Add(XrtdMessage val)
		{
			return this.List.Add(val);
		}
		
		/// <summary>
		/// Items go in one at a time through Add, in array order; a null argument throws when its
		/// Length is read.
		/// </summary>
		public void AddRange(XrtdMessage[] val)
		{
			for (int i = 0; (i < val.Length); i = (i + 1))
			{
				this.Add(val[i]);
			}
		}

		public void AddRange(XrtdMessageCollection val)
		{
			for (int i = 0; (i < val.Count); i = (i + 1))
			{
				this.Add(val[i]);
			}
		}

		public bool Contains(XrtdMessage val)
		{
			return this.List.Contains(val);
		}
		
		public void CopyTo(XrtdMessage[] array, int index)
		{
			this.List.CopyTo(array, index);
		}
		
		public int IndexOf(XrtdMessage val)
		{
			return this.List.IndexOf(val);
		}
		
		public void Insert(int index, XrtdMessage val)
		{
			this.List.Insert(index, val);
		}
		
		public new XrtdMessageEnumerator GetEnumerator()
		{
			return new XrtdMessageEnumerator(this);
		}
		
		public void Remove(XrtdMessage val)
		{
			this.List.Remove(val);
		}

		/// <summary>
		/// Wraps the list's own enumerator and casts Current to XrtdMessage, so foreach over the
		/// collection yields typed items.
		/// </summary>
		public class XrtdMessageEnumerator : object, System.Collections.IEnumerator
		{
			
			private System.Collections.IEnumerator baseEnumerator;
			
			private System.Collections.IEnumerable temp;
			
			public XrtdMessageEnumerator(XrtdMessageCollection mappings)
			{
				this.temp = ((System.Collections.IEnumerable)(mappings));
				this.baseEnumerator = temp.GetEnumerator();
			}
			
			public XrtdMessage Current
			{
				get
				{
					return ((XrtdMessage)(this.baseEnumerator.Current));
				}
			}
			
			object System.Collections.IEnumerator.Current
			{
				get
				{
					return baseEnumerator.Current;
				}
			}
			
			public bool MoveNext()
			{
				return this.baseEnumerator.MoveNext();
			}
			
			public void Reset()
			{
				this.baseEnumerator.Reset();
			}
		}
        
		#endregion
    
	}

}
