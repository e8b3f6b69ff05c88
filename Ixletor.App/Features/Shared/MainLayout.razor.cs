/*
 * Builds the application's page shell. An outer full-height container holds a centred container
 * that is at most 1920px and at least 1000px wide. Inside it are a light Fluent UI theme and a
 * DialogManager whose content shows the navigation menu only to users meeting the
 * "td200Verwaltung" policy, followed by the routed page. Toast, dialog, tooltip and message bar
 * providers are emitted after both containers close, as siblings of the layout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Ixletor.App.Features.Shared;

public class MainLayout : LayoutComponentBase
{
    private string CustomColor { get; set; } = "#33a6be";
    private string NeutralColor { get; set; } = "#f2f9ff";

    /// <summary>
    /// Sequence numbers are constant literals so that Blazor's diff can match frames between
    /// renders. The gaps, such as 9, 16 and 18, are harmless.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "min-h-screen bg-base-300");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "mx-auto bg-base-300");
        builder.AddAttribute(4, "style", "max-width: 1920px; min-width: 1000px");

        builder.OpenComponent<FluentDesignTheme>(5);
        // The theme receives its colours as literal values in this call.
        builder.AddComponentParameter(6, "CustomColor", "#33a6be");
        builder.AddComponentParameter(7, "NeutralBaseColor", "#f2f9ff");
        builder.AddComponentParameter(8, "Mode", DesignThemeModes.Light);
        builder.CloseComponent();

        builder.OpenComponent<Ixletor.App.Components.DialogManager>(10);
        // Everything inside this fragment is rendered as the DialogManager's child content.
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<AuthorizeView>(12);
            content.AddComponentParameter(13, "Policy", "td200Verwaltung");
            content.AddAttribute(14, "ChildContent", (RenderFragment<AuthenticationState>)(context => menu =>
            {
                menu.OpenComponent<NavMenu>(15);
                menu.CloseComponent();
            }));
            content.CloseComponent();

            // The page body is placed after the AuthorizeView and outside it, so the page renders
            // whether or not the policy grants the menu.
            content.AddContent(17, Body);
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<FluentToastProvider>(19);
        builder.CloseComponent();
        builder.OpenComponent<FluentDialogProvider>(21);
        builder.CloseComponent();
        builder.OpenComponent<FluentTooltipProvider>(23);
        builder.CloseComponent();
        builder.OpenComponent<FluentMessageBarProvider>(25);
        builder.CloseComponent();
    }
}
