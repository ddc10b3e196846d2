using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using Ixtenex.Service.Common.ApiResponse;
using Ixtenex.Service.Common.Constants;
using Ixtenex.Service.Common.Controller;
using Ixtenex.Service.Common.Extension;
using Ixtenex.Service.Common.UtilityManager;
using Ixtenex.Quantum.Api.Services;
using Ixtenex.Quantum.Api.Models.APIRequest;
using Ixtenex.Quantum.Api.Models;

namespace Ixtenex.Quantum.Api.Controllers
{
    /// <summary>
    /// Routes take the class name minus "Controller", so every endpoint sits under /Role/; renaming
    /// the class changes every URL.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class RoleController : IxtenexApiController
    {
        private readonly IRoleService _roleService;
        private readonly ILogger<RoleController> _logger;

        public RoleController(IRoleService roleService, ILogger<RoleController> logger)
        {
            _roleService = roleService;
            _logger = logger;
        }

        /// <summary>
        /// Retrieves a summary of roles with optional search filtering and pagination.
        /// </summary>
        /// <param name="pageNo">The page number to retrieve. Must be 0 or greater.</param>
        /// <param name="pageSize">The number of roles per page. Must be 0 or greater.</param>
        /// <param name="search">Optional search string to filter roles by name or other attributes.</param>
        /// <returns>IActionResult containing the role summary or an error response.</returns>
        [Authorize]
        [HttpGet("GetRoleSummary")]
        public async Task<IActionResult> GetRoleSummary(int pageNo, int pageSize, string search = "")
        {
            try
            {
                // Zero passes for both values; only negatives are rejected. When both are negative
                // the message names PageNo, because it is checked first.
                if (pageNo < 0 || pageSize < 0)
                {
                    var message = pageNo < 0 ? "Please provide a valid PageNo." : "Please provide a valid PageSize.";
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, message));
                }
                var res = await _roleService.GetRoleSummary(pageNo, pageSize, search);

                // A null from the service is reported as not-found inside a 200 reply, not as a
                // 404.
                if (res == null)
                {
                    return Ok(ApiResponse.NotFound());
                }

                return Ok(ApiResponse.Success(res, "Role Summary retrieved."));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Role Summary Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        /// <summary>
        /// Retrieves role details based on the provided role ID.
        /// </summary>
        /// <param name="role">The role ID to retrieve details for. Must be greater than 0.</param>
        /// <returns>An IActionResult containing the role details or an error response.</returns>
        [HttpGet("GetRoleDetails")]
        [Authorize]
        public async Task<IActionResult> GetRoleDetails(int role)
        {
            try
            {
                // Zero and negative ids are rejected before any database call.
                if (role <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide valid roleId."));
                }
                var res = await _roleService.GetRoleDetails(role);

                // A null result or a set whose every table is empty counts as missing, so a role
                // id with no rows anywhere gets 400 with code 0.
                if ((res?.Tables.Count ?? 0) == 0 || res.Tables.Cast<DataTable>().All(table => table?.Rows.Count == 0))
                {
                    return BadRequest(ApiResponse.Failure(0, "Role does not exist."));
                }

                return Ok(ApiResponse.Success(res));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Role Details failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        /// <summary>
        /// Retrieves a list of actions for a specific screen.
        /// </summary>
        /// <param name="screenId">The ID of the screen for which to retrieve actions. This parameter is required and must be a positive integer.</param>
        /// <returns>An IActionResult containing the list of actions for the specified screen or an error message if the operation fails.</returns>
        [HttpGet("GetActionList")]
        [Authorize]
        public async Task<IActionResult> GetActionList([Required] int screenId)
        {
            try
            {
                if (screenId <= 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Please provide a valid ScreenId."));
                }
                var res = await _roleService.GetAction(screenId);

                if (res == null)
                {
                    return Ok(ApiResponse.NotFound());
                }

                return Ok(ApiResponse.Success(res));
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Getting Action List Failed {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        /// <summary>
        /// Adds or updates a role.
        /// </summary>        
        /// <param name="role">The role to be added or updated.</param>
        /// <returns>An IActionResult representing the HTTP response.</returns>
        /// <response code="201">Role added or updated successfully</response>
        ///<response code="400">Bad request</response>
        ///<response code="500">Internal server error</response>
        [HttpPost("UpsertRole")]
        [Authorize]
        public async Task<IActionResult> UpsertRole(RoleRequest role)
        {
            try
            {
                // With [ApiController], an invalid model is normally answered automatically before
                // this runs, so this branch only comes into play if that automatic response is
                // turned off.
                if (!ModelState.IsValid)
                {
                    return HandleModelValidation();
                }
                var res = await _roleService.UpsertRole(role);

                // The service reports failures through ErrorType rather than exceptions, so
                // anything not listed here, including a value added to the enum later, falls to
                // default and is answered as a successful create.
                switch (res.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(res.OutputId, res.OutputMessage));

                    case Ixtenex.Service.Common.Enums.ErrorType.Database:
                        _logger.LogError("Database error occurred: "+ res.OutputMessage);
                        // The raw OutputMessage goes to the log, and only its ExtractMessage form
                        // goes back to the caller.
                        return BadRequest(ApiResponse.Failure(res.OutputId, res.OutputMessage.ExtractMessage()));

                    case Ixtenex.Service.Common.Enums.ErrorType.BadRequest:
                        return BadRequest(ApiResponse.Failure(res.OutputId, res.OutputMessage));
                        
                    default:
                        var response = ApiResponse.Created(res.OutputMessage, res.OutputId);
                        // Both inserts and updates answer 201 here, with the new or existing id
                        // carried in the body through OutputId.
                        return CreatedAtAction("UpsertRole", response);
                }
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Role Upsertion failed.{ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }

        /// <summary>
        /// Deletes one or more roles.
        /// </summary>
        /// <param name="id">The identifiers of the roles to be deleted.</param>
        /// <returns>An IActionResult representing the result of the operation.</returns>
        ///<response code="200">Role deleted successfully</response>
        ///<response code="400">Bad request</response>
        ///<response code="500">Internal server error</response>
        [HttpDelete("DeleteRole")]
        [Authorize]
        public async Task<IActionResult> DeleteRole(List<IdTableType> id)
        {
            try
            {
                // Only an empty or null list is rejected here; checking the ids inside it is left
                // to the service.
                if (id == null || id.Count == 0)
                {
                    return BadRequest(ApiResponse.Failure(ResponseCodes.BadRequestCode, "Valid RoleId(s) must be provided for deletion."));
                }

                var res = await _roleService.DeleteRole(id);

                switch (res.ErrorType)
                {
                    case Ixtenex.Service.Common.Enums.ErrorType.Conflict:
                        return Conflict(ApiResponse.Failure(res.OutputId, res.OutputMessage));

                    case Ixtenex.Service.Common.Enums.ErrorType.Database:
                        _logger.LogError("Database error occurred: " + res.OutputMessage);
                        return BadRequest(ApiResponse.Failure(res.OutputId, res.OutputMessage.ExtractMessage()));

                    case Ixtenex.Service.Common.Enums.ErrorType.BadRequest:
                        // Unlike UpsertRole, this passes 0 as the code instead of res.OutputId, so
                        // callers see 0 for every bad-request delete.
                        return BadRequest(ApiResponse.Failure(0, res.OutputMessage));
                        
                    default:
                        return Ok(ApiResponse.Delete(res.OutputId, res.OutputMessage));
                }
            }
            catch (SqlException ex)
            {
                _logger.LogError($"SQL Exception occurred {ex}");
                return BadRequest(ApiResponse.Failure(ResponseCodes.SqlError, ex.ExtractError()));
            }
            catch (Exception ex)
            {
                _logger.LogError($"Deleting Roles failed. {ex}");
                var response = ApiResponse.Failure(ResponseCodes.ExceptionCode, ex.ExtractError());
                return StatusCode(StatusCodes.Status500InternalServerError, response);
            }
        }
    }
}
