using System;
using System.Globalization;
using Org.Mentalis.Files;

namespace Privifen.V7000.ITF
{
	/// <summary>
	/// Represents an item in an ITF. An ITF is composed of ITF items.
	/// </summary>
	public class V7K_ITF_Item
	{
		//=========================================
		// Member Variables
		//=========================================
		#region Member Variables

		/// <summary>
		/// Used in the itemJustify property, no justification
		/// </summary>
		public const string JustifyNone = "N";

		/// <summary>
		/// Used in the itemJustify property, left justification
		/// </summary>
		public const string JustifyLeft = "L";

		/// <summary>
		/// Used in the itemJustify property, right justification
		/// </summary>
		public const string JustifyRight = "R";

		/// <summary>
		/// Used in the itemJustify property, center justification
		/// </summary>
		public const string JustifyCenter = "C";

		private string itemName;
		private int itemOffset;
		private int itemLength;
		private string itemJustify;
		private string itemSampleText;

		#endregion // Member Variables

		//=========================================
		// Properties
		//=========================================
		#region Properties

		/// <summary>
		/// Gets or sets the name of the ITF item
		/// </summary>
		public string Name
		{
			get
			{
				return itemName;
			}

			set
			{
				itemName = value;
			}
		}

		/// <summary>
		/// Gets or sets the offset of the ITF Item
		/// </summary>
		public int Offset
		{
			get
			{
				return itemOffset;
			}

			set
			{
				itemOffset = value;
			}
		}

		/// <summary>
		/// Gets or sets the length of the ITF item
		/// </summary>
		public int Length
		{
			get
			{
				return itemLength;
			}

			set
			{
				itemLength = value;
			}
		}

		/// <summary>
		/// Gets or sets the justification of the ITF item
		/// </summary>
		public string Justify
		{
			get
			{
				return itemJustify;
			}

			set
			{
				// An empty string becomes JustifyNone; otherwise only the first character,
				// upper-cased, is kept, so "right" is stored as "R". A null value throws.
				if (value.Length > 0)
				{
					itemJustify = value.ToUpper(CultureInfo.InvariantCulture).Substring(0, 1);
				}
				else
				{
					itemJustify = JustifyNone;
				}
			}
		}

		/// <summary>
		/// Gets or sets sample text corresponding to the ITF item
		/// </summary>
		public string SampleText
		{
			get
			{
				return itemSampleText;
			}

			set
			{
				// Sample text is capped at 40 characters.
				if (value.Length < 40)
				{
					itemSampleText = value;
				}
				else
				{
					itemSampleText = value.Substring(0, 40);
				}
			}
		}

		#endregion // Properties

		//=========================================
		// Methods
		//=========================================
		#region Methods

		/// <summary>
		/// Load an ITF item
		/// </summary>
		/// <param name="Reader">An IniReader object</param>
		/// <param name="section">An ITF section</param>
		public void Load(IniReader Reader, string section)
		{
			itemName = Reader.ReadString(section, "Name");
			itemLength = Reader.ReadInteger(section, "Length", 0);
			// Justify goes through its setter, so a file value such as "right" is reduced to "R";
			// SampleText is written directly, skipping the 40-character cap.
			Justify = Reader.ReadString(section, "Justify", V7K_ITF_Item.JustifyNone);
			itemSampleText = Reader.ReadString(section, "Sample_Text");
		}

