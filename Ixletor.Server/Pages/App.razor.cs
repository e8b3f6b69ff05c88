/*
 * Builds the app's host HTML page by hand through a RenderTreeBuilder. The head gets a versioned
 * title, a base href from configuration, stylesheet links resolved through Assets, the import map
 * and a HeadOutlet. The body gets Routes followed by the script tags. Each sequence number is a
 * fixed constant tied to its call site, and every OpenElement or OpenComponent needs a matching
 * Close call in the same nesting order, or the tree is malformed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;

namespace Ixletor.Server.Pages;

public class App : ComponentBase
{
    /// <summary>
    /// Injected before rendering; used only for the base href.
    /// </summary>
    [Inject]
    private IConfiguration Config {get;set;}

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<!DOCTYPE html>\n");
        builder.OpenElement(1, "html");
        builder.AddAttribute(2, "lang", "de");

        builder.OpenElement(3, "head");
        builder.AddMarkupContent(4, "<meta charset=\"utf-8\">\n    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">\n    ");

        builder.OpenElement(5, "title");
        builder.AddContent(6, "Ixletor.App-");
        // The version comes from the assembly holding Ixletor.App._Imports, not this server
        // assembly; a null version adds empty text after the prefix.
        builder.AddContent(7, typeof(global::Ixletor.App._Imports).Assembly.GetName().Version?.ToString());
        builder.CloseElement();
        builder.AddMarkupContent(8, "\n    ");

        builder.OpenElement(9, "base");
        // The trailing slash makes relative URLs resolve under the virtual path, e.g. "/ixletor"
        // gives "/ixletor/"; a missing key gives just "/".
        builder.AddAttribute(10, "href", Config.GetValue<string>("Hosting:VirtualPath") + "/");
        builder.CloseElement();
        builder.AddMarkupContent(11, "\n    ");

        builder.OpenElement(12, "link");
        // Assets maps the logical path to the URL published in the app's static asset collection.
        builder.AddAttribute(13, "href", Assets["css/site.css"]);
        builder.AddAttribute(14, "rel", "stylesheet");
        builder.CloseElement();
        builder.AddMarkupContent(15, "\n    ");

        builder.OpenElement(16, "link");
        builder.AddAttribute(17, "href", Assets["_content/Blazor.ContextMenu/blazorContextMenu.min.css"]);
        builder.AddAttribute(18, "rel", "stylesheet");
        builder.CloseElement();
        builder.AddMarkupContent(19, "\n    ");

        builder.OpenElement(20, "link");
        builder.AddAttribute(21, "href", Assets["_content/Microsoft.FluentUI.AspNetCore.Components/Microsoft.FluentUI.AspNetCore.Components.bundle.scp.css"]);
        builder.AddAttribute(22, "rel", "stylesheet");
        builder.CloseElement();
        builder.AddMarkupContent(23, "\n    ");

        builder.OpenComponent<ImportMap>(24);
        builder.CloseComponent();
        builder.AddMarkupContent(25, "\n    ");

        builder.OpenComponent<HeadOutlet>(26);
        // Passing false turns prerendering off, so the head outlet and Routes render only once the
        // interactive server connection is up.
        builder.AddComponentRenderMode(new InteractiveServerRenderMode(false));
        builder.CloseComponent();

        builder.CloseElement();
        builder.AddMarkupContent(27, "\n");

        builder.OpenElement(28, "body");
        builder.OpenComponent<global::Ixletor.App.Routes>(29);
        builder.AddComponentRenderMode(new InteractiveServerRenderMode(false));
        builder.CloseComponent();
        // blazor.web.js is listed before the app and library scripts.
        builder.AddMarkupContent(30, " \n    \n    <script src=\"_framework/blazor.web.js\"></script>\n    <script src=\"js/app.js\"></script>\n   <script src=\"_content/Blazor.ContextMenu/blazorContextMenu.min.js\"></script>\n    <script src=\"_content/Microsoft.FluentUI.AspNetCore.Components/Microsoft.FluentUI.AspNetCore.Components.lib.module.js\" type=\"module\" async></script>");
        builder.CloseElement();

        builder.CloseElement();
    }
}
