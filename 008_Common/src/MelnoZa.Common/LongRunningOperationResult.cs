/*
 * Holds the immutable outcome of a long-running operation: an exception, a user-cancelled flag, or
 * neither. On cancellation the constructor drops a ThreadAbortException, so aborting the worker
 * thread to cancel does not also count as a failure.
 */
using System;
using System.Threading;

namespace MelnoZa.Common
{
    public class LongRunningOperationResult
    {
        private readonly Exception exception;
        private readonly bool userCancelled;

        public LongRunningOperationResult(Exception exception, bool userCancelled)
        {
            this.exception = exception;
            this.userCancelled = userCancelled;
            if (this.UserCancelled)
            {
                if (this.Exception is ThreadAbortException)
                {
                    this.exception = null; //Ignore final ThreadAbortException if this result signifies that the user cancelled
                }
            }
        }

        public Exception Exception
        {
            get { return this.exception; }
        }

        public bool ExceptionOccurred
        {
            get { return this.Exception != null; }
        }

        public bool UserCancelled
        {
            get { return this.userCancelled; }
        }

        /// <summary>
        /// Success requires both no exception and no cancellation, so a cancelled run is never
        /// reported as successful.
        /// </summary>
        public bool CompletedSuccessFully
        {
            get { return (this.Exception == null) && (this.UserCancelled == false); }
        }
    }
}
