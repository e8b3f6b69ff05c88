/*
 * Root component that writes the whole HTML document. The head holds the title, base href,
 * stylesheets, import map and HeadOutlet; the body holds the router and the scripts. It reads the
 * assembly version for the title and the Hosting:VirtualPath setting for the base URL. Routes gets
 * no render mode here, so each page's own render-mode attribute decides whether it runs
 * interactively.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;

namespace Ixletor.AppV.Pages;

public class App : ComponentBase
{
    [Inject]
    private IConfiguration? Config { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Version can be null. AddContent then writes nothing, and the title is just
        // "Ixletor.App-".
        var vVersion = typeof(Program).Assembly.GetName().Version?.ToString();
        // Config comes from injection, hence the null-forgiving operator. A missing setting gives
        // null, and null + "/" is "/", so the app runs at the site root. A value of "/app" gives
        // "/app/", and the trailing slash lets relative URLs resolve under that path.
        var vBaseHref = Config!.GetValue<string>("Hosting:VirtualPath") + "/";

        builder.AddMarkupContent(0, "<!DOCTYPE html>\n");
        builder.OpenElement(1, "html");
        builder.AddAttribute(2, "lang", "de");

        builder.OpenElement(3, "head");
        builder.AddMarkupContent(4, "<meta charset=\"utf-8\">\n    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">\n    ");
        builder.OpenElement(5, "title");
        builder.AddContent(6, "Ixletor.App-");
        builder.AddContent(7, vVersion);
        builder.CloseElement();
        builder.AddMarkupContent(8, "\n    ");
        builder.OpenComponent<ResourcePreloader>(9);
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\n    ");
        builder.OpenElement(11, "base");
        builder.AddAttribute(12, "href", vBaseHref);
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n    ");
        builder.OpenElement(14, "link");
        // Assets resolves each path through the app's static asset collection, which can map it to
        // a versioned URL.
        builder.AddAttribute(15, "href", Assets["css/site.css"]);
        builder.AddAttribute(16, "rel", "stylesheet");
        builder.CloseElement();
        builder.AddMarkupContent(17, "\n    ");
        builder.OpenElement(18, "link");
        builder.AddAttribute(19, "href", Assets["_content/Blazor.ContextMenu/blazorContextMenu.min.css"]);
        builder.AddAttribute(20, "rel", "stylesheet");
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n    ");
        builder.OpenComponent<ImportMap>(22);
        builder.CloseComponent();
        builder.AddMarkupContent(23, "\n    ");
        builder.OpenComponent<HeadOutlet>(24);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(25, "\n");
        builder.OpenElement(26, "body");
        builder.OpenComponent<Routes>(27);
        builder.CloseComponent();
        builder.AddMarkupContent(28, "\n\n");
        builder.OpenElement(29, "script");
        builder.AddAttribute(30, "src", Assets["_framework/blazor.web.js"]);
        builder.CloseElement();
        // app.js is written as raw markup instead of going through Assets, so its src is resolved
        // against the base href exactly as written.
        builder.AddMarkupContent(31, "\n<script src=\"js/app.js\"></script>");
        builder.CloseElement();

        builder.CloseElement();
    }
}
