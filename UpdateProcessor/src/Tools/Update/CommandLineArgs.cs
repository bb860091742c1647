using System;

namespace Privifen.Library.Tools.Update
{
	/// <summary>
	/// Class encapsulating command line parameters passed to the update processor
	/// from the calling program.
	/// </summary>
	internal class CommandLineArgs
	{
		/// <summary>
		/// Exactly two arguments are accepted: the client executable path first, then the path of
		/// the serialized download results.
		/// </summary>
		public const int ExpectedArgumentCount = 2;

		#region Member Variables
		public readonly string ClientExecutablePath;
		public readonly string DownloadResultsPath;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="clientExecutablePath">The full path to the client executable
		/// that is to be updated.</param>
		/// <param name="downloadResultsPath">The full path to the serialized download results.</param>
		private CommandLineArgs(string clientExecutablePath, string downloadResultsPath)
		{
			ClientExecutablePath = clientExecutablePath;
			DownloadResultsPath = downloadResultsPath;
		}

		/// <summary>
		/// Parses command line parameters passed in from the calling application
		/// to see if they are valid.
		/// </summary>
		/// <param name="commandLineArguments">The arguments copied directly from main() function of EntryPoint class.</param>
		/// <exception cref="UpdateException">Thrown if the number of arguments is not correct
		/// or if the arguments could not be read.</exception>
		public static CommandLineArgs Parse(string[] commandLineArguments)
		{
			// The array must not be null. Only a wrong count is reported as
			// InvalidCommandArguments.
			int argumentCount = commandLineArguments.Length;
			if (argumentCount != ExpectedArgumentCount)
				throw new UpdateException(UpdateError.InvalidCommandArguments);

			// After the count check the index reads cannot fail. Any exception is still wrapped so
			// callers only see UpdateException.
			try{
				string clientExecutablePath = commandLineArguments[0];
				string downloadResultsPath = commandLineArguments[1];

				return new CommandLineArgs(clientExecutablePath, downloadResultsPath);
			}
			catch(Exception e) {
				throw new UpdateException(UpdateError.InvalidCommandArguments, e.Message);
			}
		}
	}
}
