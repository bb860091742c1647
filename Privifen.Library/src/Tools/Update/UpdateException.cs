/*
 * Exception for failures during an update, carrying an UpdateError category besides the message;
 * the one-argument constructor uses an empty message so callers can rely on the category alone.
 */
using System;

namespace Privifen.Library.Tools.Update
{
    /// <summary>
    /// Thrown for errors encountered while carrying out an update process.
    /// </summary>
    public class UpdateException : Exception
    {
        /// <summary>
        /// The type of update error represented by this exception.
        /// </summary>
        public readonly UpdateError UpdateError;

        /// <summary>
        /// Initializes a new instance of <see cref="UpdateException"/>.
        /// </summary>
        /// <param name="updateError">Specifies the type of error for this exception instance.</param>
        public UpdateException(UpdateError updateError)
            : this(updateError, string.Empty) { }

        /// <summary>
        /// Initializes a new instance of <see cref="UpdateException"/>.
        /// </summary>
        /// <param name="updateError">Specifies the type of error for this exception instance.</param>
        /// <param name="message">Used to represent the error message associated with this exception instance.</param>
        public UpdateException(UpdateError updateError, string message)
            : base(message)
        {
            // Readonly, so the category chosen at construction cannot change while the exception
            // is handled.
            this.UpdateError = updateError;
        }
    }
}
