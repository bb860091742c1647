/*
 * Shows the wait cursor while an instance is alive, and Dispose restores the cursor that was
 * current when it was created.
 */
using System;
using System.Windows.Forms;

namespace Privifen.Library.Tools
{
	public class WaitCursor : IDisposable
	{
		public WaitCursor()
		{
			curr = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Cursor.Current = curr;
		}

		#endregion

		private Cursor curr;
	}
}
