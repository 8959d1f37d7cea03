using Velbebex.Devices;

namespace MelnoZa.Common.WizardSteps
{
    public partial class PSConnectStage
    {
        /// <summary>The scope whose licence the stage checks when it is shown.</summary>
        public IConverter Converter
        {
            get { return converter; }
            set { converter = value; }
        }
    }
}
