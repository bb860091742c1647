using System;
using System.Text;
using Org.Mentalis.Files;


namespace Privifen.V7000.ITF
{
	/// <summary>
	/// RtdBufBuilder is the reference implementation for representing all of the data in an
	/// ITF file as one object with a single update method. I chose the namings as un-RtdBufish
	/// as possible, but RtdBuf was still too big of an influence on this object to justify
	/// changing it.
	/// </summary>
	public class RtdBufBuilder
	{
		//=========================================
		// Member Variables
		//=========================================

		// Raw data buffer
		private StringBuilder DataBuffer;
		public V7K_ITF_READER ItfFile;

		// Properties
		//-=-=-=-=-=-=-=-=-=

		/// <summary>
		/// The start of the "dirty" data (data that has been updated)
		/// </summary>
		public uint UpdatedStart { get; set; }

		/// <summary>
		/// The end of the "dirty" data (data that has been updated)
		/// </summary>
		public uint UpdatedEnd { get; set; }

		/// <summary>
		/// The length of the "dirty" data
		/// </summary>
		public uint UpdateLength { get { return UpdatedEnd - UpdatedStart; } }

		/// <summary>
		/// Overloaded the property getter to get data based on the field name. Overloaded the
		/// property setter to update the data in the RtdBufBuilder based on field name.
		/// </summary>
		/// <param name="field">The case-insensitive name of the field in the ITF</param>
		/// <returns></returns>
		public string this[string field]
		{
			get
			{
				return GetData(field);
			}

			set
			{
				UpdateData(value, field);
			}
		}

		// Events
		//
		// This event is raised when the underlying data in the RtdBufBuilder has been updated.
		//-=-=-=-=-=-=-=-=-=
		public event EventHandler<DataUpdateArgs> UpdateDataEvent;


		//=========================================
		// Methods
		//=========================================

		/// <summary>
		/// Construct a new RtdBufBuilder with no data
		/// </summary>
		public RtdBufBuilder()
		{
			ItfFile = new V7K_ITF_READER();

			DataBuffer = new StringBuilder();
		}

		/// <summary>
		/// Load the ITF file stored at filename into the RtdBufBuilder
		/// </summary>
		/// <param name="filename">the full path to the text file that contains the ITF file</param>
		public RtdBufBuilder( string filename )
		{
			// This overload never initialises DataBuffer itself; it relies on Load to create both
			// the reader and a blank buffer sized to the template.
			Load( filename );
		}

		private object myLock = new object();

		/// <summary>
		/// Clears the record of the "dirty" data (sets the UpdateStart to 0 and UpdateEnd
		/// back to 0). Useful for when you do not need the changes that have been made up
		/// until now.
		/// </summary>
		public void ClearUpdate()
		{
			lock (myLock)
			{
				// Start and end both go back to zero: an empty range, which the next update
				// replaces with its own.
				UpdatedStart = 0;
				UpdatedEnd = 0;
			}
		}

		/// <summary>
		/// Overloaded UpdateData. Updates the field (case insensitive) with the contents of
		/// the data string. Updates according to the justification (left, right, center)
		/// </summary>
		/// <param name="data">the data to update the field with</param>
		/// <param name="field">The field name to update (i.e. a field from the ITF)</param>
		public void UpdateData( string data, string field )
		{
			try
			{
				// Find throws when the name is unknown, and the catch below swallows it, so an
				// unknown field leaves the buffer unchanged and raises no event.
				V7K_ITF_Item item = ItfFile.Find( field );

				// A null value is treated as empty, so the field is blanked to spaces rather than
				// skipped.
				if ( data == null )
				{
					data = "";
				}

				string newData;
				// Any Justify value other than "R" or "C", including "L" and "N", falls through to
				// left alignment.
				if ( item.Justify == "R" )
				{
					if ( data.Length < item.Length )
					{
						newData = data.PadLeft( item.Length, ' ' );
					}
					else
					{
						// Data at least as long as the field is cut from the left, so only the
						// first Length characters are kept, whatever the alignment.
						newData = data.Substring( 0, item.Length );
					}
				}
				else if ( item.Justify == "C" )
				{
					if ( data.Length < item.Length )
					{
						// Padding on the left by half the spare room, rounded down, puts any odd
						// extra space on the right. Example: "AB" in a field of 7 gives 2 spaces,
						// "AB", then 3 spaces.
						newData = data.PadLeft( ( ( item.Length - data.Length ) / 2 ) + data.Length, ' ' );
						newData = newData.PadRight( item.Length, ' ' );
					}
					else
					{
						newData = data.Substring( 0, item.Length );
					}
				}
				else
				{
					if ( data.Length < item.Length )
					{
						newData = data.PadRight( item.Length, ' ' );
					}
					else
					{
						newData = data.Substring( 0, item.Length );
					}
				}

				// Every branch yields a string of exactly item.Length characters, so the write
				// never spills into the next field.
				UpdateData( newData, (uint) item.Offset );
			}
			catch (Exception e)
			{
				e.ToString();
			}
		}

