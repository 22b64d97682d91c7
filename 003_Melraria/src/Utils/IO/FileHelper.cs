using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace Melraria.Utils.IO
{
  public static class FileHelper
  {
    private static void ReplaceAllDescendantPermissions(DirectoryInfo dInfo, DirectorySecurity dSecurity)
    {
      // The same security object, with the added world rule, is written on every subdirectory.
      dInfo.SetAccessControl(dSecurity);
      foreach (var file in dInfo.GetFiles())
      {
        FileSecurity fSecurity = file.GetAccessControl();
        // Files set the rule one at a time instead; SetAccessRule replaces any existing Allow rule
        // for the world SID.
        SecurityIdentifier worldId = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        fSecurity.SetAccessRule(new FileSystemAccessRule(worldId, FileSystemRights.FullControl, AccessControlType.Allow));
        file.SetAccessControl(fSecurity);
      }
      dInfo.GetDirectories().ToList().ForEach(d =>
      {
        ReplaceAllDescendantPermissions(d, dSecurity);
      });
    }

    public static void SetAllowEveryoneFolder(string path)
    {
      if (Directory.Exists(path))
      {
        var dirInfo = new DirectoryInfo(path);
        DirectorySecurity dSecurity = dirInfo.GetAccessControl();
        SecurityIdentifier worldId = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        // Only this directory's security object is changed; the recursion copies it downward.
        dSecurity.AddAccessRule(new FileSystemAccessRule(worldId, FileSystemRights.FullControl, AccessControlType.Allow));
        ReplaceAllDescendantPermissions(dirInfo, dSecurity);
      }
    }

    public static string[] GetFilesFromFolder(string path)
    {
      var directoryInfo = new DirectoryInfo(path);
      // Throws when the path does not exist; results list files before the files of subfolders.
      var res = directoryInfo.GetFiles().Select(fi => fi.FullName).ToList();

      directoryInfo.GetDirectories().ToList().ForEach(d =>
      {
        res.AddRange(GetFilesFromFolder(d.FullName));
      });

      return res.ToArray();
    }

    public static void SetAllowEveryone(string fileName)
    {
      if (File.Exists(fileName))
      {
        var fileInfo = new FileInfo(fileName);
        FileSecurity fSecurity = fileInfo.GetAccessControl();

        SecurityIdentifier worldId = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

        fSecurity.AddAccessRule(new FileSystemAccessRule(worldId, FileSystemRights.FullControl, AccessControlType.Allow));

        fileInfo.SetAccessControl(fSecurity);
      }
    }

    /// <summary>
    /// Returns file content or null if it not exists
    /// </summary>
    public static string GetContent(this string value, params string[] args)
    {
      return GetContent(new[] { value }.Concat(args).ToArray());
    }

    /// <summary>
    /// Returns file content or null if it not exists
    /// </summary>
    public static string GetContent(params string[] args)
    {
      string path = PathHelper.ToFile(args);
      return path.Exists() ? File.ReadAllText(path) : null;
    }

    /// <summary>
    /// Returns file content or null if it not exists
    /// </summary>
    public static byte[] GetBytesContent(params string[] args)
    {
      string path = PathHelper.ToFile(args);
      return path.Exists() ? File.ReadAllBytes(path) : null;
    }

    /// <summary>
    /// Save content to file
    /// </summary>
    public static void SaveTo(this string content, params string[] args)
    {
      string path = PathHelper.ToFile(args);

      // Delete does nothing when the file is missing, so the first save does not fail.
      File.Delete(path);
      File.WriteAllText(path, content);
    }

    /// <summary>
    /// Delete file
    /// </summary>
    public static void DeleteFile(this string content, params string[] args)
    {
      string path = PathHelper.ToFile(args);
      File.Delete(path);
    }

    /// <summary>
    /// Checks if file exists
    /// </summary>
    public static bool Exists(this string value, params string[] args)
    {
      return File.Exists(PathHelper.ToFile(value, args));
    }

    public static string GetName(this string path)
    {
      // Only backslash is treated as a separator; a path without one returns whole.
      return path.Substring(path.LastIndexOf('\\') + 1);
    }

    /// <summary>
    /// Checks if file is opened by another process
    /// </summary>
    public static bool IsLocked(this string file)
    {
      return IsLocked(new FileInfo(file));
    }

    /// <summary>
    /// Checks if file is opened by another process
    /// </summary>
    public static bool IsLocked(this FileInfo file)
    {
      FileStream stream = null;
      try
      {
        // Exclusive read-write open; any IOException counts as locked, including a missing file's
        // FileNotFoundException.
        stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
      }
      catch (IOException)
      {
        return true;
      }
      finally
      {
        if (stream != null)
        {
          stream.Close();
        }
      }

      return false;
    }


    private static bool IsInsideFolder(string folder, string path)
    {
      // The separator is appended so that "C:\out" does not match "C:\output\x".
      string basePath = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
      if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
        basePath += Path.DirectorySeparatorChar;
      }
      return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    public static void ExtractZipFile2Disk(string archiveFilenameIn, string password, string outFolder)
    {
      ZipFile zf = null;
      try
      {
        FileStream fs = File.OpenRead(archiveFilenameIn);
        zf = new ZipFile(fs);
        if (!String.IsNullOrEmpty(password))
        {
          zf.Password = password;		// AES encrypted entries are handled automatically
        }
        foreach (ZipEntry zipEntry in zf)
        {
          if (!zipEntry.IsFile)
          {
            continue;			// Ignore directories
          }
          String entryFileName = zipEntry.Name;
          // to remove the folder from the entry:- entryFileName = Path.GetFileName(entryFileName);
          // Optionally match entrynames against a selection list here to skip as desired.
          // The unpacked length is available in the zipEntry.Size property.

          byte[] buffer = new byte[4096];		// 4K is optimum
          Stream zipStream = zf.GetInputStream(zipEntry);

          // Manipulate the output filename here as desired.
          String fullZipToPath = Path.Combine(outFolder, entryFileName);
          // Entries whose names resolve outside outFolder are skipped and not written.
          if (!IsInsideFolder(outFolder, fullZipToPath))
          {
            continue;			// Skip entries that resolve outside the output folder
          }
          string directoryName = Path.GetDirectoryName(fullZipToPath);
          if (directoryName.Length > 0)
            Directory.CreateDirectory(directoryName);

          // Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size
          // of the file, but does not waste memory.
          // The "using" will close the stream even if an exception occurs.
          using (FileStream streamWriter = File.Create(fullZipToPath))
          {
            StreamUtils.Copy(zipStream, streamWriter, buffer);
          }
        }
      }
      finally
      {
        if (zf != null)
        {
          // Lets Close also close the FileStream opened above, which is not closed anywhere else.
          zf.IsStreamOwner = true; // Makes close also shut the underlying stream
          zf.Close(); // Ensure we release resources
        }
      }
    }

    public static MemoryStream[] ExtractZipFile(string archiveFilenameIn, string password)
    {
      var resultStream = new List<MemoryStream>();
      ZipFile zf = null;
      try
      {
        FileStream fs = File.OpenRead(archiveFilenameIn);
        zf = new ZipFile(fs);
        if (!String.IsNullOrEmpty(password))
        {
          zf.Password = password;		// AES encrypted entries are handled automatically
        }
        foreach (ZipEntry zipEntry in zf)
        {
          if (!zipEntry.IsFile)
          {
            continue;			// Ignore directories
          }
          String entryFileName = zipEntry.Name;
          // to remove the folder from the entry:- entryFileName = Path.GetFileName(entryFileName);
          // Optionally match entrynames against a selection list here to skip as desired.
          // The unpacked length is available in the zipEntry.Size property.

          var buffer = new byte[4096];		// 4K is optimum
          Stream zipStream = zf.GetInputStream(zipEntry);

          // Left positioned at its end after the copy; set Position to 0 before reading.
          var fileStream = new MemoryStream();
          StreamUtils.Copy(zipStream, fileStream, buffer);

          resultStream.Add(fileStream);
        }
      }
      finally
      {
        if (zf != null)
        {
          zf.IsStreamOwner = true; // Makes close also shut the underlying stream
          zf.Close(); // Ensure we release resources
        }
      }

      // Streams in entry order, with no names; the caller owns and disposes them.
      return resultStream.ToArray();
    }
  }
}
