// Stand-in for Camelot.DotNetAnalysis, the code-analysis package whose category and rule names the
// [SuppressMessage] attributes of GarraRio.Wpf quote. Only the names those attributes use.
namespace Camelot.DotNetAnalysis
{
    internal static class Categories
    {
        public const string Others = "Camelot.Others";
    }

    internal static class CheckIds
    {
        public const string O01_FixRedundantTypeDeclarations_ClassSealed = "O01:FixRedundantTypeDeclarations.ClassSealed";
    }
}
