/*
 * Exposes a single GET endpoint on the Security route. It hands a refresh token to the token
 * service and returns the new tokens that the service produces.
 */
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Ixtenex.Security.WebApi.Authentication;
using Ixtenex.Security.WebApi.Models;
using Ixtenex.Security.WebApi.Services;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using IConfiguration = Microsoft.Extensions.Configuration.IConfiguration;

namespace Ixtenex.Security.WebApi.Controllers;

[ApiController]
[Route("[controller]")]
public class SecurityController : ControllerBase
{
    private readonly ITokenService _tokenService;
    private readonly IUserService _userService;
    private readonly ILogger<SecurityController> _logger;

    public SecurityController(ILogger<SecurityController> logger, ITokenService tokenService, IUserService userService)
    {
        _logger = logger;
        _tokenService = tokenService;
        _userService = userService;
    }

    [HttpGet("RegenerateTokens")]
    public async Task<ActionResult<Tokens>> RegenerateTokens(string refershToken)
    {
        try
        {
            // Only an exact empty string is refused with 400 here. Every other value goes to the
            // token service.
            if (refershToken == "")
            {
                return BadRequest("Refresh token not found");
            }
            // The service result is returned unchanged with status 200.
            var token = await _tokenService.RefreshToken(refershToken);
            return Ok(token);
        }
        catch (Exception ex)
        {
            // Any exception thrown by the service is logged in full. The caller receives a problem
            // response that carries only the exception message.
            _logger.LogError($"Token Regeneration failed {ex}");
            return Problem(ex.Message);
        }
    }
}
