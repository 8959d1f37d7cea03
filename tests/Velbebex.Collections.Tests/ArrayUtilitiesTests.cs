using Velbebex.Collections.Generic;
using Xunit;

namespace Velbebex.Collections.Tests;

public class ArrayUtilitiesTests
{
    [Fact]
    public void Concatenate_JoinsArraysInOrderAndSkipsNull()
    {
        // The null array and the empty one both add nothing.
        var joined = ArrayUtilities.Concatenate(new[] { 1, 2 }, null, new[] { 3 }, new int[0], new[] { 4, 5 });

        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, joined);
    }
}
