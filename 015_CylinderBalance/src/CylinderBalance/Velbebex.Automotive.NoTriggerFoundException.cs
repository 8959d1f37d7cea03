/*
 * Exception that records which TriggerTypes value automatic trigger detection failed for; its
 * message is always the fixed Description text.
 */
using System;

namespace Velbebex.Automotive
{
    [Serializable]
    public class NoTriggerFoundException : Exception
    {
        private TriggerTypes triggerType;

        private static readonly String Description = 
            "The exception that is thrown when the automotive " +
            "measurements fails to automatically find the trigger " + 
            "of a signal.";

        public NoTriggerFoundException(TriggerTypes type)
            : base(Description)
        {
            this.TriggerTypes = type;
        }

        public TriggerTypes TriggerTypes
        {
            get { return this.triggerType; }
            set { this.triggerType = value; }
        }

        public override string ToString()
        {
            // Adds the trigger type on its own line after the base exception text, so output shows
            // the message and stack trace along with the trigger kind that failed.
            return string.Format("{0}\nTriggerType: {1}", base.ToString(),
                this.TriggerTypes);
        }
    }
}
