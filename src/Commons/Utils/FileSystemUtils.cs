/*
 * Wraps File.Exists so callers check for files through one static method.
 */
using System.IO;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    public static class FileSystemUtils
    {
        public static bool FileExist(string path)
        {
            return File.Exists(path);
        }
    }
}
