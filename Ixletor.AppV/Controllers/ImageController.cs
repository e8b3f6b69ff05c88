/*
 * Serves a stored image by GUID to users meeting the td200Verwaltung policy, reading from a
 * database chosen per request from the user's claims. getContext requires a "sid" claim and a
 * "sub" claim whose third '&'-separated part names an entry under ConnectionStrings. When either
 * claim is missing, the request gets 404. The content type comes from inspecting the image bytes,
 * not from stored metadata.
 */
using FileSignatures;
using Ixletor.Db;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Ixletor.Db.Models;

namespace Ixletor.AppV.Controllers
{
    [ApiController]
    
    [Route("api/Image")]
    [Authorize(Policy = "td200Verwaltung")]
    public class ImageController : ControllerBase
    {
        private readonly IDbContextFactory<TdContext> _factory;
        private readonly IConfiguration _configuration;
        private FileFormatInspector Inspector = new FileFormatInspector();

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
                return NotFound();
            var content = await context.TblBilds
                .Where(x => x.BildGuid == guidBild)
                .Select(x => x.Bild).SingleOrDefaultAsync();
            if(content == null)
            {
                // An unknown GUID gets an empty body typed image/png instead of 404.
                var emptyMs = new byte[] { };
                return File(emptyMs, "image/png");
            }
            var ms = new MemoryStream(content);
            // When no format is recognized, format is null and the content type becomes just
            // "image/".
            var format = Inspector.DetermineFileFormat(ms);
            return File(content, $"image/{format?.Extension}");
        }
        private TdContext? getContext()
        {

            var context = _factory.CreateDbContext();
            var mndNummer = HttpContext.User.Claims
                .Where(x => x.Type == "sid")
                .Select(x => x.Value)
                .FirstOrDefault();
            // The "sid" claim is only checked for presence, and its value is not used further.
            if (mndNummer == null)
                return null;

            var namen = HttpContext.User.Claims
                .Where(x => x.Type == "sub")
                .Select(x => x.Value)
                .FirstOrDefault();
            if (namen == null)
                return null;

            // The limit of 3 keeps any further '&' in the last part, so "a&b&c&d" gives ["a", "b",
            // "c&d"] and "c&d" is the connection string name.
            var parts = namen.Split(
                new string[] { "&" },
                3,
                StringSplitOptions.None
            );
            var conName = parts[2];
            var cs = _configuration.GetSection("ConnectionStrings").GetSection(conName).Value;
            context.ConnectionString = cs;
            return context;
        }
    }
}
