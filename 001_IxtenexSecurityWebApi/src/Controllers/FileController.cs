/*
 * Handles file uploads and downloads over HTTP, turning each incoming form file into a byte array
 * in memory and passing it to the file service. Single and bulk uploads read the file contents
 * here, and the service's boolean result decides between a success and an error response. Bulk
 * uploads also run each file through the injected validator first. Downloads hand the whole
 * response to the service and map a missing file to 404.
 */
using FluentValidation;
using Microsoft.AspNetCore.Mvc;
using Ixtenex.Security.WebApi.CommonService;
using Ixtenex.Service.Common.CommonService;
using Ixtenex.Security.WebApi.Models.ApiResponse;
using Ixtenex.Security.WebApi.Services;
using System.ComponentModel.DataAnnotations;
using IFileService = Ixtenex.Security.WebApi.Services.IFileService;

namespace Ixtenex.Security.WebApi.Controllers;

/// <summary>
/// Controller for file CRUD operations
/// </summary>
[ApiController]
[Route("[controller]")]
[DisableInProduction]
public class FileController : ControllerBase
{
    private ILogger<FileController> _logger;
    private IFileService _fileService;
    /// <summary>
    /// Used only by UploadBulkFiles, once for each non-empty file, before that file is read.
    /// </summary>
    private readonly IValidator<IFormFile> _fileValidator;

    public FileController(ILogger<FileController> logger, IFileService fileService, IValidator<IFormFile> fileValidator)
    {
        _logger = logger;
        _fileService = fileService;
        _fileValidator = fileValidator;
    }

    /// <summary>
    /// Upload a single file
    /// </summary>
    /// <param name="file"></param>
    [HttpPost("UploadFile")]
    public async Task<IActionResult> UploadFile(IFormFile file)
    {
        try
        {
            // A null file is rejected here, before anything is read or sent to the service.
            if (file == null)
            {
                return BadRequest("Invalid file");
            }

            byte[] bytes;
            // The whole file is buffered in memory, and the service receives only the name and the
            // bytes.
            using (MemoryStream stream = new MemoryStream())
            {
                file.CopyTo(stream);
                bytes = stream.ToArray();
            }

            var status = await _fileService.UploadFile(file.FileName, bytes);
            if (status)
            {
                _logger.LogInformation(file.FileName + " uploaded successfully");
                // Created is called with an empty location, and the response body carries a
                // message but no data.
                return Created(string.Empty, ApiResponse.Created(file.FileName + " uploaded successfully", null));
            }

            return BadRequest("File uploading failed");

        }
        catch (Exception ex)
        {
            // Any exception, including one thrown by the service, becomes a 400 carrying the
            // exception message rather than a 500.
            _logger.LogError(ex.Message);
            return BadRequest(ex.Message);
        }

    }

    /// <summary>
    /// Upload multiple files
    /// </summary>
    /// <param name="files"></param>
    [HttpPost("UploadBulkFiles")]
    public async Task<IActionResult> UploadBulkFiles(List<IFormFile> files)
    {
        try
        {
            if (files == null || files.Count == 0)
            {
                return BadRequest("No files were provided");
            }
            var filesDictionary = new Dictionary<string, byte[]>();
            foreach (var file in files)
            {
                // Null or zero-length files are skipped silently, so if every file is skipped the
                // service is called with an empty dictionary.
                if (file != null && file.Length > 0)
                {
                    var validationResult = _fileValidator.Validate(file);
                    if (!validationResult.IsValid)
                    {
                        // The first invalid file ends the request, and because the service call
                        // comes after the loop, none of the files are uploaded.
                        return BadRequest(validationResult.Errors);
                    }
                    using (MemoryStream stream = new())
                    {
                        await file.CopyToAsync(stream);
                        var fileBytes = stream.ToArray();
                        // Entries are keyed by file name, so two files with the same name make Add
                        // throw, and the catch below returns a 500 problem.
                        filesDictionary.Add(file.FileName, fileBytes);
                    }
                }
            }

            var status = await _fileService.UploadFiles(filesDictionary);

            // Check the result of the upload
            if (status)
            {
                _logger.LogInformation("All files uploaded successfully");
                return Ok("All files uploaded successfully");
            }
            else
            {
                _logger.LogError("Failed to upload one or more files");
                return StatusCode(StatusCodes.Status500InternalServerError, "Failed to upload one or more files");
            }
        }
        catch (Exception ex)
        {
            // Log the exception and return a problem response
            _logger.LogError(ex, "An error occurred while processing the file upload request");
            return Problem(detail: ex.Message);
        }
    }


    /// <summary>
    /// To download a single file
    /// </summary>
    /// <param name="id"></param>
    /// <returns>file</returns>
    [HttpGet("DownloadFile/{id}")]

    public async Task<IActionResult> DownloadFile([Required][FromRoute] int id)
    {
        try
        {
            // The service builds the complete result, and a FileNotFoundException from it is
            // returned as a 404.
            return await _fileService.DownloadFileById(id);
        }
        catch (FileNotFoundException)
        {
            return NotFound(ApiResponse.NotFound());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "An error occurred while downloading the file.");
            return Problem(detail: ex.Message);
        }
    }

}
