using System.Text.RegularExpressions;

namespace Utils
{
    /// <summary>
    /// Asset files are named after their asset with the Unix time of their build appended:
    /// "&lt;name&gt;_&lt;10-digit Unix time&gt;", e.g. "hair_bob_1546300800".
    /// </summary>
    public static class TimeStamp
    {
        private static readonly Regex SUFFIX = new Regex("_[0-9]{10}$");

        /// <summary>
        /// "hair_bob_1546300800" gives "hair_bob"; a name without the suffix is returned as it is.
        /// </summary>
        public static string RemoveTimeStampSuffix(string fileName)
        {
            return SUFFIX.Replace(fileName, string.Empty);
        }
    }
}
