/*
 * Stores uploaded files in an Uploads folder under the web root and records each name through the
 * file repository. It also serves files back, either singly by id or as a zip of every file linked
 * to a parent id. If the host has no web root, every method first sets it to the current directory
 * on the injected environment object, so later reads through that object see the change. Every
 * file name passes through GetPathInFolder before it is joined to a folder. Downloads hand their
 * open stream to a FileStreamResult, which takes over closing it.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Ixtenex.Security.WebApi.Repositories;
using System.IO.Compression;

namespace Ixtenex.Security.WebApi.Services
{
    public class FileService : IFileService
    {
        private readonly IWebHostEnvironment _hostingEnvironment;
        private IFileRepository _fileRepository;
        private ILogger<FileService> _logger;

        public FileService(IWebHostEnvironment hostingEnvironment, IFileRepository fileRepository, ILogger<FileService> logger)
        {
            _hostingEnvironment = hostingEnvironment;
            _fileRepository = fileRepository;
            _logger = logger;
        }
        public async Task<bool> UploadFile(string fileName, byte[] fileContent)
        {
            try
            {
                // With no configured web root, for example when no wwwroot folder exists, the
                // current directory becomes the web root. This is written back into the
                // environment object, not kept in a local variable.
                if (string.IsNullOrWhiteSpace(_hostingEnvironment.WebRootPath))
                {
                    _hostingEnvironment.WebRootPath = Directory.GetCurrentDirectory();
                }

                // CreateDirectory runs only when the folder is missing, so the first upload
                // creates Uploads and later uploads reuse it.
                var uploadsFolder = Path.Combine(_hostingEnvironment.WebRootPath, "Uploads");
                if (!Directory.Exists(uploadsFolder))
                {
                    Directory.CreateDirectory(uploadsFolder);
                }

                var filePath = GetPathInFolder(uploadsFolder, fileName);
                // Existing files are never overwritten. A duplicate name throws before anything is
                // written, and CreateNew refuses a file that another upload wrote since the check.
                if (File.Exists(filePath))
                {
                    throw new IOException($"The file {fileName} already exists.");

                }
                using (var fileStream = new FileStream(filePath, FileMode.CreateNew))
                {
                    fileStream.Write(fileContent, 0, fileContent.Length);

                    // The database insert happens after the bytes are written. A false result
                    // removes the file again, so that the upload can be retried, and returns false.
                    var result = await _fileRepository.InsertFile(fileName);
                    if (result)
                    {
                        _logger.LogInformation($"The file {fileName} inserted");
                        return true;
                    }
                    else
                    {
                        _logger.LogInformation($"Inserting file {fileName} failed");
                        // Closes the handle before deleting, so the still-open stream cannot block
                        // File.Delete. The using block's later Dispose then does nothing more.
                        fileStream.Dispose();
                        File.Delete(filePath);
                        return false;
                    }

                }
            }
            catch (IOException)
            {
                // Only IOException is caught, and it is rethrown unchanged. Other exceptions
                // propagate anyway, so this block does not change which errors reach the caller.
                throw;
            }
        }
        public async Task<bool> UploadFiles(Dictionary<string, byte[]> files)
        {
            try
            {
                // A null or empty dictionary throws ArgumentException. The outer catch logs and
                // rethrows it, so the caller still receives it.
                if (files == null || files.Count == 0)
                {
                    throw new ArgumentException("No files provided.");
                }

                if (string.IsNullOrWhiteSpace(_hostingEnvironment.WebRootPath))
                {
                    _hostingEnvironment.WebRootPath = Directory.GetCurrentDirectory();
                }

                var uploadsFolder = Path.Combine(_hostingEnvironment.WebRootPath, "Uploads");
                if (!Directory.Exists(uploadsFolder))
                {
                    Directory.CreateDirectory(uploadsFolder);
                }


                // Starts true and only ever flips to false. One failed insert among, say, three
                // files yields false, while the other two stay written and recorded.
                bool allInserted = true;
                foreach (var fileKvp in files)
                {
                    var fileName = fileKvp.Key;
                    var fileContent = fileKvp.Value;

                    var filePath = GetPathInFolder(uploadsFolder, fileName);

                    // A duplicate name throws and ends the loop. Files handled before it in the
                    // same call stay on disk and in the repository.
                    if (File.Exists(filePath))
                    {
                        throw new IOException($"The file {fileName} already exists.");
                    }

                    // This using block closes the stream before the insert runs, so File.Delete
                    // below needs no explicit Dispose, unlike UploadFile.
                    using (var fileStream = new FileStream(filePath, FileMode.CreateNew))
                    {
                        await fileStream.WriteAsync(fileContent, 0, fileContent.Length);
                    }

                    // A failed database insert removes that file again and makes the method
                    // return false once every file has been tried.
                    var result = await _fileRepository.InsertFile(fileName);
                    if (result)
                    {
                        _logger.LogInformation($"File {fileName} inserted");
                    }
                    else
                    {
                        _logger.LogInformation($"Inserting File {fileName} failed");
                        File.Delete(filePath);
                        allInserted = false;
                    }
                }

                return allInserted;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message);
                throw;
            }
        }
        public async Task<FileStreamResult> DownloadFileById(int Id)
        {
            try
            {
                // The repository maps the id to a stored file name, and that name becomes both the
                // disk path and the download name.
                string fileName = await _fileRepository.GetFile(Id);

                if (string.IsNullOrWhiteSpace(_hostingEnvironment.WebRootPath))
                {
                    _hostingEnvironment.WebRootPath = Path.Combine(Directory.GetCurrentDirectory());
                }

                // The name returned for the id still goes through GetPathInFolder, so a stored
                // name pointing outside Uploads throws ArgumentException rather than opening that
                // file.
                var filePath = GetPathInFolder(Path.Combine(_hostingEnvironment.WebRootPath, "Uploads"), fileName);

                if (File.Exists(filePath))
                {
                    // The stream is not disposed here. The returned FileStreamResult owns it and
                    // closes it after the response body is written.
                    var fileStream = File.OpenRead(filePath);
                    return new FileStreamResult(fileStream, "application/octet-stream")
                    {
                        FileDownloadName = fileName
                    };
                }
                else
                {
                    throw new FileNotFoundException("File not found");

                }
            }
            catch (FileNotFoundException)
            {
                throw;
            }
        }
        /// <summary>
        /// Copies every found file into a fresh GUID-named temp folder and zips that folder; the
        /// folder is removed once zipped, and the zip once its stream is closed.
        /// Missing files are skipped with a warning, so the zip can be empty or partial.
        /// </summary>
        public async Task<FileStreamResult> DownloadFilesById(int id)
        {
            try
            {
                var fileNames = await _fileRepository.GetFilesByParentId(id);

                // A null or empty list throws FileNotFoundException. The catch below logs it and
                // rethrows.
                if (fileNames == null || fileNames.Count == 0)
                {
                    throw new FileNotFoundException("No files found for the given ID");
                }

                if (string.IsNullOrWhiteSpace(_hostingEnvironment.WebRootPath))
                {
                    _hostingEnvironment.WebRootPath = Directory.GetCurrentDirectory();
                }

                var tempFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(tempFolderPath);

                foreach (var fileName in fileNames)
                {
                    // The same name is used for the source in Uploads and the copy in the temp
                    // folder, so the zip entries carry the stored names.
                    var filePath = GetPathInFolder(Path.Combine(_hostingEnvironment.WebRootPath, "Uploads"), fileName);

                    if (File.Exists(filePath))
                    {
                        var destinationPath = GetPathInFolder(tempFolderPath, fileName);
                        // Overwrite is true, so if the repository returns the same name twice, the
                        // second copy replaces the first instead of throwing.
                        File.Copy(filePath, destinationPath, true);
                    }
                    else
                    {
                        _logger.LogWarning($"File '{fileName}' not found for ID {id}");
                    }
                }

                // The download name uses local time to the second, for example
                // Files_7_20240101093000.zip; the zip itself is stored beside the GUID-named
                // folder, so two calls in the same second for the same id do not collide.
                var zipFileName = $"Files_{id}_{DateTime.Now:yyyyMMddHHmmss}.zip";
                var zipFilePath = tempFolderPath + ".zip";
                // CreateFromDirectory names each entry by its path relative to the temp folder; an
                // empty folder produces a valid zip with no entries.
                ZipFile.CreateFromDirectory(tempFolderPath, zipFilePath);
                Directory.Delete(tempFolderPath, true);

                // FileShare.Read allows other readers, and DeleteOnClose removes the zip from the
                // temp path once the response stream is closed.
                var zipFileStream = new FileStream(zipFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
                return new FileStreamResult(zipFileStream, "application/zip")
                {
                    FileDownloadName = zipFileName
                };
            }
            catch (Exception ex)
            {
                // Passes the whole exception, not just its message, so the stack trace is logged
                // before the rethrow.
                _logger.LogError(ex, "An error occurred while downloading files");
                throw;
            }
        }

        /// <summary>
        /// Resolves a file name inside a folder and throws ArgumentException if the result would
        /// land outside it. Both paths are made absolute with GetFullPath, which collapses segments
        /// such as "..".
        /// </summary>
        private static string GetPathInFolder(string folder, string fileName)
        {
            var basePath = Path.GetFullPath(folder);
            // The trailing separator stops a sibling folder that shares the prefix from passing
            // the check. Without it, "/app/Uploads2/x" would start with "/app/Uploads".
            if (!Path.EndsInDirectorySeparator(basePath))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // Example: with folder "/app/Uploads" and name "../a.txt", the full path is
            // "/app/a.txt", which does not start with "/app/Uploads/", so the call throws. A
            // rooted name such as "/tmp/a.txt" replaces the base inside Path.Combine and fails the
            // same check.
            if (!fullPath.StartsWith(basePath, StringComparison.Ordinal))
            {
                throw new ArgumentException($"Invalid file name {fileName}.");
            }

            return fullPath;
        }


    }
}
