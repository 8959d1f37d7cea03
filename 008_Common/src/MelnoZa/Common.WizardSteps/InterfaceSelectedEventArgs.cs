/*
 * Event data carrying an InterfaceSelection, which can only be set in an object initializer and
 * stays fixed afterwards.
 */
using System;

namespace MelnoZa.Common.WizardSteps
{
    public class InterfaceSelectedEventArgs : EventArgs
    {
        private readonly InterfaceSelection _selectedInterface;
        public InterfaceSelection SelectedInterface
        {
            get
            {
                return this._selectedInterface;
            }
            init
            { 
                this._selectedInterface = value;
            }
        }
    }
}
