/*
 * Serves stored image bytes by GUID to callers who meet the authorization policy, reading from a
 * database chosen per caller. getContext creates a context and points it at the connection string
 * configured under ConnectionStrings for the mandant taken from the "sub" claim. Get then loads
 * the matching image and picks its content type from the byte signature.
 */
using FileSignatures;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using Ixletor.Db;

namespace Ixletor.Server.Controllers;

[ApiController]
[Route("api/[controller]")]
[Authorize(Policy="td200Verwaltung")]
public class ImageController : ControllerBase
{
    private readonly IDbContextFactory<TdContext> _factory;
    private readonly IConfiguration _configuration;

    private FileSignatures.FileFormatInspector Inspector = new FileSignatures.FileFormatInspector();

    public ImageController(IDbContextFactory<TdContext> factory, IConfiguration configuration)
    {
        _factory = factory;
        _configuration = configuration;
    }

    [HttpGet("{guidBild}")]
    [HttpGet("{guidBild}.jpg")]
    public async Task<IActionResult> Get(Guid guidBild)
    {
        using var context = getContext();
        if (context == null)
        {
            return NotFound();
        }

        // SingleOrDefaultAsync throws if two rows share the GUID, and yields null when no row
        // matches or Bild is null.
        var image = await context.TblBilds.Where(x => x.BildGuid == guidBild).Select(x => x.Bild).SingleOrDefaultAsync();
        if (image == null)
        {
            // A missing image still answers 200 with a zero-length body, not 404.
            return File([], "image/png"); // return an empty image
        }

        // When no signature matches, format is null and the content type is the bare "image/".
        var format = Inspector.DetermineFileFormat(new MemoryStream(image));

        return File(image, "image/" + format?.Extension);
    }

    private TdContext? getContext()
    {
        //Mandant
        var context = _factory.CreateDbContext();
        string? sid = User.Claims.Where(x => x.Type == "sid").Select(x => x.Value).FirstOrDefault();
        // Without a "sid" claim the context is disposed and Get answers 404.
        if (sid is null)
        {
            context.Dispose();
            return null;
        }

        var sub = User.Claims.Where(x => x.Type == "sub").Select(x => x.Value).FirstOrDefault();
        // Splitting into at most three parts keeps any later "&" in the mandant, e.g. "a&b&c&d"
        // gives "c&d"; fewer than three parts throws.
        var mandant = sub.Split("&", 3)[2];

        var connectionString = _configuration.GetSection("ConnectionStrings").GetSection(mandant).Value;
        context.ConnectionString = connectionString;

        return context;
    }
}
