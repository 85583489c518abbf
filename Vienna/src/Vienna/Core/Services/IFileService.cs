/*
 * File system helpers: documents path, saving streams, clearing folders, making file-safe names.
 */
using System.IO;

namespace Vienna.Core.Services
{
    public interface IFileService
    {
        string DocumentsPath { get; }
        bool SaveFile(Stream stream, string path, string file);
        void ClearDirectory(string path);
        string GetFileSystemFriendlyName(string fileName);
    }
}
