using System.IO;

namespace Utils
{
    /// <summary>
    /// File writes that create the folder first when it is missing. Errors are thrown to the caller.
    /// </summary>
    public static class FileUtility
    {
        public static void WriteText(string path, string text)
        {
            CreateFolderOf(path);
            File.WriteAllText(path, text);
        }

        public static void WriteBytes(string path, byte[] bytes)
        {
            CreateFolderOf(path);
            File.WriteAllBytes(path, bytes);
        }

        private static void CreateFolderOf(string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
