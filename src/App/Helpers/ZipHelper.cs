/*
 * Extracts an archive into a folder after first deleting every existing file that an entry would
 * overwrite, because ZipFile.ExtractToDirectory throws when a target file already exists. Files in
 * the folder that are not in the archive are left in place.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace App.Helpers
{
    public static class ZipHelper
    {
        public static void UnzipPackages(string tempZipPath, string toPath)
        {
            using (ZipArchive archive = ZipFile.OpenRead(tempZipPath))
            {
                // Directory entries map to paths ending in a separator, for which File.Exists is
                // false, so only files are deleted.
                archive.Entries.Select(i => new
                {
                    oldFilePath = Path.Combine(toPath, i.FullName),
                })
                .Select(i => new
                {
                    isExist = File.Exists(i.oldFilePath),
                    i.oldFilePath
                })
                .Where(i => i.isExist)
                .ToList()
                .ForEach(i =>
                {
                    File.Delete(i.oldFilePath);
                });
            }

            ZipFile.ExtractToDirectory(tempZipPath, toPath);
        }
    }
}
