/*
 * Stand-in for the archiver that the program runs as WinRAR.exe from its own folder (see README).
 * Called as `a -r -ibck "name.zip"` in a folder, it puts that folder's files and subfolders,
 * recursively, into the zip archive name.zip there, leaving the archive itself out.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace WinRAR
{
    static class Program
    {
        static void Main(string[] args)
        {
            string folder = Directory.GetCurrentDirectory();
            string archive = Path.GetFullPath(args.Skip(1).First(a => !a.StartsWith("-")));
            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    if (!string.Equals(Path.GetFullPath(file), archive, StringComparison.OrdinalIgnoreCase))
                        zip.CreateEntryFromFile(file, file.Substring(folder.Length + 1).Replace('\\', '/'));
                }
            }
        }
    }
}
