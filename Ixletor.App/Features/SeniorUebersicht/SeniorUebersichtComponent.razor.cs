/*
 * Picks a layout and a list of sub-form component types from two state-container keys, and
 * re-renders when selection-related state changes. On start it handles FormatKey first, which
 * chooses the layout and opens the selection if it is closed. It then handles ContentKey, which
 * maps to a fixed array of component types. After that, stateContainerPropertyChanged reruns the
 * same handlers when either key changes. For SeniorId, PflegerId or PersonId it re-renders only
 * when the required selection mode includes that kind of person.
 */
using Ixletor.App.Features.SfrmAdresseVerwaltung;
using Ixletor.App.Features.SfrmDrucken;
using Ixletor.App.Features.SfrmPflegerVerwaltung;
using Ixletor.App.Features.SeniorAuswahl;
using Ixletor.App.Features.Shared;
using Ixletor.App.Features.SfrmSeniorVerwaltung;
using Ixletor.App.Services;
using Ixletor.Db;
using System.ComponentModel;

namespace Ixletor.App.Features.SeniorUebersicht;

public enum Layouts
{
    nix,
    TV,
}

/// <summary>
/// Two instances are equal when Key matches and the default comparer finds Parameter equal. That
/// comparer uses reference equality unless BasPar overrides Equals. The hash combines both values,
/// so changing Key after adding an instance to a hash-based collection changes its hash.
/// </summary>
public class FillInfo : IEquatable<FillInfo>
{
    public string Key { get; set; } = string.Empty;

    public BasPar Parameter { get; } = new();

    public override bool Equals(object? obj) => Equals(obj as FillInfo);

    public bool Equals(FillInfo? other) => other is not null && Key == other.Key && EqualityComparer<BasPar>.Default.Equals(Parameter, other.Parameter);

    public override int GetHashCode() => HashCode.Combine(Key, Parameter);

    /// <summary>
    /// The default comparer treats two nulls as equal and one null as unequal before calling
    /// Equals.
    /// </summary>
    public static bool operator ==(FillInfo? left, FillInfo? right) => EqualityComparer<FillInfo>.Default.Equals(left, right);

    public static bool operator !=(FillInfo? left, FillInfo? right) => !(left == right);
}

public partial class SeniorUebersichtComponent : StateFullComponentBase
{
    public Layouts Layout { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // The format key is awaited first, so the layout and open selection are set before
        // ContentKey fills SubForms. Base initialization runs after both.
        await OnFormatKeyChanged();
        OnSelectedKeyChanged();
        await base.OnInitializedAsync();
    }

