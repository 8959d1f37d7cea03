// Stands in for the TSWizards wizard library (BaseWizard, BaseStep and their step list and event data), outside code
// that the host's and plug-ins' wizards derive from and that the source does not hold. Compiled into MelnoZa.Common.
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
