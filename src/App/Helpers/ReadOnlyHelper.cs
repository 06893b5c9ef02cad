/*
 * Recursively resets the attributes of a directory, its files and all its subdirectories to
 * Normal, which clears read-only and every other attribute flag.
 */
using System.IO;
using System.Linq;

namespace App.Helpers
{
    public static class ReadOnlyHelper
    {
        public static void ClearReadOnlyDeep(DirectoryInfo parentDirectory)
        {
            ClearReadOnly(parentDirectory);
            // Works depth-first: each directory is reset before its children are visited.
            parentDirectory.GetDirectories().ToList().ForEach(i => { ClearReadOnlyDeep(i); });
        }

        private static void ClearReadOnly(DirectoryInfo parentDirectory)
        {
            parentDirectory.Attributes = FileAttributes.Normal;
            parentDirectory.GetFiles().ToList().ForEach(i => i.Attributes = FileAttributes.Normal);
        }
    }
}
