using System;

namespace Privifen.Library.Data.Clients
{
	/// <summary>
	/// Summary description for ClientBase.
	/// </summary>
	internal abstract class ClientBase : IDisposable
	{
		protected DataCommand command;
		private bool isStarted;

		/// <summary>
		/// Every client needs a command; passing null throws.
		/// </summary>
		protected ClientBase(DataCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("DdsClient() command cannot be null");
			}

			this.command = command;
		}

		/// <summary>
		/// Execute could either not return anything or
		/// might return a DataSet that can be shallow copied into
		/// a DataTable.
		/// </summary>
		/// <remarks>
		/// For example: XmlClient would not return anything.  SqlClient would
		/// return a DataSet.
		/// </remarks>
		public abstract System.Data.DataSet ExecuteQuery();
		
		private bool IsStarted
		{
			get
			{
				return this.isStarted;
			}
		}

		/// <summary>
		/// Overrides must call the base method, or the started flag no longer tracks Start and
		/// Stop.
		/// </summary>
		public virtual void Start()
		{
			this.isStarted = true;
		}

		public virtual void Stop()
		{
			this.isStarted = false;
		}

		#region Disposable Pattern

		/// <summary>
		/// Each derived client supplies its own dispose pattern.
		/// </summary>
		public abstract void Dispose();

		#endregion
	}
}
