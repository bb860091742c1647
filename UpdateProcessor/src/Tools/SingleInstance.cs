using System.Threading;

namespace Privifen.Library.Tools
{
	/// <summary>
	/// Encapsulates the logic used to determine if there is more than one instance of a 
	/// running application.
	/// </summary>
	public class SingleInstance
	{
		private	bool		created;
		private	Mutex		mutex;
		private	string		uniqueId;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="uniqueId">A unique identifier for the running application.  The caller assumes responsibility
		/// for managing the uniqueness of the identifier he/she passes.</param>
		public SingleInstance(string uniqueId)
		{
			this.uniqueId = uniqueId;
			// The creator takes ownership at once. created is false when the name already existed,
			// which Exists reports as another instance. The guard holds only while this object and
			// its mutex stay alive.
			this.mutex = new Mutex(true, this.uniqueId, out this.created);			
		}
		
		/// <summary>
		/// Determines if another instance of the software exists.
		/// </summary>
		/// <value>True if another instance exists, otherwise false.</value>
		/// <remarks>If another instance exists then the lock could not be obtained, hence
		/// another instance must already be running.</remarks>
		public bool Exists
		{
			get{ return !created; } 
		}
		
		/// <summary>
		/// Releases the mutex.
		/// </summary>
		public void Release()
		{
			// Only the creator owns the mutex, so only it may release it.
			if( created )
			{
				mutex.ReleaseMutex();
				mutex.Close();
				mutex = null;
				created = false;
			}
		}
	}
}
