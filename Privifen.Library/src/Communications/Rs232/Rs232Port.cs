/*
 * Opens a serial port through the Win32 file API, sets its speed, parity, data bits, stop bits and
 * timeouts, and writes bytes or encoded text to it synchronously. Open must come before Write and
 * Purge, because both use the handle that Open stores in portHandle. Close and Dispose release
 * that handle and reset it to the invalid value, and IsOpen tests for that value. The settings are
 * only read inside Open, so changing Port or Baud on an open port takes effect at the next Open.
 * Failures are raised as Rs232PortException, which carries the Win32 error code when a write
 * fails.
 */
using System;
using System.Text;
using Privifen.Library.Communications.Rs232;

namespace Privifen.Library.Communications.Rs232
{
    #region Exceptions
    /// <summary>
    /// Base type for this port's errors, so catching it also catches Rs232TimeoutException.
    /// </summary>
    public class Rs232PortException : System.ApplicationException
    {
        /// <summary>
        /// Stays 0 unless the (message, lastError) constructor is used; Write fills it from
        /// GetLastError.
        /// </summary>
        private int lastError;

        public int LastError
        {
            get { return lastError; }
        }


        public Rs232PortException(string message) : base(message)
        {
        }
        
        public Rs232PortException(string message, int lastError) : base(message) 
        {
            this.lastError = lastError;
        }
        
        public Rs232PortException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class Rs232TimeoutException : Rs232PortException
    {
        public Rs232TimeoutException(string message) : base(message) { }

        public Rs232TimeoutException(string message, int lastError) : base(message, lastError) { }
        
        public Rs232TimeoutException(string message, Exception innerException) : base(message, innerException) { }
    }
    #endregion Exceptions

    /// <summary>
    /// Implements RS232 communications via serial port
    /// </summary>
    public class Rs232Port: IDisposable
    {
        #region Private Variables
        /// <summary>
        /// Once set, a second Dispose does not call Close again.
        /// </summary>
        protected bool disposed = false;
        /// <summary>
        /// Starts at the invalid value, so IsOpen returns false and Close does nothing before the
        /// first Open.
        /// </summary>
        protected IntPtr portHandle = NativeRs232.InvalidHandleValue;
        /// <summary>
        /// With these defaults Open configures COM1 at 9600 baud, 8 data bits, no parity and one
        /// stop bit.
        /// </summary>
        private string port = "COM1";
        private int baudRate = 9600;
        private int dataBits = 8;
        private DataParity parity = DataParity.None;
        private DataStopBit stopBits = DataStopBit.One;
        #endregion // Private Variables
        #region Constructors 
        public Rs232Port()
        {
        }
        #endregion

        #region Destructors
		/// <summary>
		/// Dispose(false) closes the handle too, so a port that was never disposed is released.
		/// </summary>
		~Rs232Port()
		{
			Dispose(false);
		}
        #endregion

        #region IDisposable Methods
        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the handle is already closed, so the finalizer is not
            // needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not read. An override that frees more resources still needs this
        /// base call to close the handle.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The native handle is released on both paths.
                this.Close();
            }
            this.disposed = true;
        }
        #endregion

        #region Public Properties
        public string Port
        {
            get { return port; }
            set { port = value; }
        }

        public int Baud
        {
            get { return baudRate; }
            set { baudRate = value; }
        }

        public int DataBits
        {
            get { return dataBits; }
            set { dataBits = value; }
        }

        public DataParity Parity
        {
            get { return parity; }
            set { parity = value; }
        }

        public DataStopBit StopBits
        {
            get { return stopBits; }
            set { stopBits = value; }
        }

        /// <summary>
        /// Returns the driver's current timeouts, or an all-zero struct while the port is closed.
        /// The setter pushes a full set to the driver.
        /// </summary>
        internal NativeRs232.CommTimeouts Timeouts
        {
            get
            {
                NativeRs232.CommTimeouts timeouts = new NativeRs232.CommTimeouts ();
                if (this.portHandle != NativeRs232.InvalidHandleValue)
                    NativeRs232.GetCommTimeouts(this.portHandle, ref timeouts);
                return timeouts;
            }
            set
            {
                if (portHandle != IntPtr.Zero)
                    NativeRs232.SetCommTimeouts(portHandle, ref value);
            }
        }

        /// <summary>
        /// A subclass that returns true here makes Open request the overlapped attribute, and the
        /// synchronous Write then refuses to run.
        /// </summary>
        protected virtual bool IsOverlapped
        {
            get { return false; }
        }

        #endregion // Public Properties

