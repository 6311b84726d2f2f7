using System.IO;

namespace Yaulw.Tools
{
    public static class PathNaming
    {
        /// <summary>
        /// Returns the path with a trailing directory separator, adding one when it lacks it.
        /// </summary>
        public static string PathEndsWithSlash(string path)
        {
            if (path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                return path;
            return path + Path.DirectorySeparatorChar;
        }
    }
}