		/// <summary>
		/// Overloaded UpdateData. Updates the RtdBufBuilder using the offset
		/// as the location then writes each character of the string as bytes to the buffer.
		/// </summary>
		/// <param name="data">Data to write into the RtdBufBuilder</param>
		/// <param name="offset">Byte offset to start writing into the RtdBufBuilder</param>
		public void UpdateData( string data, uint offset )
		{			
			lock ( myLock )
			{
				
				for ( int i = 0; i < data.Length; i++ )
				{
					// The StringBuilder indexer does not grow the buffer, so a write past its end
					// throws; the named-field overload catches that, but direct callers of this
					// overload do not.
					DataBuffer[(int) offset + i] = data[i];
				}

				// An empty range, as after ClearUpdate, takes this update's bounds; otherwise the
				// range only grows.
				bool empty = UpdatedEnd == UpdatedStart;
				if ( empty || offset < UpdatedStart )
				{
					UpdatedStart = offset;
				}

				// always check the end, so just add the length
				if ( empty || ( offset + (uint)data.Length ) > UpdatedEnd )
				{
					UpdatedEnd = offset + (uint) data.Length;
				}
				
				// Copying the delegate first keeps a listener removed on another thread from
				// causing a null call between the check and the call.
				EventHandler<DataUpdateArgs> handler = UpdateDataEvent;
				if ( handler != null )
				{
					// The handler runs inside the lock, so a listener that calls back into this
					// object on another thread and waits would deadlock; on the same thread the
					// lock re-enters.
					handler( this, new DataUpdateArgs
					{
						Data = data,
						Offset = offset,
						UpdatedStart = UpdatedStart,
						UpdatedEnd = UpdatedEnd
					} );
				}
			}
		}

		/// <summary>
		/// Load RtdBufBuilder with data from a file
		/// </summary>
		/// <param name="filename"></param>
		public void Load( string filename )
		{
			lock ( myLock )
			{
				// The reader and the blank buffer are replaced together under the lock so no
				// reader ever sees a template and buffer of different sizes.
				ItfFile = new V7K_ITF_READER( filename );

				string blankData = "";
				// The buffer starts as all spaces with the template size, the offset plus length
				// of the last field. Example: fields of 3, 5 and 2 give 10 spaces.
				blankData = blankData.PadRight( ItfFile.Size, ' ' );

				DataBuffer = new StringBuilder( blankData );
			}
		}

		/// <summary>
		/// Gets the data between UpdatedStart and UpdateEnd
		/// </summary>
		/// <returns>The portion of the ITF that has been updated</returns>
		public string GetUpdatedData()
		{
			string s;

			lock ( myLock )
			{
				// Substring throws if the dirty range runs past the buffer, and this method does
				// not catch it.
				s = DataBuffer.ToString().Substring( (int) UpdatedStart, (int) UpdateLength );
			}

			return s;
		}

		/// <summary>
		/// Gets the data based on the field name (i.e. from an ITF)
		/// </summary>
		/// <param name="field">Case-insensitive field name to get the value of (i.e. from ITF)</param>
		/// <returns>the value of the field name</returns>
		public string GetData( string field )
		{
			try
			{
				// Lookup failures and out-of-range reads both end in an empty string rather than
				// an exception.
				V7K_ITF_Item item = ItfFile.Find( field );

				// Uses the item length and offset to then return the desired data
				return GetData( item.Offset, item.Length );
			}
			catch
			{
			}

			return "";
		}

		/// <summary>
		/// Gets the data from the buffer starting from offset length 
		/// </summary>
		/// <param name="offset">The index in the data buffer to start retrieving the data</param>
		/// <param name="length">the length of the data to retrieve</param>
		/// <returns>a portion of the data buffer</returns>
		public string GetData( int offset, int length )
		{
			string text = "";
			try
			{
				lock ( myLock )
				{
					text = DataBuffer.ToString().Substring( offset, length );
				}
			}
			catch
			{
			}

			return text;
		}

		/// <summary>
		/// Checks to see if a given field name has been updated since the last clear
		/// </summary>
		/// <param name="field">A case-insensitive name of the field in the ITF</param>
		/// <returns>true if the field contains data that has been updated, false otherwise</returns>
		public bool IsDirty( string field )
		{
			try
			{
				V7K_ITF_Item item = ItfFile.Find( field );
				return IsDirty( item.Offset, item.Length );
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Checks to see if a given byte offset and length has been updated since the last clear
		/// </summary>
		/// <param name="offset">the offset in the data buffer to check</param>
		/// <param name="length">how many bytes after the offset to check</param>
		/// <returns></returns>
		public bool IsDirty( int offset, int length )
		{
			lock ( myLock )
			{
				// the given data is "less" than the updated data; both ends are exclusive
				if ( offset + length <= UpdatedStart )
				{
					return false;
				}

				// the given data is "greater" than the updated data
				if ( offset >= UpdatedEnd )
				{
					return false;
				}
			}

			// With nothing updated since a clear, start and end are both zero, so no field
			// reports dirty.
			return true;
		}

		/// <summary>
		/// Retrieves the data buffer from the RtdBufBuilder
		/// </summary>
		/// <returns>the whole buffer of data</returns>
		public override string ToString()
		{
			string text;

			lock ( myLock )
			{
				text = DataBuffer.ToString();
			}

			return text;
		}
	}

	/// <summary>
	/// Contains the data that is put into the DataUpdate event. This is the data that was updated
	/// in the RtdBufBuilder object
	/// </summary>
	public class DataUpdateArgs : EventArgs
	{
		/// <summary>
		/// The raw data that was updated into the RtdBufBuilder
		/// </summary>
		public string Data { get; set; }

		/// <summary>
		/// The offset at which the data was updated into the RtdBufBuilder
		/// </summary>
		public uint Offset { get; set; }

		/// <summary>
		/// Represents the "dirty" data. The location at which the data was updated in the RtdBufBuilder
		/// </summary>
		public uint UpdatedStart { get; set; }

		/// <summary>
		/// Represents the "dirty" data. The total amount of data that was updated into the RtdBufBuilder
		/// </summary>
		public uint UpdatedEnd { get; set; }

		/// <summary>
		/// The length that the buffer has been updated. Has a range of the entire size of the RtdBufBuilder
		/// </summary>
		public uint UpdateLength { get { return UpdatedEnd - UpdatedStart; } }
	}
}
