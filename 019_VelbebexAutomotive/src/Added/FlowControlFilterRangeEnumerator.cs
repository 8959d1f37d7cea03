namespace Velbebex.Automotive.Configuration.Iso15765;

// The other half of FlowControlFilterRangeEnumerator: an address text is one hexadecimal CAN ID ("07E8") or a
// range of them ("18DAF110-18DAF1FF"); the accepted-response and flow-control sequences advance together.
public sealed partial class FlowControlFilterRangeEnumerator
{
    public void Reset()
    {
        Current = null;
        acceptedResponseSequence = CreateSequence(acceptedResponseAddresses);
        flowControlSequence = CreateSequence(flowControlAddresses);
        // Range mode needs both address texts to parse; if either is null or blank, hasRanges
        // stays false.
        hasRanges = acceptedResponseSequence != null && flowControlSequence != null;
    }

    // Makes the filter of the sequences' present addresses the current one.
    private bool SetCurrentFromSequences()
    {
        Current = new AcceptedMessagesFilter(acceptedResponseSequence.GetCounter(), flowControlSequence.GetCounter(), canIdSize);
        return true;
    }

    // Moves both sequences to their next address; false once either is past its end.
    private bool AdvanceSequences()
    {
        // The non-short-circuit & advances both sequences even after the first runs out, so they
        // never drift apart.
        return acceptedResponseSequence.Advance() & flowControlSequence.Advance();
    }

    private static global::SequenceGenerator CreateSequence(string addresses)
    {
        if (string.IsNullOrWhiteSpace(addresses))
        {
            return null;
        }

        // A text made only of separators leaves no parts, and parts[0] then throws.
        var parts = addresses.Split(rangeSeparators, System.StringSplitOptions.RemoveEmptyEntries);
        // A single ID gives one part, so first and last are equal and the sequence holds one
        // address.
        var first = parts[0].Trim();
        var last = parts[parts.Length - 1].Trim();
        var sequence = global::SequenceGenerator.Create(string.Empty);
        sequence.SetStart(int.Parse(first, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture));
        sequence.SetLimit(int.Parse(last, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture));
        sequence.SetStep(sequence.GetLimit() >= sequence.GetStart() ? 1 : -1);
        // Keeps leading zeros, e.g. "07E8" stays four digits wide.
        sequence.SetPadWidth(first.Length);
        sequence.ResetCounter();
        sequence.SetActive(true);
        return sequence;
    }
}