		/// <summary>
		/// overload the ToString method to output all the information in an ITF item
		/// </summary>
		/// <returns>a string representation of the ITF item, all values are separated by commas</returns>
		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}, {3}, {4}", this.Name, this.Offset, this.Length, this.Justify, this.SampleText);
		}

		#endregion // Methods
	}

	/// <summary>
	/// Represents a full ITF
	/// </summary>
	public class V7K_ITF_READER
	{
		//=========================================
		// Member Variables
		//=========================================
		#region Member Variables

		private IniReader Reader;

		private int nFields;
		public string strDescription;
		public V7K_ITF_Item[] ItfItems;

		#endregion // Member Variables

		//=========================================
		// Properties
		//=========================================
		#region Properties

		/// <summary>
		/// returns the file name of the ITF
		/// </summary>
		public string FileName
		{
			get
			{
				return Reader.Filename;
			}
			set
			{
				Reader.Filename = value;
			}
		}

		/// <summary>
		/// Returns the amount of bytes in the ITF
		/// </summary>
		public int Size
		{
			get
			{
				int size = 0;
				if (ItfItems != null && ItfItems.Length > 0)
				{
					// Size assumes the last item ends the template, which holds because Load lays
					// items end to end in file order.
					size = ItfItems[ItfItems.Length - 1].Offset + ItfItems[ItfItems.Length - 1].Length;
				}
				return size;
			}
		}


		#endregion // Properties

		//=========================================
		// Methods
		//=========================================
		#region Methods

		/// <summary>
		/// Constructs an empty V7K ITF
		/// </summary>
		public V7K_ITF_READER()
		{
			// An empty reader leaves ItfItems null, so Find and the other lookups throw until a
			// template is loaded.
			Reader = new IniReader("");
		}

		/// <summary>
		/// Constructs a V7K ITF via a filepath
		/// </summary>
		/// <param name="strFileName">the filepath of the ITF, must point to a .txt file</param>
		public V7K_ITF_READER( string strFileName )
		{
			Reader = new IniReader( strFileName );

			Load( strFileName );
		}

		/// <summary>
		/// Load an ITF via a filepath
		/// </summary>
		/// <param name="strFileName">the filepath of the ITF, must point to a .txt file</param>
		public void Load( string strFileName )
		{
			Reader.Filename = strFileName;

			// Fields are read as sections Field1 to FieldN, where N is NumFields.
			nFields = Reader.ReadInteger( "Template", "NumFields" );
			strDescription = Reader.ReadString( "Template", "Description" );

			// Pull all of the Item field names from the ITF.
			ItfItems = new V7K_ITF_Item[nFields];
			int offset = 0;
			for ( int i = 0; i < ItfItems.Length; i++ )
			{
				string strField = string.Format( "Field{0}", i + 1 );
				ItfItems[i] = new V7K_ITF_Item();
				ItfItems[i].Load( Reader, strField );
				// Offsets come from summing the lengths of earlier fields, not from the file.
				// Example: lengths 3, 5, 2 give offsets 0, 3, 8.
				ItfItems[i].Offset = offset;
				offset += ItfItems[i].Length;
			}
		}

		/// <summary>
		/// Find a non-table item within the ITF with a given name
		/// </summary>
		/// <param name="strName">Case-insensitive name of the item</param>
		/// <returns>the item that has the same name as strName</returns>
		public V7K_ITF_Item Find( string strName )
		{
			// Names compare after upper-casing in the current UI culture, so the match depends on
			// that culture. With duplicate names the first in file order wins.
			string strTemp = strName.ToUpper( CultureInfo.CurrentUICulture );
			foreach ( V7K_ITF_Item item in this.ItfItems )
			{
				if ( item.Name.ToUpper( CultureInfo.CurrentUICulture ) == strTemp )
				{
					return item;
				}
			}

			// Let the caller know if we didn't find it.
			throw new System.ArgumentException( "Did not find name that matched!" );
		}

		/// <summary>
		/// Find a non-table item within the ITF with a given name, does not throw an exception
		/// </summary>
		/// <param name="strName">Case-insensitive name of the item</param>
		/// <param name="foundItem">the item that has the same name as strName</param>
		/// <returns>true if an item with the same name as strName was found, false otherwise</returns>
		public bool TryFind( string strName, out V7K_ITF_Item foundItem )
		{
			string strTemp = strName.ToUpper( CultureInfo.CurrentUICulture );
			foreach ( V7K_ITF_Item item in this.ItfItems )
			{
				if ( item.Name.ToUpper( CultureInfo.CurrentUICulture ) == strTemp )
				{
					foundItem = item;
					return true;
				}
			}
			foundItem = null;

			// Let the caller know if we didn't find it.
			return false;
		}

		/// <summary>
		/// Find a Table item within the ITF of a given table name, row, and column
		/// </summary>
		/// <param name="strTable">Case-insensitive name of the table</param>
		/// <param name="nRow">the desired row number</param>
		/// <param name="strColumn">the desired column in the table</param>
		/// <returns>Item in the ITF at row nRow, column strColumn in the table, strTable</returns>
		public V7K_ITF_Item Find( string strTable, int nRow, string strColumn )
		{
			foreach ( V7K_ITF_Item item in this.ItfItems )
			{
				// Table items have names of four dot-separated parts: "T", table, row and column.
				string[] temp = item.Name.Split( '.' );
				if ( temp != null && temp.Length == 4 && temp[0].ToUpper( CultureInfo.InvariantCulture ) == "T" 
					&& temp[1].ToUpper( CultureInfo.CurrentUICulture ) == strTable.ToUpper( CultureInfo.CurrentUICulture ) 
					&& Convert.ToInt32( temp[2] ) == nRow && temp[3].ToUpper( CultureInfo.CurrentUICulture ) 
					== strColumn.ToUpper( CultureInfo.CurrentUICulture ) )
				{
					return item;
				}
			}

			// Let the caller know if we didn't find it.
			throw new Exception( "Did not find table item that matched!" );
		}

		/// <summary>
		/// Find a Table item within the ITF of a given table name, row, and column
		/// </summary>
		/// <param name="strTable">Case-insensitive name of the table</param>
		/// <param name="strRow">the desired row number, can be a string value such as "A"</param>
		/// <param name="strColumn">the desired column in the table, can be a string value such as "A"</param>
		/// <returns>Item in the ITF at row strRow, column strColumn in the table, strTable</returns>
		public V7K_ITF_Item Find(string strTable, string strRow, string strColumn)
		{
			foreach ( V7K_ITF_Item item in this.ItfItems )
			{
				string[] temp = item.Name.Split( '.' );
				if ( temp != null && temp.Length == 4 && temp[0].ToUpper( CultureInfo.InvariantCulture ) == "T" 
					&& temp[1].ToUpper( CultureInfo.CurrentUICulture ) == strTable.ToUpper( CultureInfo.CurrentUICulture ) 
					&& temp[2].ToUpper( CultureInfo.CurrentUICulture ) == strRow.ToUpper( CultureInfo.CurrentUICulture ) 
					&& temp[3].ToUpper( CultureInfo.CurrentUICulture ) == strColumn.ToUpper( CultureInfo.CurrentUICulture ) )
				{
					return item;
				}
			}

			// Let the caller know if we didn't find it.
			throw new Exception( "Did not find table item that matched!" );
		}

		/// <summary>
		/// Find the size of one row of a table in the ITF
		/// </summary>
		/// <param name="strTable">Case-insensitive name of the table</param>
		/// <returns>The size of a table row in bytes</returns>
		public int GetTableRowSize( string strTable )
		{
			int size = 0;
			string firstColumn = null;
			foreach ( V7K_ITF_Item item in this.ItfItems )
			{
				string[] temp = item.Name.Split( '.' );
				if ( temp != null && temp.Length == 4 && temp[0].ToUpper( CultureInfo.InvariantCulture ) == "T" 
					&& temp[1].ToUpper( CultureInfo.CurrentUICulture ) == strTable.ToUpper( CultureInfo.CurrentUICulture ) )
				{
					// The first matching item fixes the row; summing stops at the first item of a
					// different row, so the row's items must come first and together in the file.
					if ( firstColumn == null || firstColumn.Length < 1 )
					{
						firstColumn = temp[2];
					}
					else if ( firstColumn != temp[2] )
					{
						break;
					}

					size += item.Length;
				}
			}
			return size;
		}

		/// <summary>
		/// Retrieve a list of all the fields found in the ITF
		/// </summary>
		/// <returns></returns>
		public string[] GetNameList()
		{
			string[] list = new string[this.ItfItems.Length];
			for ( int i = 0; i < this.ItfItems.Length; i++ )
			{
				list[i] = this.ItfItems[i].Name;
			}

			return list;
		}
		#endregion
	}
}
