using Velbebex.Windows.ComponentModel.DataAnnotations;
using Xunit;

namespace Velbebex.Windows.Tests;

// The tire panel (017) parses what the attribute lets through: width/profile/rim or a diameter in inches.
public class TireSizeAttributeTests
{
    /// <summary>
    /// Both / and \ separate exactly three parts, a zero width fails, and empty text passes.
    /// </summary>
    [Theory]
    [InlineData("205/55/16", true)]
    [InlineData("225\\45\\17.5", true)]
    [InlineData("26.5\"", true)]
    [InlineData("", true)]
    [InlineData("205/55", false)]
    [InlineData("205/x/16", false)]
    [InlineData("205/55/16/1", false)]
    [InlineData("abc\"", false)]
    [InlineData("0/55/16", false)]
    public void AcceptsOnlyTireSizesThePanelCanParse(string text, bool valid)
    {
        // Each case builds a fresh attribute, so no state carries between inputs.
        Assert.Equal(valid, new TireSizeAttribute().IsValid(text));
    }
}
