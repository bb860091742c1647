using System;
using System.Collections;
using System.Threading;
using System.Diagnostics;

namespace Privifen.Library.Tools
{
    /// <summary>
    /// QueuedExecutionThread is a supporting class that allows you to pass custom data to a reading worker thread.  This component allows the consumer to queue multiple
    /// items for the worker to process.  Generally, a producer/comsumer thread type.  The producer is the user and the consumer is the worker thread.
    /// </summary>
    public class QueuedExecutionThread
    {
        /// <summary>
        /// QueuedExecutionThread.CallbackHandler is used to signal that data is available for synchronized processing.  It's up to the user to implement thread-safe access
        /// to the executionContext values.
        /// </summary>
        /// <param name="executionContext">Userdefined value mentioned in QueuedExecutionThread class summary.</param>
        public delegate void CallbackHandler(object executionContext);

        private CallbackHandler callback;       // the user defined execution handler
        private Thread thread;                  // this component does the processing from this thread
        private ManualResetEvent exitEvent;     // signal the thread wait to exit
        private AutoResetEvent queueEvent;      // signal the queEvent was entered
        private Queue queue = new Queue();      // the execution context objects are stored in this queue
        private bool disposed;                  // indicates whether we've been disposed or not

        /// <summary>
        /// A new QueuedExecutionThread object.
        /// </summary>
        /// <param name="callback">QueuedExecutionThread.CallbackHandler delegate</param>
        public QueuedExecutionThread(CallbackHandler callback)
        {
            if (callback == null)
            {
                throw new System.InvalidOperationException("QueuedExecutionThread call cannot be null");
            }
            this.callback = callback;
        }
        ~QueuedExecutionThread()
        {
            Dispose(false);
        }
        
