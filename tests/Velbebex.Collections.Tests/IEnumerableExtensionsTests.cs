/*
 * Checks Catch on lazy sequences: an exception raised while enumerating goes to the handler, after
 * which the sequence either continues or ends, and exceptions of types not listed pass through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Collections.Generic;
using Xunit;

namespace Velbebex.Collections.Tests;

public class IEnumerableExtensionsTests
{
    [Fact]
    public void Catch_ReportsAnElementThatThrowsAndGoesOnWithTheRest()
    {
        var caught = new List<Exception>();

        // "x" fails in int.Parse; Catch reports it and still yields 3.
        var values = new[] { "1", "x", "3" }.Select(int.Parse).Catch(caught.Add).ToList();

        Assert.Equal(new[] { 1, 3 }, values);
        Assert.IsType<FormatException>(Assert.Single(caught));
    }

    [Fact]
    public void Catch_OfOtherExceptionTypes_LetsTheExceptionThrough()
    {
        // FormatException is not an ArgumentException, so it escapes, and only when ToList
        // enumerates.
        var values = new[] { "x" }.Select(int.Parse).Catch(null, typeof(ArgumentException));

        Assert.Throws<FormatException>(() => values.ToList());
    }

    [Fact]
    public void Catch_EndsWhenTheSourceIsModifiedWhileEnumerated()
    {
        var source = new List<int> { 1, 2, 3 };
        var caught = new List<Exception>();
        var values = new List<int>();

        // Adding to the list makes its enumerator throw InvalidOperationException on the next
        // step; Catch reports it once and ends, so only 1 is yielded.
        foreach (var value in source.Catch(ex => { caught.Add(ex); Assert.Single(caught); }))
        {
            values.Add(value);
            source.Add(value);
        }

        Assert.Equal(new[] { 1 }, values);
        Assert.IsType<InvalidOperationException>(Assert.Single(caught));
    }
}
