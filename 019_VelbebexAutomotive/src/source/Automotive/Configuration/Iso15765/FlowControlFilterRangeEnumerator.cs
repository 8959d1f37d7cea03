/*
 * Enumerates AcceptedMessagesFilter values built from an accepted-response address string, a
 * flow-control address string and a CAN ID size. Two SequenceGenerator fields track positions.
 * MoveNext moves through them with AdvanceSequences and builds each element with
 * SetCurrentFromSequences. The constructor calls Reset before the first MoveNext. A null Current
 * marks the position before the first element, and hasRanges can end enumeration at once.
 */
namespace Velbebex.Automotive.Configuration.Iso15765;

public sealed partial class FlowControlFilterRangeEnumerator : global::System.Collections.Generic.IEnumerator<global::Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter>, global::System.Collections.IEnumerator, global::System.IDisposable
{
    global::System.Object global::System.Collections.IEnumerator.Current
    {
        get 
        {
            return this.Current;
        }
    }

    /// <summary>
    /// Separator strings shared by all instances, filled once by the static constructor from the
    /// shared string table.
    /// </summary>
    private static readonly string[] rangeSeparators;
    private readonly string acceptedResponseAddresses;
    private readonly string flowControlAddresses;
    private readonly global::Velbebex.Automotive.Configuration.Iso15765.CanIdSize canIdSize;
    /// <summary>
    /// When false, MoveNext returns false without touching either sequence.
    /// </summary>
    private bool hasRanges;
    private global::SequenceGenerator acceptedResponseSequence;
    private global::SequenceGenerator flowControlSequence;
    private global::Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter current;

    public global::Velbebex.Automotive.Configuration.Iso15765.AcceptedMessagesFilter Current
    {
        get 
        {
            return this.current;
        }
        private set 
        {
            this.current = value;
        }
    }

    public FlowControlFilterRangeEnumerator(global::System.String acceptedResponseAddresses, global::System.String flowControlAddresses, global::Velbebex.Automotive.Configuration.Iso15765.CanIdSize canIdSize)
    {
        this.acceptedResponseAddresses = acceptedResponseAddresses;
        this.flowControlAddresses = flowControlAddresses;
        this.canIdSize = canIdSize;
        Reset();
    }

    /// <summary>
    /// Before the first success Current is still null, so MoveNext must try the present sequence
    /// positions before advancing them.
    /// </summary>
    private bool IsBeforeFirst()
    {
        return this.Current == null;
    }

    /// <summary>
    /// Nothing to release; the body exists only because IEnumerator&lt;T&gt; requires IDisposable.
    /// </summary>
    public void Dispose()
    {
    }

    public bool MoveNext()
    {
        if (!this.hasRanges)
        {
            return false;
        }
        // First call: try the starting positions, then keep advancing until a filter is produced
        // or advancing fails.
        if (this.IsBeforeFirst())
        {
            do
            {
                if (this.SetCurrentFromSequences())
                {
                    return true;
                }
            }
            while (this.AdvanceSequences());
            return false;
        }
        // Later calls advance first so the element already returned is not produced again, and
        // positions where SetCurrentFromSequences fails are skipped.
        do
        {
            if (!this.AdvanceSequences())
            {
                return false;
            }
        }
        while (!this.SetCurrentFromSequences());
        return true;
    }

    static FlowControlFilterRangeEnumerator()
    {
        global::System.String[] separators = new global::System.String[1];
        separators[0] = global::StringTable.Lookup(30910);
        global::Velbebex.Automotive.Configuration.Iso15765.FlowControlFilterRangeEnumerator.rangeSeparators = separators;
    }
}
