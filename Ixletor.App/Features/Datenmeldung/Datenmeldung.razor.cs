/*
 * Reads a semicolon-separated list of names from a general setting and preselects the name stored
 * in a current-values setting, or the first name when that one is missing or no longer listed.
 * Choosing a name selects it and stores it back as the last used name.
 */
using Microsoft.AspNetCore.Components;
using Ixletor.App.Legacy;
using Ixletor.Db.Services;

namespace Ixletor.App.Features.Datenmeldung;

public partial class Datenmeldung : ComponentBase
{
    [Inject]
    private ISettingService settingService { get; set; } = null!;

    private string[] Names = Array.Empty<string>();
    private string SelectedName = string.Empty;

    protected override async Task OnInitializedAsync()
    {
        var settingsNames = await settingService.Einstellung<string>("VodamepSettingsNamen", tdcEinstellung.Allgemein);
        // Blank pieces are trimmed and dropped, so " A; ;B " gives ["A", "B"].
        Names = settingsNames.Split(";", StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);

        var lastName = await settingService.Einstellung<string>("VodamepLetzterName", tdcEinstellung.AktuelleWerte);
        if (!string.IsNullOrEmpty(lastName) && Names.Contains(lastName))
            SelectedName = lastName;
        else
            SelectedName = Names.FirstOrDefault() ?? string.Empty;
    }

    private void SelectName(string name)
    {
        SelectedName = name;
        // The save task is not awaited, so the new selection shows at once and a failed save does
        // not reach this method.
        _ = settingService.SaveEinstellung("VodamepLetzterName", tdcEinstellung.AktuelleWerte, name, "");
    }
}
