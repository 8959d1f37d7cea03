/*
 * Downsamples chunked input by keeping every stride-th sample and carrying the unused tail into
 * the next call, so spacing stays even across chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class Decimator<T> where T : struct
{
    private int stride;
    private IEnumerable<T> pending;

    public Decimator(int stride)
    {
        this.stride = stride;
        this.pending = Array.Empty<T>();
    }

    public int GetStride() => this.stride;

    public IReadOnlyCollection<T> Decimate(IEnumerable<T> samples)
    {
        var combined = new List<T>();
        combined.AddRange(this.pending);
        combined.AddRange(samples);
        T[] source = combined.ToArray();

        // Example: stride 3 and 7 samples give 2 outputs (indices 0 and 3); index 6 becomes the
        // next pending sample.
        var result = new T[source.Length / this.stride];
        int sourceIndex = 0;
        for (int index = 0; index < result.Length; index++)
        {
            result[index] = source[sourceIndex];
            sourceIndex += this.stride;
        }

        this.pending = source.Skip(sourceIndex);
        return result;
    }
}