        /// <summary>
		/// Dispose - cross-language compatible dispose method 
		/// Both the user, and the GC can call Dispose to clean up resources that
		/// are used by this object.  The code that performs the actual cleanup
		/// is placed in the virtual Dispose(bool) method.  This allows the user
		/// to have different behavior when they call Dispose as opposed to when the
		/// garbage collector calls Dispose.  
		/// Example:  If the user calls Dispose we also want to clean up managed 
		/// resources, but the garbage collector shouldn't because it will clean them
		/// up later.  On the other hand both the GC and the user will want the 
		/// unmanaged resources freed.
		/// </summary>
        public void Dispose()
        {
            Dispose(true);
            // tell the GC that cleanup was succesful and it's known that the object is disposed.
            // refer to Dispose(bool) for explanation.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// This virtual method will execute code required to clean up resources used by
        /// this object. Both the GC and the user use this code.
        /// </summary>
        /// <param name="disposing">true - user calls Dispose, false - the GC calls Dispose while destructing the object.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    Stop();
                }
            }
            // This is set on every call, including the finalizer path, which skips Stop.
            disposed = true;
        }

        /// <summary>
        /// Start is used to start the worker thread which is used to execute the user's callback function.  After you call start, it will be
        /// either IsStarted return true or a ThreadStateException being thown from thread.Start which will be propogated.  If IsStarted is true,
        /// you can assume that the method worked.  However, it could still throw an exception.
        /// </summary>
        public void Start()
        {
            // Stop runs first so a previous worker is signaled and joined before its events are
            // replaced. An old thread keeps using the handles it captured in its own events array.
            Stop();                                             // Stop the current thread if it's running.
            exitEvent = new ManualResetEvent(false);            // create an event so we can exit the thread cleanly without the need to abort the 
            queueEvent = new AutoResetEvent(false);             // create an even for the wait in the thread that signals a queu
            thread = new Thread(new ThreadStart(ThreadProc));   // create a new thread with the ThreadProc delegate
            thread.Name = "QueuedExecutionThread";              // this wil show up in the debug directory
            thread.Priority = ThreadPriority.Normal;            // let other threads get a crack at the box
            thread.Start();                                     // start the thread and register the callback execution handler.
        }

        /// <summary>
        /// Stop - Stop the thread if it's currently running.  If the thread is not started or doesn't exist, this method will do nothing.
        /// </summary>
        public void Stop()
        {
            if (IsStarted)
            {
                exitEvent.Set();                // exit the thread nicely
                // Stop can block for about five seconds in the worst case: 4000 ms for a
                // cooperative exit, then 1000 ms after Interrupt.
                if (!thread.Join(4000)) // 4 second grace period
                {
                    // Interrupt only takes effect at a blocking point such as the Sleep or WaitAny
                    // in the loop. If it lands inside the callback's try block, the inner catch
                    // logs it and the loop keeps running.
                    thread.Interrupt();         // it didn't cooperatively leave.  We can try Interrupt(), which will interupt the WaitAny() in the worker thread.
                    if (!thread.Join(1000))     // 1 second extra grace period to make sure that the thread Interrupt() worked.
                    {
						Trace.WriteLine(thread.Name + " thread failed to exit");
						// On this path the thread field stays set, so IsStarted remains true and
						// both events stay open.
						return;
                    }
                }

                thread = null;              // the thread exited, so destroy the thread object.
                exitEvent.Close();          // close the execution event handle
                queueEvent.Close();         // close the queue event handle
            }
        }
        
        /// <summary>
        /// IsStarted - indicates that the thread has been started.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                if (thread != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Queue - Queue an item onto the execution thread's queue.  This method will return immediately since the thread will process the queue later.
        /// </summary>
        /// <param name="executionContext"></param>
        public void Queue(object executionContext)
        {
            // Before Start and after Stop there is no thread, and the queue event is closed.
            if (!IsStarted) // this won't work b/c the thread doesn't exist
                throw new System.InvalidOperationException("QueuedExecutionThread - Cannot queue before thread started");

            lock (queue.SyncRoot)
            {
                queue.Enqueue(executionContext);
                // Enqueue and Set happen under the same lock the worker takes to dequeue, so an
                // item is never counted without its signal being raised.
                queueEvent.Set();       // signal the queue event to the waiting thread.
            }
        }

        /// <summary>
        /// ThreadProc calls the actual thread behavior in a try-catch block.  It also arranges logging for any exceptions the occur in the thread.
        /// </summary>
        private void ThreadProc()
        {
            try
            {
                ThreadProcInner();
            }
            catch (ThreadInterruptedException)  // this will hit if the thread is Interrupt() is called on the worker thread
            {
                // This is reached when Interrupt hits Sleep or WaitAny outside the per-item try
                // block.
                Trace.WriteLine(Thread.CurrentThread.Name + " thread was interrupted");
            }
            catch (Exception e) // catch any other .NET exception
            {
                Trace.WriteLine(Thread.CurrentThread.Name + " thread threw an exception: " + e.ToString());
            }
            catch   // non .NET exceptions
            {
                Trace.WriteLine(Thread.CurrentThread.Name + " Thread threw an exception");
            }
        }

        /// <summary>
        /// ThreadProc is the main thread entry point and waits until an exit or queue event is signaled.  Otherwise it will execute the callback specified.
        /// </summary>
        private void ThreadProcInner()
        {
            // ensure this thread is in the MTA
            ApartmentState ap = System.Threading.Thread.CurrentThread.ApartmentState;
            if (ap != System.Threading.ApartmentState.MTA)
            {
                System.Threading.Thread.CurrentThread.ApartmentState = System.Threading.ApartmentState.MTA;
            }

            // local events
            WaitHandle[] events = new WaitHandle[] {exitEvent, queueEvent};

            while (true)
            {
                // This puts a pause of at least about 1 ms before every item and every wait.
                Thread.Sleep(1);
                // This check is what lets Dispose(false) from the finalizer end the loop, since
                // that path never calls Stop.
                if (disposed)
                {
                    return;
                }

                // An AutoResetEvent collapses several Set calls into one signal. Example: three
                // items queued before the worker wakes produce one wake-up. The worker then
                // handles the other two without waiting, because Count stays at 1 or more.
                if (queue.Count < 1)
                {
                    // When both events are signaled, WaitAny returns the lowest index, so exit
                    // (index 0) wins over pending work.
                    int index = WaitHandle.WaitAny(events, Timeout.Infinite, false);
                    // Wake-up call
                    if(index == 0)
                    {
                        return;
                    }
                    else if (index != 1)
                    {
                        continue;
                    }
                }

                try
                {
                    object obj = null;
                    lock (queue.SyncRoot)   // this can go outside of the "execute" lock since it operates on the queue only.
                    {
                        // A Set can remain pending for an item already taken in an earlier pass
                        // without waiting, so a wake-up may find the queue empty. The continue
                        // leaves the lock before looping.
                        if (queue.Count < 1)    // just in case..get another wake-up call
                        {
                            continue; // another wake up for us, but nothing there!
                        }
                        obj = queue.Dequeue();
                    }

                    if(callback != null)
                        callback(obj);
                }
				catch (Exception ex)
				{
					// A failing callback is logged and the loop moves on to the next item; the
					// worker keeps running.
					Trace.WriteLine(ex.ToString());
				}
            }
        }
    }
}
