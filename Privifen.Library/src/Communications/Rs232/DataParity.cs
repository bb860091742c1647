namespace Privifen.Library.Communications.Rs232
{
    /// <summary>
    /// Specifies the parity bit for an <see cref="Rs232"/>.
    /// </summary>
    public enum DataParity
    {
        /// <summary>
        /// No parity check occurs.
        /// </summary>
        None = (int)System.IO.Ports.Parity.None,

        /// <summary>
        /// Sets the parity bit so that the count of bits set is an odd number.
        /// </summary>
        Odd = (int)System.IO.Ports.Parity.Odd,

        /// <summary>
        /// Sets the parity bit so that the count of bits set is an even number.
        /// </summary>
        Even = (int)System.IO.Ports.Parity.Even,

        /// <summary>
        /// Leaves the parity bit set to 1.
        /// </summary>
        Mark = (int)System.IO.Ports.Parity.Mark
    }
}
