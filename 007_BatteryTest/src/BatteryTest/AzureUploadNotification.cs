namespace BatteryTest
{
    using System;

    /// <summary>
    /// Class used to notify upload status.
    /// </summary>
    public class AzureUploadNotification
    {
        /// <summary>
        /// The unique identifier.
        /// </summary>
        private int uniqueId;

        /// <summary>
        /// The message.
        /// </summary>
        private string message;

        /// <summary>
        /// The time created.
        /// </summary>
        private DateTime timeCreated;

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureUploadNotification"/> class.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="message">The message.</param>
        public AzureUploadNotification(int uniqueId, string message)
        {
            // Every notification with the same id is shown in one block in the feedback form.
            this.uniqueId = uniqueId;
            this.message = message;
            // Local time is taken once here and is the only ordering key. Equal stamps keep the
            // order in which they were received.
            this.timeCreated = DateTime.Now;
        }

        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public int UniqueId
        {
            get { return this.uniqueId; }

            private set { this.uniqueId = value; }
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get { return this.message; }

            private set { this.message = value; }
        }

        /// <summary>
        /// Gets the time created.
        /// </summary>
        /// <value>The time created.</value>
        public DateTime TimeCreated
        {
            get { return this.timeCreated; }

            private set { this.timeCreated = value; }
        }

        /// <summary>
        /// Sends the specified feedback form.
        /// </summary>
        /// <param name="feedbackForm">The feedback form.</param>
        public void Send(AzureUploadFeedbackForm feedbackForm)
        {
            // A null form makes this a no-op. It may be called from any thread, because the form
            // marshals to its UI thread itself.
            feedbackForm?.ReceiveUploadNotification(this);
        }
    }
}
