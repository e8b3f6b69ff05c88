using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Ixletor.Reporting.Controllers;

[ApiController]
[Authorize]
[Route("[controller]")]
public class ReportsController(ReportContextRepository reportRepository) : ControllerBase
{
    private readonly ReportContextRepository _reportRepository = reportRepository;

    [HttpGet("{token}")]
    public async Task<IActionResult> GetReport(string token)
    {
        try
        {
            var stream = await _reportRepository.GetPdf(token);

            // A null or zero-length stream both count as no report.
            if (stream == null || stream.Length == 0)
            {
                return NotFound();
            }

            // Set by hand because FileStreamResult without FileDownloadName writes no
            // Content-Disposition; "inline" lets the browser show the PDF. The name uses server
            // local time, e.g. IxletorReport_2024-03-05_14-07-09.pdf.
            Response.Headers.ContentDisposition = $"inline; filename=IxletorReport_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.pdf";
            return new FileStreamResult(stream, "application/pdf");
        }
        catch (Exception ex)
        {
            // The exception message goes into the problem response body.
            return Problem(ex.Message);
        }
    }
}
