/*
 * Renders and edits one admission-data record inside a Blazor dialog, building its markup by hand
 * with RenderTreeBuilder. OnInitialized fetches the DialogData object from the injected dialog
 * service once. BuildRenderTree then lays out select fields, text inputs and checkboxes through
 * three helper methods. Each control gets a setter lambda that writes straight into that same
 * object as the user changes it. Save and Cancel only close the dialog with Ok or Cancel, so any
 * edits exist only in the DialogData instance that GetOwnDialogData returned.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Ixletor.AppV.Services;
using Ixletor.Shared.Messages;

namespace Ixletor.AppV.Features.Datenmeldung;

/// <summary>
/// The component is reachable at this route, renders inside DialogLayout, and takes its render mode
/// from the nested ServerRenderModeAttribute below.
/// </summary>
[Route("Datenmeldung/AufnahmedatenDialog")]
[Layout(typeof(Shared.DialogLayout))]
[DatenBearbeitenAufnahmedatenDialog.ServerRenderModeAttribute]
public class DatenBearbeitenAufnahmedatenDialog : ComponentBase
{
    /// <summary>
    /// Every method dereferences this with the null-forgiving operator, so they rely on the
    /// framework having injected the service before OnInitialized runs.
    /// </summary>
    [Inject]
    public IDialogService? DialogService { get; set; }
    /// <summary>
    /// OnInitialized runs once, before the first render, so Data is already set when
    /// BuildRenderTree first runs. If the service returns null, the render tree shows the fallback
    /// branch with only a close button.
    /// </summary>
    protected override void OnInitialized()
    {
        Data = DialogService!.GetOwnDialogData<DialogData>();
    }

    /// <summary>
    /// Nothing is reverted here. The setters have already written every edit into Data, so values
    /// changed before cancelling stay in that object.
    /// </summary>
    private void Cancel()
    {
        DialogService!.CloseSelf(DialogResult.Cancel);
    }
    /// <summary>
    /// Nothing is validated before closing. For example, the "only one option" hint on the
    /// housing-reasons group is not checked.
    /// </summary>
    private void Save()
    {
        DialogService!.CloseSelf(DialogResult.Ok);
    }

    // What gets passed to us:
    private DialogData? Data { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals grouped per section (10s, 30s, 50s, 70s, 90s, footer at
    /// 110). This keeps the diff matching each element to its previous position across renders. The
    /// loaded branch (0–122) and the fallback branch (200–208) use separate ranges, so switching
    /// between them replaces the content instead of patching it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "h-full flex flex-col overflow-hidden");
        // Data is null only if GetOwnDialogData returned null; then the else branch shows an error
        // message and a close button.
        if (Data != null)
        {
            // Copying to a local lets every setter lambda capture a non-null reference, and all of
            // them write into this one object.
            var data = Data;
            // This div is the scrolling body; its flex-1 and overflow-y-auto let the form scroll
            // while the footer opened later stays fixed.
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex-1 overflow-y-auto px-6 py-5");

            // Aufnahmedaten
            builder.OpenElement(10, "div");
            // Each group has the same shape: a td-fgroup wrapper, a static title as markup, then a
            // two-column grid of controls.
            builder.AddAttribute(11, "class", "td-fgroup");
            builder.AddMarkupContent(12, "<div class=\"td-fgroup__title\">Aufnahmedaten</div>");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "grid grid-cols-2 gap-x-4 gap-y-[14px]");
            // The first tuple item is what gets stored and the second is what is shown. For
            // example, picking "Antrag in Bearbeitung" stores "InBearbeitung" in PflegegeldBezug.
            AddSelect(builder, 15, "Pflegegeldbezug", data.PflegegeldBezug, v => data.PflegegeldBezug = v,
                ("Ja", "Ja"),
                ("Nein", "Nein"),
                ("InBearbeitung", "Antrag in Bearbeitung"));
            // The stored string must equal one option's Value exactly for the select to show it. A
            // new record's empty string matches the blank option that AddSelect adds first.
            AddSelect(builder, 16, "Wohnform vor Aufnahme", data.Wohnform, v => data.Wohnform = v,
                ("ZuhauseAlleineLebend", "zu Hause alleine lebend"),
                ("ZuhauseNichtAlleineLebend", "zu Hause nicht alleine lebend"),
                ("AmbulantBetreut", "ambulant betreute Wohnung"),
                ("SeniornWGHeim", "betreute Wohngemeinschaft"),
                ("PflegeheimNachGesetz", "Pflegeheim nach PHG"),
                ("Sozialpsychiatrie", "Einrichtung der Sozialpsychiatrie"),
                ("Suchthilfe", "Einrichtung der Suchthilfe"),
                ("Behindertenhilfe", "Einrichtung der Behindertenhilfe"),
                ("Wohnungslosenhilfe", "Einrichtung der Wohnungslosenhilfe"),
                ("LKHRankweil", "LKH Rankweil"),
                ("BetreuteWohnform", "betreute Wohnform"),
                ("Sonstige", "sonstige"));
            // Passing null as the wrapper class makes AddTextInput skip the class attribute, so
            // this input sits in the grid like the selects around it.
            AddTextInput(builder, 17, null, "Andere Wohnform", data.WohnformAndere, v => data.WohnformAndere = v);
            AddSelect(builder, 18, "Vor d. Aufn. in Nachsorgeeinrichtung", data.NachsorgeeinrichtungVorAufnahme, v => data.NachsorgeeinrichtungVorAufnahme = v,
                ("Ja", "Ja"),
                ("Nein", "Nein"));
            AddSelect(builder, 19, "Vor d. Aufn. in Reha Übergangspflege", data.RehaVorAufnahme, v => data.RehaVorAufnahme = v,
                ("Ja", "Ja"),
                ("Nein", "Nein"));
            AddSelect(builder, 20, "Vor d. Aufn. in Akut-Krankenhaus", data.KrankenhausVorAufnahme, v => data.KrankenhausVorAufnahme = v,
                ("Ja", "Ja"),
                ("Nein", "Nein"));
            AddSelect(builder, 21, "Hauptbetr. – Verwandschaftsverhältnis", data.HauptbetreuungspersonBeziehung, v => data.HauptbetreuungspersonBeziehung = v,
                ("Partner", "Partner/in"),
                ("Kind", "Kind/Schwiegerkind"),
                ("VerwandtePerson", "andere verwandte Person"),
                ("NichtVerwandt", "nicht verwandte Person"),
                ("KeinePerson", "keine Hauptbetreuungsperson"),
                ("KeineAngabe", "keine Angabe"));
            AddSelect(builder, 22, "Hauptbetr. – Räumliche Nähe", data.HauptbetreuungspersonWohnort, v => data.HauptbetreuungspersonWohnort = v,
                ("Wohnung", "in der gleichen Wohnung"),
                ("Haus", "im gleichen Haus"),
                ("AnderesHausBis30", "anderes Haus bis 30 min entfernt"),
                ("AnderesHausÜber30min", "anderes Haus über 30 min entfernt"),
                ("KeineHauptbetreuungsperson", "keine Hauptbetreuungsperson"),
                ("KeineAngabe", "keine Angabe"));
            AddSelect(builder, 23, "Finanzierung", data.Finanzierung, v => data.Finanzierung = v,
                ("Selbst", "Selbst bzw. Angehörige 100%"),
                ("Sozialhilfe", "Mindestsicherung"));
            AddSelect(builder, 24, "Eigenleist. Ang./Bes.", data.Eigenleistung, v => data.Eigenleistung = v,
                ("Ja", "Ja - kontinuierlich (Ang./Besucher)"),
                ("Nein", "Nein - keine"));
            // The first close ends the grid and the second ends the group wrapper; the two must
            // stay paired with the two opens above.
            builder.CloseElement();
            builder.CloseElement();

            // Ambulante Dienste
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "td-fgroup");
            builder.AddMarkupContent(32, "<div class=\"td-fgroup__title\">Inanspruchnahme anderer Dienste</div>");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "grid grid-cols-2 gap-x-6");
            // Each checkbox maps one boolean property; the two-column grid places them alternately
            // left and right.
            AddCheckbox(builder, 35, "Hauskrankenpflege", data.AmbulanteDiensteHauskrankenpflege, v => data.AmbulanteDiensteHauskrankenpflege = v);
            AddCheckbox(builder, 36, "Tagesbetreuung", data.AmbulanteDiensteTagesbetreuung, v => data.AmbulanteDiensteTagesbetreuung = v);
            AddCheckbox(builder, 37, "Sozialpsychiatrie", data.AmbulanteDiensteSozialpsychiatrie, v => data.AmbulanteDiensteSozialpsychiatrie = v);
            AddCheckbox(builder, 38, "Suchthilfe", data.AmbulanteDiensteSuchthilfe, v => data.AmbulanteDiensteSuchthilfe = v);
            AddCheckbox(builder, 39, "Behindertenhilfe", data.AmbulanteDiensteBehindertenhilfe, v => data.AmbulanteDiensteBehindertenhilfe = v);
            AddCheckbox(builder, 40, "Wohnungslosenhilfe", data.AmbulanteDiensteWohnungslosenhilfe, v => data.AmbulanteDiensteWohnungslosenhilfe = v);
            AddCheckbox(builder, 41, "Mobiler Hilfsdienst (Mohi)", data.AmbulanteDiensteMobilerHilfsdienst, v => data.AmbulanteDiensteMobilerHilfsdienst = v);
            AddCheckbox(builder, 42, "Mahlzeitendienst (Essen auf Rädern)", data.AmbulanteDiensteMahlzeitendienst, v => data.AmbulanteDiensteMahlzeitendienst = v);
            AddCheckbox(builder, 43, "Medizinisch-therapeutische Dienste", data.AmbulanteDiensteTherapeutischeDienste, v => data.AmbulanteDiensteTherapeutischeDienste = v);
            AddCheckbox(builder, 44, "Privat bezahlte Betreuungspers. (24 Stunden)", data.AmbulanteDienstePrivatBezahltePflege, v => data.AmbulanteDienstePrivatBezahltePflege = v);
            AddCheckbox(builder, 45, "Privat bezahlte Betreuungspers. (stundenweise)", data.AmbulanteDienstePrivatBezahltePflegeStunden, v => data.AmbulanteDienstePrivatBezahltePflegeStunden = v);
            builder.CloseElement();
            builder.CloseElement();

            // Gründe – Persönliche Faktoren
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "td-fgroup");
            builder.AddMarkupContent(52, "<div class=\"td-fgroup__title\">Gründe: Persönliche Situation</div>");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "grid grid-cols-2 gap-x-6");
            AddCheckbox(builder, 55, "Eigener Wunsch", data.GruendePersoenlichEigenerWunsch, v => data.GruendePersoenlichEigenerWunsch = v);
            AddCheckbox(builder, 56, "Erhöhter Betreuungsbedarf", data.GruendePersoenlichErhoehterBetreuungsbedarf, v => data.GruendePersoenlichErhoehterBetreuungsbedarf = v);
            AddCheckbox(builder, 57, "Gestiegener Pflegebedarf psychisch", data.GruendePersoenlichGestiegenerPflegebedarfPsychisch, v => data.GruendePersoenlichGestiegenerPflegebedarfPsychisch = v);
            AddCheckbox(builder, 58, "Gestiegener Pflegebedarf körperlich", data.GruendePersoenlichGestiegenerPflegebedarfKoerperlich, v => data.GruendePersoenlichGestiegenerPflegebedarfKoerperlich = v);
            AddCheckbox(builder, 59, "Gestiegener Pflegebedarf (Suchterkrankung)", data.GruendePersoenlichGestiegenerPflegebedarfSucht, v => data.GruendePersoenlichGestiegenerPflegebedarfSucht = v);
            AddCheckbox(builder, 60, "Verstärkte Verwahrlosungsgefahr", data.GruendePersoenlichVerwahrlosungsgefahr, v => data.GruendePersoenlichVerwahrlosungsgefahr = v);
            // wide: true makes this long label span both grid columns instead of squeezing into
            // one.
            AddCheckbox(builder, 61, "Ausfall der Hauptbetreuungspers. (z. B. Urlaub, Krankheit, Überbelastung)", data.GruendePersoenlichAusfallHauptbetreuungsperson, v => data.GruendePersoenlichAusfallHauptbetreuungsperson = v, wide: true);
            builder.CloseElement();
            // The grid was closed just above, so this text input sits below it at full width, with
            // mt-3 adding the gap.
            AddTextInput(builder, 62, "mt-3", "Andere Gründe", data.GruendePersoenlichAnderePersoenlicheGruende, v => data.GruendePersoenlichAnderePersoenlicheGruende = v);
            builder.CloseElement();

            // Gründe – Familien- & Sozialumfeld
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "td-fgroup");
            builder.AddMarkupContent(72, "<div class=\"td-fgroup__title\">Gründe: Veränderung nicht bewältigbar</div>");
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "grid grid-cols-2 gap-x-6");
            // wide: true again gives this long label a full row.
            AddCheckbox(builder, 75, "Keine Angehörige bzw. keine Betr.-/Pflegepers.", data.GruendeFamilieSozialKeineAngehoerigePflegeperson, v => data.GruendeFamilieSozialKeineAngehoerigePflegeperson = v, wide: true);
            AddCheckbox(builder, 76, "Keine ausreichende Beaufsichtigung", data.GruendeFamilieSozialKeineBeaufsichtigung, v => data.GruendeFamilieSozialKeineBeaufsichtigung = v);
            AddCheckbox(builder, 77, "Keine ausreichende Hauskrankenpflege", data.GruendeFamilieSozialKeineHauskrankenpflege, v => data.GruendeFamilieSozialKeineHauskrankenpflege = v);
            AddCheckbox(builder, 78, "Fehlende Mahlzeiten", data.GruendeFamilieSozialFehlendeMahlzeiten, v => data.GruendeFamilieSozialFehlendeMahlzeiten = v);
            AddCheckbox(builder, 79, "Keine ausreichenden Betreuungsdienste", data.GruendeFamilieSozialKeineBetreuungsdienste, v => data.GruendeFamilieSozialKeineBetreuungsdienste = v);
            builder.CloseElement();
            AddTextInput(builder, 80, "mt-3", "Andere Gründe", data.GruendeFamilieSozialAndereSozialeGruende, v => data.GruendeFamilieSozialAndereSozialeGruende = v);
            builder.CloseElement();

            // Gründe – Wohnsituation
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "td-fgroup");
            // The hint is only text. The five checkboxes below are independent booleans, and
            // nothing here clears the others when one is ticked.
            builder.AddMarkupContent(92, "<div class=\"td-fgroup__title\">\n                    Gründe: Wohnsituation\n                    <span class=\"font-normal normal-case tracking-normal text-[11px] text-[--muted] ml-2\">(Nur eine Option wählen)</span></div>");
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "grid grid-cols-2 gap-x-6");
            AddCheckbox(builder, 95, "Barrieren, Hindernisse Zugang", data.GruendeWohnSituationHindernisseZugang, v => data.GruendeWohnSituationHindernisseZugang = v);
            AddCheckbox(builder, 96, "Bad WC nicht pflegegerecht", data.GruendeWohnSituationBadWcNichtPflegegerecht, v => data.GruendeWohnSituationBadWcNichtPflegegerecht = v);
            AddCheckbox(builder, 97, "Barrieren, Hindernisse Wohnung", data.GruendeWohnSituationHindernisseWohnung, v => data.GruendeWohnSituationHindernisseWohnung = v);
            AddCheckbox(builder, 98, "Beheizung der Wohnung – Unterstützungsbedarf", data.GruendeWohnSituationHeizungUnterstuetzungsbedarf, v => data.GruendeWohnSituationHeizungUnterstuetzungsbedarf = v);
            AddCheckbox(builder, 99, "keine Angabe", data.GruendeWohnSituationKeineAngabe, v => data.GruendeWohnSituationKeineAngabe = v);
            builder.CloseElement();
            AddTextInput(builder, 100, "mt-3", "Andere Gründe", data.GruendeWohnSituationAndereErschwernisse, v => data.GruendeWohnSituationAndereErschwernisse = v);
            builder.CloseElement();

            // This closes the scrolling body opened at sequence 2, so the footer that follows
            // stays outside the scroll area.
            builder.CloseElement();

            // flex-shrink-0 keeps the footer at its full height when the form content is taller
            // than the dialog.
            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "flex gap-3 justify-end px-6 py-[14px] border-t flex-shrink-0");
            builder.AddAttribute(112, "style", "border-color: var(--line); background: #fcfcfc;");
            builder.OpenElement(113, "button");
            builder.AddAttribute(114, "type", "button");
            builder.AddAttribute(115, "class", "td-btn td-btn--ghost");
            // Passing this as the receiver makes the framework re-render the component after the
            // handler runs.
            builder.AddAttribute(116, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddContent(117, "Abbrechen");
            builder.CloseElement();
            builder.OpenElement(118, "button");
            builder.AddAttribute(119, "type", "button");
            builder.AddAttribute(120, "class", "td-btn");
            // Save is bound the same way as Cancel; the two differ only in the DialogResult they
            // pass.
            builder.AddAttribute(121, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddContent(122, "Speichern");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // The fallback offers only a Schließen button wired to Cancel, so a dialog that failed
            // to load always closes with Cancel.
            builder.AddMarkupContent(200, "<div class=\"flex-1 flex items-center justify-center text-[--label]\">Konnte keine Daten laden.</div>");
            builder.OpenElement(201, "div");
            builder.AddAttribute(202, "class", "flex justify-end px-6 py-4 border-t");
            builder.AddAttribute(203, "style", "border-color: var(--line);");
            builder.OpenElement(204, "button");
            builder.AddAttribute(205, "type", "button");
            builder.AddAttribute(206, "class", "td-btn td-btn--ghost");
            builder.AddAttribute(207, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddContent(208, "Schließen");
            builder.CloseElement();
            builder.CloseElement();
        }
        // This closes the outer full-height div opened at sequence 0; both branches end up here.
        builder.CloseElement();
    }

    /// <summary>
    /// OpenRegion gives the helper its own sequence-number space, so its local numbers 0–10 never
    /// clash with the caller's and each call only needs one distinct outer number. The value is
    /// written with BindConverter, and CreateBinder turns the change event's string back into a
    /// call to setter. SetUpdatesAttributeName tells the renderer that this onchange updates
    /// "value", so the browser's current selection and the stored value stay in step.
    /// </summary>
    private void AddSelect(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setter, params (string Value, string Text)[] options)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddMarkupContent(1, $"<label class=\"td-form-label\">{label}</label>");
        builder.OpenElement(2, "select");
        builder.AddAttribute(3, "class", "td-select w-full");
        builder.AddAttribute(4, "value", BindConverter.FormatValue(value));
        builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
        builder.SetUpdatesAttributeName("value");
        // This blank option has an empty value. It is the one shown while the property is empty,
        // and choosing it writes an empty string back.
        builder.OpenElement(6, "option");
        builder.AddAttribute(7, "value");
        builder.CloseElement();
        // Every option reuses sequences 8–10, as loops in generated Razor code do. The diff then
        // matches options by order, and they appear in the order the caller passed.
        foreach (var option in options)
        {
            builder.OpenElement(8, "option");
            builder.AddAttribute(9, "value", option.Value);
            builder.AddContent(10, option.Text);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The wrapper class is optional: null omits the attribute entirely. Because the binder listens
    /// to onchange, the setter runs when the input commits its value, such as on leaving the field,
    /// not on each keystroke.
    /// </summary>
    private void AddTextInput(RenderTreeBuilder builder, int sequence, string? wrapperClass, string label, string value, Action<string> setter)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        if (wrapperClass != null)
        {
            builder.AddAttribute(1, "class", wrapperClass);
        }
        builder.AddMarkupContent(2, $"<label class=\"td-form-label\">{label}</label>");
        builder.OpenElement(3, "input");
        builder.AddAttribute(4, "class", "td-input");
        builder.AddAttribute(5, "value", BindConverter.FormatValue(value));
        builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The input sits inside a label element, so clicking the text also toggles the box. The binder
    /// converts the checkbox's change event into a bool for setter, and
    /// SetUpdatesAttributeName("checked") keeps the rendered state matching the property.
    /// </summary>
    private void AddCheckbox(RenderTreeBuilder builder, int sequence, string text, bool value, Action<bool> setter, bool wide = false)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        // wide only adds col-span-2; the rest of the classes are the same in both cases.
        builder.AddAttribute(1, "class", wide
            ? "flex items-start gap-[10px] py-[5px] cursor-pointer col-span-2"
            : "flex items-start gap-[10px] py-[5px] cursor-pointer");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "checkbox");
        builder.AddAttribute(4, "class", "flex-shrink-0 mt-[2px]");
        builder.AddAttribute(5, "style", "accent-color: var(--accent);");
        builder.AddAttribute(6, "checked", BindConverter.FormatValue(value));
        builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(8, $"<span class=\"text-[13px] leading-snug\">{text}</span>");
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// These fields hold the values the form edits. String fields start as empty strings, which
    /// match each select's blank option, and boolean fields start false, so a new record renders
    /// with nothing selected or ticked.
    /// </summary>
    public class DialogData
    {
        // Pflegegeld
        public string PflegegeldBezug { get; set; } = string.Empty;

        // Wohnform
        public string Wohnform { get; set; } = string.Empty;
        /// <summary>
        /// This free-text field is edited by the "Andere Wohnform" input. It is not tied to the
        /// Wohnform select, which keeps its own value.
        /// </summary>
        public string WohnformAndere { get; set; } = string.Empty;
        public string NachsorgeeinrichtungVorAufnahme { get; set; } = string.Empty;
        public string RehaVorAufnahme { get; set; } = string.Empty;
        public string KrankenhausVorAufnahme { get; set; } = string.Empty;
        public string HauptbetreuungspersonBeziehung { get; set; } = string.Empty;
        public string HauptbetreuungspersonWohnort { get; set; } = string.Empty;
        public string Finanzierung { get; set; } = string.Empty;
        public string Eigenleistung { get; set; } = string.Empty;

        // Ambulante Dienste
        public bool AmbulanteDiensteHauskrankenpflege { get; set; }
        public bool AmbulanteDiensteSozialpsychiatrie { get; set; }
        public bool AmbulanteDiensteBehindertenhilfe { get; set; }
        public bool AmbulanteDiensteMobilerHilfsdienst { get; set; }
        public bool AmbulanteDiensteTherapeutischeDienste { get; set; }
        public bool AmbulanteDienstePrivatBezahltePflegeStunden { get; set; }
        public bool AmbulanteDiensteTagesbetreuung { get; set; }
        public bool AmbulanteDiensteSuchthilfe { get; set; }
        public bool AmbulanteDiensteWohnungslosenhilfe { get; set; }
        public bool AmbulanteDiensteMahlzeitendienst { get; set; }
        public bool AmbulanteDienstePrivatBezahltePflege { get; set; }

        // Gründe – Persönliche Faktoren
        public bool GruendePersoenlichEigenerWunsch { get; set; }
        public bool GruendePersoenlichErhoehterBetreuungsbedarf { get; set; }
        public bool GruendePersoenlichGestiegenerPflegebedarfPsychisch { get; set; }
        public bool GruendePersoenlichVerwahrlosungsgefahr { get; set; }
        public bool GruendePersoenlichAusfallHauptbetreuungsperson { get; set; }
        public bool GruendePersoenlichGestiegenerPflegebedarfKoerperlich { get; set; }
        public bool GruendePersoenlichGestiegenerPflegebedarfSucht { get; set; }
        /// <summary>
        /// This holds the free text from the "Andere Gründe" input under the personal-reasons
        /// group.
        /// </summary>
        public string GruendePersoenlichAnderePersoenlicheGruende { get; set; } = string.Empty;

        // Gründe – Familien- & Sozialumfeld
        public bool GruendeFamilieSozialKeineAngehoerigePflegeperson { get; set; }
        public bool GruendeFamilieSozialFehlendeMahlzeiten { get; set; }
        public bool GruendeFamilieSozialKeineBeaufsichtigung { get; set; }
        public bool GruendeFamilieSozialKeineBetreuungsdienste { get; set; }
        public bool GruendeFamilieSozialKeineHauskrankenpflege { get; set; }
        /// <summary>
        /// This holds the free text from the "Andere Gründe" input under the family and social
        /// group.
        /// </summary>
        public string GruendeFamilieSozialAndereSozialeGruende { get; set; } = string.Empty;

        // Gründe – Wohnsituation
        public bool GruendeWohnSituationHindernisseZugang { get; set; }
        public bool GruendeWohnSituationBadWcNichtPflegegerecht { get; set; }
        public bool GruendeWohnSituationHindernisseWohnung { get; set; }
        public bool GruendeWohnSituationHeizungUnterstuetzungsbedarf { get; set; }
        public bool GruendeWohnSituationKeineAngabe { get; set; }
        /// <summary>
        /// This holds the free text from the "Andere Gründe" input under the housing group.
        /// </summary>
        public string GruendeWohnSituationAndereErschwernisse { get; set; } = string.Empty;
    }

    /// <summary>
    /// The render mode is interactive server with prerender set to false. The component is
    /// therefore rendered only once the interactive connection exists, so OnInitialized does not
    /// also run in a prerender pass.
    /// </summary>
    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// The expression body builds a new render-mode instance on each read of Mode.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