        #region Public Methods
        public void Open()
        {
            NativeRs232.DCB dcbSerialParams = new NativeRs232.DCB();

            // A handle left open by an earlier Open is closed first, so it is never overwritten.
            Close();

            // The \\.\ device prefix opens the port by its device name. Share mode 0 makes the
            // open fail while another handle holds the port.
            try
            {
                // open port and get handle
                portHandle = NativeRs232.CreateFile("\\\\.\\" + Port,
                    NativeRs232.EFileAccess.GenericRead | NativeRs232.EFileAccess.GenericWrite,
                    0,                    // exclusive access
                    0,                    // default security
                    NativeRs232.ECreationDisposition.OpenExisting,
                    IsOverlapped ? NativeRs232.EFileAttributes.Overlapped : 0,
                    0);                   // no template


                // CreateFile reports failure with the invalid-handle value, not zero, so that is
                // the value tested here.
                if (this.portHandle == NativeRs232.InvalidHandleValue)
                    throw new Rs232.Rs232PortException("Unable to open " + Port);

                // Only BuildCommDCB and SetCommState have their results checked. Clearing errors
                // and purging both buffers drops anything queued under the old settings.
                // GetCommState fills the DCB, so fields the mode string leaves alone keep the
                // driver's current values.
                int result;
                // get current state
                result = NativeRs232.ClearCommError(portHandle, 0, 0);
                result = NativeRs232.PurgeComm(portHandle, NativeRs232.PURGE_TXCLEAR | NativeRs232.PURGE_RXCLEAR);
                result = NativeRs232.GetCommState(portHandle, ref dcbSerialParams);

                string parityName = "NOEM";
                // The parity enum's numeric value indexes this four-character string, so 2 selects
                // 'E'. A value outside 0..3 makes Substring throw, and the catch below rewraps
                // that exception.
                parityName = parityName.Substring((int)parity, 1);

                // With Baud 9600, DataBits 8 and a parity value of 0, the text is "baud=9600
                // parity=N data=8".
                string devControlBlock = string.Format("baud={0} parity={1} data={2}", baudRate, parityName, dataBits);
                result = NativeRs232.BuildCommDCB(devControlBlock, ref dcbSerialParams);
                if (result == 0)
                    throw new Rs232PortException("Unable to build COM state");
                // The mode string has no stop-bit entry. The stop-bit field is set directly from
                // the enum's numeric value before SetCommState applies the whole DCB.
                dcbSerialParams.StopBits = (Byte)stopBits;

                result = NativeRs232.SetCommState(portHandle, ref dcbSerialParams);
                if (result == 0)
                    throw new Rs232PortException("Unable to set COM state");

                NativeRs232.CommTimeouts ctmo = new NativeRs232.CommTimeouts();
                // Uses integer division by the baud rate: 9600 gives 1+5 = 6 ms allowed between
                // bytes, and 19200 gives 0+5 = 5 ms. A Baud of 0 throws DivideByZeroException,
                // which is rewrapped below.
                ctmo.ReadIntervalTimeout = ((10000 / Baud) + 5);

                // At 2400 baud the formula would give 4+5 = 9 ms; this replaces it with 100 ms.
                if (Baud == 2400)
                    ctmo.ReadIntervalTimeout = 100;

                // A read may take this multiplier times the bytes requested plus the 250 ms
                // constant. At 9600 baud a 100-byte read may wait 2*100+250 = 450 ms, and a
                // 100-byte write may wait 5*100+250 = 750 ms.
                ctmo.ReadTotalTimeoutMultiplier = ((10000 / Baud) + 1);
                ctmo.ReadTotalTimeoutConstant = 250;
                ctmo.WriteTotalTimeoutMultiplier = 5;
                ctmo.WriteTotalTimeoutConstant = 250;
                // Goes through the Timeouts setter, which writes them only when the handle is
                // non-zero.
                Timeouts = ctmo;
            }
            catch (System.Exception e)
            {
                // Every failure, including the Rs232PortExceptions thrown above, is rewrapped with
                // the same message and keeps the original as the inner exception.
                throw new Rs232PortException(e.Message, e);
            }
        }

        public bool IsOpen()
        {
            return portHandle != NativeRs232.InvalidHandleValue;
        }

        public void Close()
        {
            // Calling Close on a closed port does nothing, so Open and Dispose can call it
            // unconditionally.
            if (IsOpen())
            {
                NativeRs232.CloseHandle(portHandle);
                portHandle = NativeRs232.InvalidHandleValue;
            }
        }

        /// <summary>
        /// Clears the error state, discards both driver buffers, and returns whether PurgeComm
        /// succeeded.
        /// </summary>
        public bool Purge()
        {
            int errors = 0;
            // The error count is passed by value, so errors stays 0 and is never read.
            NativeRs232.ClearCommError(portHandle, errors, 0);
            int result = NativeRs232.PurgeComm(portHandle, NativeRs232.PURGE_TXCLEAR | NativeRs232.PURGE_RXCLEAR);

            if (result != 0)
                return true;
            else
                return false;
        }

        #region Write

        /// <summary>
        /// Write to port using ASCII
        /// </summary>
        public void Write(string textToSend)
        {
            Write(textToSend, Encoding.ASCII);
        }

        /// <summary>
        /// Write to port using the specified encoding
        /// </summary>
        public void Write(string textToSend, Encoding encoding)
        {
            Byte[] buffer = encoding.GetBytes(textToSend);
            Write(buffer);
        }

        /// <summary>
        /// Write to port using the specified buffer
        /// </summary>
        public void Write(Byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Write to port using the specified buffer, offset, and count
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            if (IsOverlapped)
                throw new Rs232.Rs232PortException("Must call overlapped write when port is opened in overlapped mode");

            // Only a nonzero offset that lies within bounds copies the slice into a new array.
            // With offset 0 the original buffer goes to WriteFile, which sends its first count
            // bytes.
            if (buffer != null && offset > 0 && count >= 0 && offset + count <= buffer.Length)
            {
                byte[] part = new byte[count];
                Array.Copy(buffer, offset, part, 0, count);
                buffer = part;
            }

            int dwBytesWritten = 0;

            bool bResult = NativeRs232.WriteFile(portHandle,    //handle to file to write to
                buffer,         //pointer to data to write to file
                count,        //number of bytes to write
                out dwBytesWritten,  //pointer to number of bytes written
                IntPtr.Zero);         //pointer to structure needed for overlapped I/O

            if (!bResult)
            {
                // The Win32 error code is stored in the exception's LastError.
                throw new Rs232.Rs232PortException("The Write Operation Failed!", NativeRs232.GetLastError());
            }
        }
        #endregion Write
        #endregion

    }
}
