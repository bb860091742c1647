/*
 * Client for a DataCommand, handed to the ClientBase constructor, whose ExecuteQuery always
 * returns null and whose Dispose releases nothing, only marking the object disposed and
 * suppressing the finalizer.
 */
using System;
using System.Data;
using Privifen.Library.Communications.Xrtd;

namespace Privifen.Library.Data.Clients
{

	internal class DrtdClient : ClientBase
	{
		public DrtdClient(DataCommand command) : base(command)
		{
		}

		~DrtdClient()
		{
			Dispose(false);
		}

		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
			}
			disposed = true;
		}

		#region Operator Methods

		public override DataSet ExecuteQuery()
		{
			return null;
		}
		#endregion

		private bool disposed; 
	}
}
