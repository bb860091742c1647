using System.Collections.Generic;

namespace Privifen.Library.Tools
{
	/// <summary>
	/// Defines an action that supports change transactions and the ability
	/// to deliver performance provided rollbacks for an undo feature.
	/// </summary>
	public interface IAction
	{
		/// <summary>
		/// Rolls back the action performed on the specified modified objects.
		/// </summary>
		/// <param name="modifiedObjects">Specifies the objects that were modified.</param>
		void Undo(System.Collections.IList modifiedObjects);
	}
}
