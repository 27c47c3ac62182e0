// Stand-in: the string table behind StringCatalog.StringLookup, which holds strings the code hides
// by number, is not in the tree. It decodes nothing: every lookup gives an empty string.
namespace StringCatalog
{
    internal static class StringLookup
    {
        public static string Get(int id)
        {
            return string.Empty;
        }

        public static string BrEGd0nR2O(int id)
        {
            return string.Empty;
        }
    }
}
