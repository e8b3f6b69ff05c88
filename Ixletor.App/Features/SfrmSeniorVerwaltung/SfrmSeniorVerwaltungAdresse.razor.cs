/*
 * Renders the shared VerwaltungAdresseComponent for seniors, passing the injected senior strategy
 * as its DbStrategy parameter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Ixletor.App.Components;

namespace Ixletor.App.Features.SfrmSeniorVerwaltung;

public class SfrmSeniorVerwaltungAdresse : ComponentBase
{
    [Inject]
    private VerwaltungAdresseDbSeniorStrategy strategy { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The parameter is passed typed as IVerwaltungAdresseDbStrategy.
        IVerwaltungAdresseDbStrategy dbStrategy = strategy;

        builder.OpenComponent<VerwaltungAdresseComponent>(0);
        builder.AddComponentParameter(1, "DbStrategy", dbStrategy);
        builder.CloseComponent();
    }
}
