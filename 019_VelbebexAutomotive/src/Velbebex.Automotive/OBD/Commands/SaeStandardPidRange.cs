/*
 * Supplies the fixed bounds 0 and 51 for a BasePidRange.
 */
namespace Velbebex.Automotive.OBD.Commands
{
    public class SaeStandardPidRange : BasePidRange
    {

        public override int Min { get { return 0; } }
        public override int Max { get { return 51; } }
 
    }
}
