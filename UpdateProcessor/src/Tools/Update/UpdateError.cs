/*
 * Defines a closed set of update outcomes as fixed instances of a class with a private
 * constructor; each instance holds a numeric code, a name and a message. An instance converts
 * implicitly to int, and FromErrorCode maps an int back to the same shared instance. No other
 * instances can be made, so outcomes can be compared by reference, as EntryPoint does with
 * Success. ToString yields the message, which is the text EntryPoint writes into its failure log
 * entry. UpdateException carries one of these outcomes, so a catcher can record why the update
 * stopped.
 */
using System;

namespace Privifen.Library.Tools.Update
{
	public sealed class UpdateError
	{
		#region Instance Data
		private int errorCodeValue;
		private string errorName;
		private string errorMessage;
		#endregion

		#region Instance Code
		private UpdateError(int errorCodeValue, string errorName, string errorMessage)
		{
			this.errorCodeValue = errorCodeValue;
			this.errorName = errorName;
			this.errorMessage = errorMessage;
		}

		public static implicit operator int(UpdateError updateError)
		{
			return updateError.errorCodeValue;
		}

		public override string ToString()
		{
			return errorMessage;
		}

		/// <summary>
		/// Codes 0 through 8 return the matching static instance, so 3 gives FileDownloadFailure.
		/// Any other value, such as 9 or -1, throws ArgumentException.
		/// </summary>
		public static UpdateError FromErrorCode(int errorCode)
		{
			switch(errorCode)
			{
				case 0:
					return Success;
				case 1:
					return InternalFailure;
				case 2:
					return UpdateNotNeeded;
				case 3:
					return FileDownloadFailure;
				case 4:
					return CallingExeNotStopped;
				case 5:
					return InvalidCommandArguments;
				case 6:
					return ConcurrencyError;
				case 7:
					return CommunicationError;
				case 8:
					return FileCopyError;
				default:
					throw new ArgumentException("ErrorCode is not an UpdateError.", "errorCode");
			}
		}
		#endregion

		#region Instances
		/// <summary>
		/// Each code here must match its case in FromErrorCode, so that an instance survives the
		/// round trip through int and back.
		/// </summary>
		public static readonly UpdateError Success = new UpdateError(0, "Success",
			"Update successful.");
		public static readonly UpdateError InternalFailure= new UpdateError(1, "InternalFailure",
			"An unknown internal error occurred within the update processor.");
		public static readonly UpdateError UpdateNotNeeded= new UpdateError(2, "UpdateNotNeeded",
			"No updates needed to be installed.");
		public static readonly UpdateError FileDownloadFailure= new UpdateError(3, "FileDownloadFailure",
			"One or more of the files required for the update were not downloaded.");
		public static readonly UpdateError CallingExeNotStopped = new UpdateError(4, "CallingExeNotStopped",
			"The program that called the update processor could not be shutdown.");
		public static readonly UpdateError InvalidCommandArguments = new UpdateError(5, "InvalidCommandArguments",
			"The update processor failed because the command line arguments it was passed were not correct.");
		public static readonly UpdateError ConcurrencyError = new UpdateError(6, "ConcurrencyError",
			"The update processor failed because another instance of the program was running on the system.");
		public static readonly UpdateError CommunicationError = new UpdateError(7, "CommunicationError",
			"The update processor failed because there was a problem contacting the update server.");
		public static readonly UpdateError FileCopyError = new UpdateError(8, "FileCopyError",
			"The update failed because one or more files could not be copied correctly.  Any updated files have been " +
			"rolled back to the previous version.");
		#endregion
	}

	public class UpdateException : Exception
	{
		public readonly UpdateError UpdateError;

		/// <summary>
		/// This overload passes an empty string as the base Exception message. The outcome is then
		/// read only from the UpdateError field.
		/// </summary>
		public UpdateException(UpdateError updateError) : this(updateError, String.Empty) {}
		public UpdateException(UpdateError updateError, string message) : base(message)
		{
			this.UpdateError = updateError;
		}
	}
}
