namespace Velbebex.Resources;

/// <summary>
/// Provides the application's default resources: its assembly holds them (Resources\CommonTerms.resx and the images).
/// </summary>
public class AppResourceProvider
{
}
