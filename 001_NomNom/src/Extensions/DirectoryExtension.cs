/*
 * Filesystem helpers built around a guess about paths. IsDirectory decides whether a string names
 * a folder, and CreateDirectoryIfMissing and Delete fall back to the parent folder when it names a
 * file. The other members copy folder trees, find the folder of the running assembly and open
 * Explorer on a folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NomNom.Extensions;

public static class DirectoryExtension
{
    /// <summary>
    /// Copies the files first, overwriting same-named ones, then recurses into each subfolder,
    /// creating each destination level before copying into it.
    /// </summary>
    private static void CopyTo(DirectoryInfo sourceInfo, DirectoryInfo destinationInfo)
    {
        if (sourceInfo == null)
        {
            throw new ArgumentNullException(nameof(sourceInfo));
        }

        if (destinationInfo == null)
        {
            throw new ArgumentNullException(nameof(destinationInfo));
        }

        CreateDirectoryIfMissing(destinationInfo.FullName);

        foreach (var fileInfo in sourceInfo.GetFiles())
        {
            string destinationPath = Path.Combine(destinationInfo.FullName, fileInfo.Name);
            fileInfo.CopyTo(destinationPath, overwrite: true);
        }

        foreach (var directoryInfo in sourceInfo.GetDirectories())
        {
            var nextDestinationInfo = new DirectoryInfo(Path.Combine(destinationInfo.FullName, directoryInfo.Name));

            CopyTo(directoryInfo, nextDestinationInfo);
        }
    }

    private static string GetExecutingAssemblyDirectory()
    {
        // CodeBase is a file URI; its path part is escaped, so it is unescaped before the folder
        // is taken.
        var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
        return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
    }

    private static bool IsDirectory(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        path = path.Trim();

        // A path that already exists decides the answer; the separator and extension rules only
        // apply to paths that are not on disk.
        if (Directory.Exists(path))
        {
            return true;
        }

        if (File.Exists(path))
        {
            return false;
        }

        // If path ends with a "/" or "\", then it is a directory:
        if (new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }.Any(e => path.Last() == e))
        {
            return true;
        }

        // If path has an extension, then it is a file, otherwise a directory.
        return !Path.HasExtension(path);
    }

    public static void CreateDirectoryIfMissing(string path)
    {
        // A file path is reduced to its folder: "out/report.json" creates "out", while "out/data"
        // creates "out/data" itself.
        if (!IsDirectory(path))
        {
            path = Path.GetDirectoryName(path);
        }

        // A bare file name has no folder part to create.
        if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    public static void Delete(string path)
    {
        if (!IsDirectory(path))
        {
            // For a file path, the whole containing folder is removed recursively, not just the
            // file.
            path = Path.GetDirectoryName(path);
        }

        if (Directory.Exists(path))
        {
            Directory.Delete(path, recursive: true);
        }
    }

    public static string GetDefaultOutputDirectory()
    {
        return GetExecutingAssemblyDirectory();
    }

    public static void OpenInFileExplorer(string path, bool select = false)
    {
        // Nothing starts unless the path is an existing folder; with select, Explorer opens the
        // parent with this folder highlighted.
        if (Directory.Exists(path))
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer",
                Arguments = select ? $"/select, \"{path}\"" : $"\"{path}\"",
            });
        }
    }
}
