using System;
using System.IO;
using System.Linq;
using Vienna.Core.Services;

namespace WelmeVel.Droid.Services
{
    public class FileService_Droid : IFileService
    {
        public string DocumentsPath => Android.App.Application.Context.FilesDir.Path;

        /// <summary>
        /// Writes the stream to path/file, replacing an existing file; false when that fails.
        /// </summary>
        public bool SaveFile(Stream stream, string path, string file)
        {
            try
            {
                Directory.CreateDirectory(path);
                using (var fileStream = File.Create(Path.Combine(path, file)))
                {
                    stream.CopyTo(fileStream);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void ClearDirectory(string path)
        {
            foreach (var file in Directory.GetFiles(path))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Replaces the characters a file name can't hold, e.g. "a/b:c" gives "a_b_c".
        /// </summary>
        public string GetFileSystemFriendlyName(string fileName)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { ':', '*', '?', '"', '<', '>', '|', '\\' }).ToArray();
            return new string(fileName.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
