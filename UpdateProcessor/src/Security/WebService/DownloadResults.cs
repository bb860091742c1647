using System;
using System.IO;
using System.Collections;
using System.Xml.Serialization;

namespace Privifen.Library.Security.WebService
{
	/// <summary>
	/// A collection of FileDownloadStatus objects.
	/// </summary>
	public class DownloadResults : CollectionBase
	{
			
		#region array-like data access
		/// <summary>
		///  Strongly-typed access to list elements.
		///  </summary>
		public FileDownloadStatus this[int index]
		{
			get { return (FileDownloadStatus)List[index]; }
			set { List[index] = value; }
		}

													

		/// <summary>
		/// Adds an object to the end of the collection.
		/// </summary>
		/// <param name="value">The object to be added to the end of the collection.</param>
		/// <returns>The collection index at which the value has been added.</returns>
		public int Add(FileDownloadStatus value)
		{
			return List.Add(value);
		}


		/// <summary>
		/// Determines whether an element is in the collection.
		/// </summary>
		/// <param name="value">The value to locate in the collection.</param>
		/// <returns>The collection index at which the value has been located.</returns>
		public int IndexOf(FileDownloadStatus value)
		{
			return List.IndexOf(value);
		}


		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index">The index at which the object is to be inserted.</param>
		/// <param name="value">The object to insert.</param>
		public void Insert(int index, FileDownloadStatus value)
		{
			List.Insert(index, value);
		}


		/// <summary>
		/// Removes a member from the collection.
		/// </summary>
		/// <param name="value">The object to remove from the collection.</param>
		public void Remove(FileDownloadStatus value)
		{
			List.Remove(value);
		}

		/// <summary>
		/// Checks to see if an object is within the collection.
		/// </summary>
		/// <param name="value">The object to locate in the collection.</param>
		public bool Contains(FileDownloadStatus value)
		{
			return List.Contains(value);
		}
		#endregion
			
		#region overridden protected methods
		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="index">The zero-based index at which the value can be located.</param>
		/// <param name="value">The object value of the element to validate.</param>
		/// <exception cref="System.ArgumentNullException">
		/// If value equals a null reference (Nothing in Visual Basic), and the collection
		/// does not accept null values.
		/// </exception>
		protected override void OnInsert(int index, Object value)
		{ 
			OnValidate(value);
		}
			
			
		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="index">The zero-based index at which the value can be located.</param>
		/// <param name="value">The object value of the element to validate.</param>
		/// <exception cref="System.ArgumentNullException">
		/// If value equals a null reference (Nothing in Visual Basic), and the collection
		/// does not accept null values.
		/// </exception>
		protected override void OnRemove(int index, Object value)
		{ 
			OnValidate(value);	
		}


		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="index">The zero-based index at which the value can be located.</param>
		/// <param name="oldValue">The object value of the element to replace.</param>
		/// <param name="newValue">The new object value of the element.</param>
		/// <exception cref="System.ArgumentNullException">
		/// If value equals a null reference (Nothing in Visual Basic), and the collection
		/// does not accept null values.
		/// </exception>
		protected override void OnSet(int index, Object oldValue, Object newValue)
		{
			OnValidate(newValue);
		}
			
			
		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="value">The object value of the element to validate.</param>
		/// <exception cref="System.ArgumentNullException">
		/// If value equals a null reference (Nothing in Visual Basic), and the collection
		/// does not accept null values.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// If value is not of the type expected.
		/// </exception>
		protected override void OnValidate(Object value)
		{ 
			// null is not a FileDownloadStatus, so null also throws ArgumentException, not
			// ArgumentNullException.
			if (!(value is FileDownloadStatus))
				throw new ArgumentException("Value must be of type FileDownloadStatus."); 
		}

		#endregion

		#region public interface methods
		
		public DownloadResults()
		{}

		/// <summary>
		/// Empty results that always report failure.
		/// </summary>
		[XmlIgnore]
		internal static readonly DownloadResults Failure;

		static DownloadResults()
		{
			FileDownloadStatus[] emptyDownloadStatusList = new FileDownloadStatus[0];
			Failure = new DownloadResults(emptyDownloadStatusList);
			// Without this flag the empty list would report success, since Successful otherwise
			// only fails on an unsuccessful entry.
			Failure.successful = false;
		}

		/// <summary>
		/// Private and read only through a get-only property, so XmlSerializer neither writes nor
		/// restores it. A deserialized instance always starts true.
		/// </summary>
		private bool successful = true;
		/// <summary>
		/// False if the batch was marked failed or any entry failed. An empty list counts as
		/// success.
		/// </summary>
		public bool Successful
		{
			get
			{
				// Even if we've got a bunch of success, if there was a fatal exception don't report success.
				if(!successful)
					return false;

				foreach(FileDownloadStatus status in List)
					if(!status.Successful)
					{
						return false;
					}
				return true;
			}
		}

		/// <summary>
		/// Each status goes through Add and OnValidate, so a null element throws ArgumentException.
		/// </summary>
		public DownloadResults(FileDownloadStatus[] filesDownloaded)
		{
			foreach(FileDownloadStatus status in filesDownloaded)
				Add(status);
		}

		/// <summary>
		/// Walks backwards so Remove does not shift entries not yet visited. Entries whose file is
		/// already gone stay in the list. For example, with three entries where only the second
		/// file exists, that file is deleted and two entries remain.
		/// </summary>
		public void CleanUp()
		{
			int count = Count;
			for(int i=count-1; i>=0; i--)
			{
				FileDownloadStatus status = this[i];
				if(File.Exists(status.LocalPath))
				{
					File.Delete(status.LocalPath);
					Remove(status);
				}
			}
		}
		#endregion
	}


	/// <summary>
	/// Public fields and a parameterless constructor are what XmlSerializer needs. ErrorException
	/// is not serialized and is null after a round trip.
	/// </summary>
	public class FileDownloadStatus
	{
		public bool Successful;

		[XmlIgnore]
		public Exception ErrorException;

		/// <summary>
		/// LocalPath is where the download was saved. OriginalName is the file name placed in the
		/// install folder.
		/// </summary>
		public string LocalPath;
		public string OriginalName;

		public FileDownloadStatus(){}
	} 
}
