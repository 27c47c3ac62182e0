// Stand-in: the generated resource class's methods under scrambled names, whose strings are hidden
// and not in the tree. They decode nothing: each gives an empty string.
namespace PostProcess.Properties
{
    internal partial class Resources
    {
        internal static string Ah7464xxDQ() { return string.Empty; }
        internal static string HH44Mhpakh() { return string.Empty; }
        internal static string IO0nieuwVY() { return string.Empty; }
        internal static string NuhHwWN6Dc() { return string.Empty; }
        internal static string ONbHu8iU3R() { return string.Empty; }
        internal static string QCv4wWCf5u() { return string.Empty; }
        internal static string TAeHVf0bFS() { return string.Empty; }
        internal static string VNs4hHXwSu() { return string.Empty; }
        internal static string VvbneePodZ() { return string.Empty; }
        internal static string YSp4s5MYn8() { return string.Empty; }
        internal static string dAHRm01Oir() { return string.Empty; }
        internal static string e5m4eRyC4g() { return string.Empty; }
        internal static string g9FRlrwDI7() { return string.Empty; }
        internal static string iv0RRKxoNQ() { return string.Empty; }
        internal static string snKnwOC2lj() { return string.Empty; }
        internal static string vhVRxOWpBk() { return string.Empty; }
        internal static string xMyRehghaX() { return string.Empty; }
    }
}
