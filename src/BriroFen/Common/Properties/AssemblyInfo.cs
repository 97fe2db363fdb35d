namespace BriroFen.Common.Properties
{
    public static class AssemblyInfo
    {
        public const string Major = "4";
        public const string Minor = "18";
        public const string Build = "0";
        public const string BuildDate = "6/4/2025 11:49:54 AM";
        public const string Revision = "0";
        public const string ProductVersion = "4.18.0.0";
    }
}
