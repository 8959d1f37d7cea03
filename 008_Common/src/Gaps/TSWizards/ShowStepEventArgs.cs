using System;

namespace TSWizards
{
    /// <summary>
    /// Data for a step being shown: the direction the wizard moved in to reach it.
    /// </summary>
    public class ShowStepEventArgs : EventArgs
    {
        public ShowStepEventArgs(BaseWizard.StepDirection direction)
        {
            Direction = direction;
        }

        public BaseWizard.StepDirection Direction { get; }
    }
}