    protected override void stateContainerPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(StateContainer.FormatKey))
        {
            // The returned task is not awaited, so the base handler below can run while Apply is
            // still pending.
            OnFormatKeyChanged();
        }
        else if (e.PropertyName == nameof(StateContainer.ContentKey))
        {
            OnSelectedKeyChanged();
        }
        else if (e.PropertyName == nameof(StateContainer.IsSelectOpen))
        {
            // InvokeAsync runs the re-render on the component's dispatcher, because the event may
            // be raised outside it.
            InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }
        else if (e.PropertyName == nameof(StateContainer.PreferedSelctionMode))
        {
            InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }
        else if (e.PropertyName == nameof(StateContainer.SeniorId) &&
                 stateContainer.GetRequiredSelectionMode().HasSenior())
        {
            // Re-renders only when the required selection mode involves a senior. A SeniorId
            // change under any other mode reaches only the base handler.
            InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }
        else if (e.PropertyName == nameof(StateContainer.PflegerId) &&
                 stateContainer.GetRequiredSelectionMode().HasPfleger())
        {
            InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }
        else if (e.PropertyName == nameof(StateContainer.PersonId) &&
                 stateContainer.GetRequiredSelectionMode().HasAddress())
        {
            InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }

        // Runs for every property name, whether or not a branch above matched.
        base.stateContainerPropertyChanged(sender, e);
    }

    private async Task OnFormatKeyChanged()
    {
        // For example, "FFDrucken" gives TV, while any unlisted key, including null, falls to the
        // discard and gives nix.
        Layout = stateContainer.FormatKey switch
        {
            "FFKlientVerwaltung" => Layouts.TV,
            "FFPflegerVerwaltung" => Layouts.TV,
            "FFBPersonVerwaltung" => Layouts.TV,
            "FFDrucken" => Layouts.TV,
            "FFBDatenmeldung" => Layouts.TV,
            _ => Layouts.nix
        };

        // Apply is called only when the flag is false, so an already-open selection is left as it
        // is.
        if (!stateContainer.IsSelectOpen)
        {
            await stateContainer.Apply(SetPropertyAction.Create<bool>(s => s.IsSelectOpen, true));
        }
        await InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }

    private void OnSelectedKeyChanged()
    {
        // Reset first, so a key matched by no case leaves SubForms empty rather than keeping the
        // previous forms.
        SubForms = [];

        switch (stateContainer.ContentKey)
        {
            case "kbear":
                SubForms = [typeof(SfrmSeniorVerwaltungName), typeof(SfrmSeniorVerwaltungBild), typeof(SfrmSeniorVerwaltungGruppe)
                ];
                break;

            case "kvAbwesenheiten":
                SubForms = [typeof(SfrmSeniorVerwaltungAbwesenheit)];
                break;

            case "kvstamm":
                SubForms = [typeof(SfrmSeniorVerwaltungStammdaten), typeof(SfrmSeniorVerwaltungInfo)
                ];
                break;

            case "kvadresse":
                // The three BPerson forms after the senior address form are the same ones used by
                // padresse and bbear.
                SubForms = [typeof(SfrmSeniorVerwaltungAdresse), typeof(SfrmBPersonName), typeof(SfrmBPersonKontakt), typeof(SfrmBPersonKTInfo)
                ];
                break;

            case "kvBelegung":
                SubForms = [typeof(SfrmSeniorVerwaltungBelegung)];
                break;

            case "kvEinstufungen":
                SubForms = [typeof(SfrmSeniorVerwaltungPflegestufe)];
                break;

            case "pbear":
                SubForms = [typeof(SfrmPflegerName), typeof(SfrmPflegerVerwaltungGruppe)
                ];
                break;

            case "pstamm":
                SubForms = [typeof(SfrmPflegerStammdaten)];
                break;

            case "padresse":
                SubForms = [typeof(SfrmPflegerAdresse), typeof(SfrmBPersonName), typeof(SfrmBPersonKontakt), typeof(SfrmBPersonKTInfo)
                ];
                break;

            // Gives the same empty result as an unmatched key.
            case "pBerechtigung":
                SubForms = [];
                break;

            case "bbear":
                SubForms = [typeof(SfrmBPersonName), typeof(SfrmBPersonKontakt), typeof(SfrmBPersonKTInfo)
                ];
                break;

            case "bGruppen":
                SubForms = [typeof(SfrmPBpersonVerwaltungGruppe)];
                break;

            case "bBeziehung":
                SubForms = [typeof(SfrmBPersonBezugPfleger), typeof(SfrmBPersonBezugSenior)
                ];
                break;

            case "bDuplikate":
                SubForms = [typeof(SfrmBPersonDuplikat)];
                break;

            case "dAdressen":
                SubForms = [typeof(SfrmDruckenBezugsperson)];
                break;

            case "dKlientendaten":
                SubForms = [typeof(SfrmDruckenSenior)];
                break;

            case "dBelegung":
                SubForms = [typeof(SfrmDruckenStation)];
                break;

            case "Datenmeldung":
                SubForms = [typeof(Datenmeldung.Datenmeldung)];
                break;

            case "DatenmeldungBearbeiten":
                SubForms = [typeof(Datenmeldung.DatenBearbeiten)];
                break;

        }

        // Not awaited, so OnSelectedKeyChanged returns before the re-render has happened.
        InvokeAsync(() =>
        {
            StateHasChanged();
        });
    }

    public void changeViewSenior()
    {
    }

    public void changeViewPfleger()
    {
    }

    public void changeViewBPerson()
    {
    }

    public Type[] SubForms { get; set; } = [];
}
