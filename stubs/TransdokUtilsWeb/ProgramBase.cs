// Stand-in for Transdok.Utils.Web.ProgramBase: builds the web application, calls the overrides in order and runs it.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace Transdok.Utils.Web;

public abstract class ProgramBase
{
    public void Run(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        // Serves the referenced projects' assets (_content/..., _framework/...) from the build output in every environment.
        builder.WebHost.UseStaticWebAssets();
        ConfigureServices(builder.Services, builder.Configuration);
        var app = builder.Build();
        ConfigureApplication(app, app.Configuration, app.Services);
        app.Run();
    }

    /// <summary>
    /// Sets up the Serilog logger that the program's AddSerilog() hands log events to: levels and sinks
    /// from the "Serilog" section, the console always.
    /// </summary>
    public virtual void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        Log.Logger = new LoggerConfiguration().ReadFrom.Configuration(configuration).WriteTo.Console().CreateLogger();
    }

    /// <summary>
    /// Applies the "Hosting:VirtualPath" that the program's pages use as their base address, and lets the main
    /// app (setting "MainApp:Origin") show the pages in its frame: ASP.NET Core allows framing by the same
    /// origin only (X-Frame-Options from antiforgery, CSP frame-ancestors from the interactive render mode).
    /// </summary>
    public virtual void ConfigureApplication(WebApplication app, IConfiguration configuration, IServiceProvider services)
    {
        var virtualPath = configuration.GetValue<string>("Hosting:VirtualPath");
        if (!string.IsNullOrEmpty(virtualPath))
            app.UsePathBase(virtualPath);

        var mainApp = configuration.GetValue<string>("MainApp:Origin");
        if (!string.IsNullOrEmpty(mainApp))
        {
            app.Use((context, next) =>
            {
                context.Response.OnStarting(() =>
                {
                    var headers = context.Response.Headers;
                    headers.Remove("X-Frame-Options");
                    var csp = headers.ContentSecurityPolicy.ToString();
                    if (csp.Contains("frame-ancestors 'self'"))
                        headers.ContentSecurityPolicy = csp.Replace("frame-ancestors 'self'", "frame-ancestors 'self' " + mainApp);
                    return Task.CompletedTask;
                });
                return next();
            });
        }
    }
}
