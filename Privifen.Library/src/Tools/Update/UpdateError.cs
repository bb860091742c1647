/*
 * Defines a closed set of nine update results, codes 0 to 8, each a shared read-only instance with
 * a code, a name and a message. An implicit conversion turns a result into its int code, and
 * FromErrorCode maps a code back to the same instance. For example, FileCopyError converts to 8,
 * and FromErrorCode(8) returns that FileCopyError object, so reference comparison works.
 */
using System;

namespace Privifen.Library.Tools.Update
{
	/// <summary>Represents the errors that are returned from the update processor.</summary>
	public sealed class UpdateError
	{
		public static readonly UpdateError Success = new UpdateError(0, "Success", "Update successful.");
		public static readonly UpdateError InternalFailure = new UpdateError(1, "InternalFailure", "An unknown internal error occurred within the update processor.");
		public static readonly UpdateError UpdateNotNeeded = new UpdateError(2, "UpdateNotNeeded", "No updates needed to be installed.");
		public static readonly UpdateError FileDownloadFailure = new UpdateError(3, "FileDownloadFailure", "One or more of the files required for the update were not downloaded.");
		public static readonly UpdateError CallingExeNotStopped = new UpdateError(4, "CallingExeNotStopped", "The program that called the update processor could not be shutdown.");
		public static readonly UpdateError InvalidCommandArguments = new UpdateError(5, "InvalidCommandArguments", "The update processor failed because the command line arguments it was passed were not correct.");
		public static readonly UpdateError ConcurrencyError = new UpdateError(6, "ConcurrencyError", "The update processor failed because another instance of the program was running on the system.");
		public static readonly UpdateError CommunicationError = new UpdateError(7, "CommunicationError", "The update processor failed because there was a problem contacting the update server.");
		public static readonly UpdateError FileCopyError = new UpdateError(8, "FileCopyError", "The update failed because one or more files could not be copied correctly.  Any updated files have been rolled back to the previous version.");

		private int errorCodeValue;
		private string errorName;
		private string errorMessage;

		/// <summary>
		/// The private constructor means the static fields are the only instances.
		/// </summary>
		private UpdateError(int errorCodeValue, string errorName, string errorMessage)
		{
			this.errorCodeValue = errorCodeValue;
			this.errorName = errorName;
			this.errorMessage = errorMessage;
		}

		/// <summary>
		/// Converting a null reference throws NullReferenceException.
		/// </summary>
		public static implicit operator int(UpdateError updateError)
		{
			return updateError.errorCodeValue;
		}

		/// <summary>
		/// Returns the descriptive message, not the short name.
		/// </summary>
		public override string ToString()
		{
			return errorMessage;
		}

		/// <summary>Create an UpdateError instance from an error code.</summary>
		public static UpdateError FromErrorCode(int errorCode)
		{
			// Any code outside 0..8 throws ArgumentException rather than returning a default.
			switch (errorCode)
			{
				case 0:
					return UpdateError.Success;
				case 1:
					return UpdateError.InternalFailure;
				case 2:
					return UpdateError.UpdateNotNeeded;
				case 3:
					return UpdateError.FileDownloadFailure;
				case 4:
					return UpdateError.CallingExeNotStopped;
				case 5:
					return UpdateError.InvalidCommandArguments;
				case 6:
					return UpdateError.ConcurrencyError;
				case 7:
					return UpdateError.CommunicationError;
				case 8:
					return UpdateError.FileCopyError;
				default:
					throw new ArgumentException("ErrorCode is not an UpdateError.", "errorCode");
			}
		}
	}
}
