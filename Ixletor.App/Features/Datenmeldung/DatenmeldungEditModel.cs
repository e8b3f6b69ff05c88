/*
 * Edits one senior's dated TblSenior2 value rows through typed properties that a form binds to.
 * Getters read the newest matching entry from an in-memory list. Setters go through setWertEntry,
 * which finds, creates or deletes the row for the start date, or for the end date when the control
 * name is in DatenmeldungConstants.CtlNamesEntlassung. New rows are attached through a callback
 * supplied by the caller, while deletions go directly to the UnitOfWork context. The model listens
 * to the context's EntityChanged event from construction until Dispose, and DbEditContext exposes
 * an ownership test and a hash of all property values.
 */
using Field = Ixletor.Db.CtlConfig.Field;
using Ixletor.Db;
using Ixletor.Db.Models;
using Ixletor.Db.Services;
using Microsoft.EntityFrameworkCore;

namespace Ixletor.App.Features.Datenmeldung;

public class DatenmeldungEditModel : IDbEditModel, IDisposable
{
    /// <summary>
    /// Working set of entries. setWertEntry adds and removes rows here as well as in the context,
    /// and every getter reads only from this list, never from the database.
    /// </summary>
    private readonly List<TblSenior2> _entries;

    /// <summary>
    /// Raised after ContextOnEntityChanged drops an entry from the list, with the dropped entry as
    /// the argument, so a listener can update its own view.
    /// </summary>
    public event Action<TblSenior2>? RemovedEntityFromList;
    private readonly int _seniorId;
    /// <summary>
    /// VonDatum used for ordinary fields, and the cutoff when setWertEntry checks for earlier
    /// stored rows.
    /// </summary>
    private readonly DateTime _vonDate;
    /// <summary>
    /// When set, this is the VonDatum for discharge fields and the only date GetEntryEndStr
    /// accepts.
    /// </summary>
    private readonly DateTime? _toDate;
    private readonly UnitOfWork _uow;
    /// <summary>
    /// Attaches a new entry and returns the instance to keep; setWertEntry stores the returned
    /// object, not the one it built.
    /// </summary>
    private Func<TblSenior2, TblSenior2> _addTblSenior2ToContext;

    public DatenmeldungEditModel(
        List<TblSenior2> entries,
        int seniorId,
        DateTime vonDate,
        DateTime? toDate,
        Func<TblSenior2,TblSenior2> addTblSenior2ToContext,
        UnitOfWork uow
    )
    {
        // ToList builds a new list, so later adds and removes never touch the caller's list. The
        // newest-EintragAm-first order holds only for the initial entries, because entries added
        // later are appended at the end.
        _entries = entries.OrderByDescending(x => x.EintragAm).ToList();
        _seniorId = seniorId;
        _vonDate = vonDate;
        _toDate = toDate;
        _addTblSenior2ToContext = addTblSenior2ToContext;
        _uow = uow;
        // This subscription keeps the model reachable from the context until Dispose removes it.
        uow.Context.EntityChanged += ContextOnEntityChanged;
    }

    /// <summary>
    /// Acts only on TblSenior2 entities already in the list: if such an entity's Senior2Id is 0
    /// when the event fires, it is dropped from the list and reported through
    /// RemovedEntityFromList. Other entities are ignored.
    /// </summary>
    private void ContextOnEntityChanged(object? sender, EntityChangedEventArgs e)
    {
        if (e.Entity is TblSenior2 tblSenior2 && _entries.Contains(tblSenior2))
        {
            if (tblSenior2.Senior2Id == 0)
            {
                _entries.Remove(tblSenior2);
                RemovedEntityFromList?.Invoke(tblSenior2);
            }
        }
    }

    /// <summary>
    /// Writes one value for a control name. The target row is the list entry whose VonDatum equals
    /// _vonDate, or _toDate for discharge names. Example: setting Wohnform with a start date of
    /// 01.03 when the list holds (Wohnform, 01.03) overwrites that row's WertText. With no such
    /// row, a new one is built and attached.
    /// </summary>
    private void setWertEntry(string ctlName, string wert)
    {
        TblSenior2? entry = null;
        // Starts as the start date; discharge names switch to the end date below.
        var dateForEntry = _vonDate;

        if (DatenmeldungConstants.CtlNamesEntlassung.Contains(ctlName))
        {
            // With no end date, or with an end on or after the 31.12.2077 open-end marker, a discharge value is
            // silently dropped. DateTime.Parse uses the current culture, so this comparison relies
            // on a day-first date format.
            if ((_toDate == null) || (_toDate >= DateTime.Parse("31.12.2077")))
                return; //wer die wert nicht übergibt kann auch nur einen unbefristeten eintrag löschen

            dateForEntry = _toDate.Value;
        }

        // Only the in-memory list is searched, so a row that is in the database but not in the
        // list is not found and a new row is created instead.
        entry = _entries.FirstOrDefault(x => (x.CtlName == ctlName) && (x.VonDatum == dateForEntry));

        if (entry == null)
        {
            //entry for dateForEntry does not exist in the list - but we have to create one id there are earlier ones
            List<TblSenior2> tbl2List = _uow.Context.TblSenior2s.Where(x => x.SeniorId == _seniorId && x.CtlName == ctlName).OrderByDescending(x => x.VonDatum).ToList();
            // With no stored history, an empty, null or "nein" value creates nothing, so unticking
            // a box that was never saved leaves no row. With history, even such a value creates a
            // row, so it overrides the earlier state.
            if (tbl2List.Count == 0)
            {
                //there is no such entry in the database - we can decide
                if (String.IsNullOrEmpty(wert) || (wert == "nein"))
                {
                    //we have no entry - we don't create one
                    return;
                }
            }

            entry = new TblSenior2()
            {
                CtlName = ctlName,
                WertText = wert,
                SeniorId = _seniorId,
                VonDatum = _vonDate
            };

            // Discharge names are dated at the end date. At this point _toDate is non-null,
            // because the earlier check returned otherwise.
            if (DatenmeldungConstants.CtlNamesEntlassung.Contains(ctlName))
            {
                entry.VonDatum = _toDate ?? DateTime.Parse("31.12.2077");
            }

            // The callback's result is what goes into the list, so later lookups and IsMyDbEntity
            // see the attached instance.
            entry = _addTblSenior2ToContext(entry);
            _entries.Add(entry);
        }
        else
        {
            // Clearing a value: if no stored row for this senior and control name starts before
            // _vonDate, the row is deleted instead of holding an empty or "nein" value. If an
            // earlier row exists, the clearing value is written so it overrides that state. The
            // query compares with _vonDate for every name, discharge names included.
            if ((wert == string.Empty) || (wert == "nein"))
            {
                //setting a value initial is not triggeren by checkboxes
                if (!_uow.Context.TblSenior2s.Any(x => ((x.CtlName == ctlName) && ((x.VonDatum < _vonDate)) && (x.SeniorId == _seniorId))))
                {
                    _entries.Remove(entry);
                    // The list and the context are both updated, so the list and IsMyDbEntity stay
                    // in step with what the context will save.
                    _uow.Context.Remove(entry);
                    return;
                }
            }
            entry.WertText = wert;
        }
    }

    private string GetEntryBeginStr(string ctlName)
    {
        // Returns the WertText of the entry with the latest EintragAm for the name, whatever its
        // VonDatum. Returns "" when there is no entry or its text is null.
        return (from x in _entries where x.CtlName == ctlName orderby x.EintragAm descending select x.WertText).FirstOrDefault() ?? string.Empty;
    }

    private bool GetEntryBeginBool(string ctlName)
    {
        // True only for the exact text "ja". "nein", any other text, null and a missing entry all
        // read as false.
        return (from x in _entries where x.CtlName == ctlName orderby x.EintragAm descending select x.WertText).FirstOrDefault() == "ja";
    }

    private string GetEntryEndStr(string ctlName)
    {
        // Only entries dated exactly at _toDate count. When _toDate is null, the lifted comparison
        // is never true, so this returns "".
        return (from x in _entries where ((x.CtlName == ctlName) && (x.VonDatum == _toDate)) orderby x.EintragAm descending select x.WertText).FirstOrDefault() ?? string.Empty;
    }

    public string PflegegeldBezug { 
        get => GetEntryBeginStr(nameof(Field.PflegegeldBezug));
        set {
            // Every setter first compares with its getter, so assigning the value already shown
            // runs no query and creates no row.
            if (value != PflegegeldBezug)
                setWertEntry(nameof(Field.PflegegeldBezug), value);
        }
    }

    public string PflegegeldGesetzStufe
    {
        get => GetEntryBeginStr(nameof(Field.PflegegeldGesetzStufe));
        set
        {
            if (value != PflegegeldGesetzStufe)
                setWertEntry(nameof(Field.PflegegeldGesetzStufe), value);
        }
    }

    public string Wohnform
    {
        get => GetEntryBeginStr(nameof(Field.Wohnform));
        set
        {
            if (value != Wohnform)
                setWertEntry(nameof(Field.Wohnform), value);
        }
    }

    public string WohnformAndere
    {
        get => GetEntryBeginStr(nameof(Field.WohnformAndere));
        set
        {
            if (value != WohnformAndere)
                setWertEntry(nameof(Field.WohnformAndere), value);
        }
    }

    public string NachsorgeeinrichtungVorAufnahme
    {
        get => GetEntryBeginStr(nameof(Field.NachsorgeeinrichtungVorAufnahme));
        set
        {
            if (value != NachsorgeeinrichtungVorAufnahme)
                setWertEntry(nameof(Field.NachsorgeeinrichtungVorAufnahme), value);
        }
    }

    public string RehaVorAufnahme
    {
        get => GetEntryBeginStr(nameof(Field.RehaVorAufnahme));
        set
        {
            if (value != RehaVorAufnahme)
                setWertEntry(nameof(Field.RehaVorAufnahme), value);
        }
    }

    public string KrankenhausVorAufnahme
    {
        get => GetEntryBeginStr(nameof(Field.KrankenhausVorAufnahme));
        set
        {
            if (value != KrankenhausVorAufnahme)
                setWertEntry(nameof(Field.KrankenhausVorAufnahme), value);
        }
    }

    public string HauptbetreuungspersonBeziehung
    {
        get => GetEntryBeginStr(nameof(Field.HauptbetreuungspersonBeziehung));
        set
        {
            if (value != HauptbetreuungspersonBeziehung)
                setWertEntry(nameof(Field.HauptbetreuungspersonBeziehung), value);
        }
    }

    public string HauptbetreuungspersonWohnort
    {
        get => GetEntryBeginStr(nameof(Field.HauptbetreuungspersonWohnort));
        set
        {
            if (value != HauptbetreuungspersonWohnort)
                setWertEntry(nameof(Field.HauptbetreuungspersonWohnort), value);
        }
    }

    public string Finanzierung
    {
        get => GetEntryBeginStr(nameof(Field.Finanzierung));
        set
        {
            if (value != Finanzierung)
                setWertEntry(nameof(Field.Finanzierung), value);
        }
    }

    public string Eigenleistung
    {
        get => GetEntryBeginStr(nameof(Field.Eigenleistung));
        set
        {
            if (value != Eigenleistung)
                setWertEntry(nameof(Field.Eigenleistung), value);
        }
    }

    // AmbulanteDienste
    public bool AmbulanteDiensteHauskrankenpflege
    {
        get => GetEntryBeginBool("AmbulanteDienste.Hauskrankenpflege");
        set
        {
            // false is written as "nein", which setWertEntry may turn into a deletion or skip
            // entirely; true is written as "ja".
            if (value != AmbulanteDiensteHauskrankenpflege)
                setWertEntry("AmbulanteDienste.Hauskrankenpflege", value ? "ja" : "nein");
        }
    }

    public bool AmbulanteDiensteTagesbetreuung
    {
        get => GetEntryBeginBool("AmbulanteDienste.Tagesbetreuung");
        set
        {
            if (value != AmbulanteDiensteTagesbetreuung)
                setWertEntry("AmbulanteDienste.Tagesbetreuung", value ? "ja" : "nein");
        }
    }

    public bool AmbulanteDiensteSozialpsychiatrie
    {
        get => GetEntryBeginBool("AmbulanteDienste.Sozialpsychiatrie");
        set
        {
            if (value != AmbulanteDiensteSozialpsychiatrie)
                setWertEntry("AmbulanteDienste.Sozialpsychiatrie", value ? "ja" : "nein");
        }
    }

    public bool AmbulanteDiensteSuchthilfe
    {
        get => GetEntryBeginBool("AmbulanteDienste.Suchthilfe");
        set
        {
            if (value != AmbulanteDiensteSuchthilfe)
                setWertEntry("AmbulanteDienste.Suchthilfe", value ? "ja" : "nein");
        }
    }

    public bool AmbulanteDiensteBehindertenhilfe
    {
        get => GetEntryBeginBool("AmbulanteDienste.Behindertenhilfe");
        set
        {
            if (value != AmbulanteDiensteBehindertenhilfe)
                setWertEntry("AmbulanteDienste.Behindertenhilfe", value ? "ja" : "nein");
        }
    }

    public bool AmbulanteDiensteWohnungslosenhilfe
    {
        get => GetEntryBeginBool("AmbulanteDienste.Wohnungslosenhilfe");
        set
        {
            if (value != AmbulanteDiensteWohnungslosenhilfe)
                setWertEntry("AmbulanteDienste.Wohnungslosenhilfe", value ? "ja" : "nein");
        }
    }

    public bool AmbulanteDiensteMobilerHilfsdienst
    {
        get => GetEntryBeginBool("AmbulanteDienste.MobilerHilfsdienst");
        set
        {
            if (value != AmbulanteDiensteMobilerHilfsdienst)
                setWertEntry("AmbulanteDienste.MobilerHilfsdienst", value ? "ja" : "nein");
        }
    }

    public bool AmbulanteDiensteMahlzeitendienst
    {
        get => GetEntryBeginBool("AmbulanteDienste.Mahlzeitendienst");
        set
        {
            if (value != AmbulanteDiensteMahlzeitendienst)
                setWertEntry("AmbulanteDienste.Mahlzeitendienst", value ? "ja" : "nein");
        }
    }

    public bool AmbulanteDiensteTherapeutischeDienste
    {
        get => GetEntryBeginBool("AmbulanteDienste.TherapeutischeDienste");
        set
        {
            if (value != AmbulanteDiensteTherapeutischeDienste)
                setWertEntry("AmbulanteDienste.TherapeutischeDienste", value ? "ja" : "nein");
        }
    }

    public bool AmbulanteDienstePrivatBezahltePflege
    {
        get => GetEntryBeginBool("AmbulanteDienste.PrivatBezahltePflege");
        set
        {
            if (value != AmbulanteDienstePrivatBezahltePflege)
                setWertEntry("AmbulanteDienste.PrivatBezahltePflege", value ? "ja" : "nein");
        }
    }

    public bool AmbulanteDienstePrivatBezahltePflegeStunden
    {
        get => GetEntryBeginBool("AmbulanteDienste.PrivatBezahltePflegeStunden");
        set
        {
            if (value != AmbulanteDienstePrivatBezahltePflegeStunden)
                setWertEntry("AmbulanteDienste.PrivatBezahltePflegeStunden", value ? "ja" : "nein");
        }
    }

    // GruendePersoenlich
    public bool GruendePersoenlichEigenerWunsch
    {
        // Same pattern as the AmbulanteDienste group. The getter reads the newest entry, so an
        // older "ja" is hidden once a newer "nein" exists.
        get => GetEntryBeginBool("GruendePersoenlich.EigenerWunsch");
        set
        {
            if (value != GruendePersoenlichEigenerWunsch)
                setWertEntry("GruendePersoenlich.EigenerWunsch", value ? "ja" : "nein");
        }
    }

    public bool GruendePersoenlichAusfallHauptbetreuungsperson
    {
        get => GetEntryBeginBool("GruendePersoenlich.AusfallHauptbetreuungsperson");
        set
        {
            if (value != GruendePersoenlichAusfallHauptbetreuungsperson)
                setWertEntry("GruendePersoenlich.AusfallHauptbetreuungsperson", value ? "ja" : "nein");
        }
    }

    public bool GruendePersoenlichErhoehterBetreuungsbedarf
    {
        get => GetEntryBeginBool("GruendePersoenlich.ErhoehterBetreuungsbedarf");
        set
        {
            if (value != GruendePersoenlichErhoehterBetreuungsbedarf)
                setWertEntry("GruendePersoenlich.ErhoehterBetreuungsbedarf", value ? "ja" : "nein");
        }
    }

    public bool GruendePersoenlichGestiegenerPflegebedarfKoerperlich
    {
        get => GetEntryBeginBool("GruendePersoenlich.GestiegenerPflegebedarfKoerperlich");
        set
        {
            if (value != GruendePersoenlichGestiegenerPflegebedarfKoerperlich)
                setWertEntry("GruendePersoenlich.GestiegenerPflegebedarfKoerperlich", value ? "ja" : "nein");
        }
    }

    public bool GruendePersoenlichGestiegenerPflegebedarfPsychisch
    {
        get => GetEntryBeginBool("GruendePersoenlich.GestiegenerPflegebedarfPsychisch");
        set
        {
            if (value != GruendePersoenlichGestiegenerPflegebedarfPsychisch)
                setWertEntry("GruendePersoenlich.GestiegenerPflegebedarfPsychisch", value ? "ja" : "nein");
        }
    }

    public bool GruendePersoenlichGestiegenerPflegebedarfSucht
    {
        get => GetEntryBeginBool("GruendePersoenlich.GestiegenerPflegebedarfSucht");
        set
        {
            if (value != GruendePersoenlichGestiegenerPflegebedarfSucht)
                setWertEntry("GruendePersoenlich.GestiegenerPflegebedarfSucht", value ? "ja" : "nein");
        }
    }

    public bool GruendePersoenlichVerwahrlosungsgefahr
    {
        get => GetEntryBeginBool("GruendePersoenlich.Verwahrlosungsgefahr");
        set
        {
            if (value != GruendePersoenlichVerwahrlosungsgefahr)
                setWertEntry("GruendePersoenlich.Verwahrlosungsgefahr", value ? "ja" : "nein");
        }
    }

    /// <summary>
    /// A free-text field inside a checkbox group: it stores text as given, and only an empty value
    /// goes through the clearing rule.
    /// </summary>
    public string GruendePersoenlichAnderePersoenlicheGruende
    {
        get => GetEntryBeginStr("GruendePersoenlich.AnderePersoenlicheGruende");
        set
        {
            if (value != GruendePersoenlichAnderePersoenlicheGruende)
                setWertEntry("GruendePersoenlich.AnderePersoenlicheGruende", value);
        }
    }

    // GruendeFamilieSozial
    public bool GruendeFamilieSozialKeineAngehoerigePflegeperson
    {
        // Same "ja"/"nein" mapping; a cleared value is only kept when an earlier stored row
        // exists.
        get => GetEntryBeginBool("GruendeFamilieSozial.KeineAngehoerigePflegeperson");
        set
        {
            if (value != GruendeFamilieSozialKeineAngehoerigePflegeperson)
                setWertEntry("GruendeFamilieSozial.KeineAngehoerigePflegeperson", value ? "ja" : "nein");
        }
    }

    public bool GruendeFamilieSozialFehlendeMahlzeiten
    {
        get => GetEntryBeginBool("GruendeFamilieSozial.FehlendeMahlzeiten");
        set
        {
            if (value != GruendeFamilieSozialFehlendeMahlzeiten)
                setWertEntry("GruendeFamilieSozial.FehlendeMahlzeiten", value ? "ja" : "nein");
        }
    }

    public bool GruendeFamilieSozialKeineBeaufsichtigung
    {
        get => GetEntryBeginBool("GruendeFamilieSozial.KeineBeaufsichtigung");
        set
        {
            if (value != GruendeFamilieSozialKeineBeaufsichtigung)
                setWertEntry("GruendeFamilieSozial.KeineBeaufsichtigung", value ? "ja" : "nein");
        }
    }

    public bool GruendeFamilieSozialKeineBetreuungsdienste
    {
        get => GetEntryBeginBool("GruendeFamilieSozial.KeineBetreuungsdienste");
        set
        {
            if (value != GruendeFamilieSozialKeineBetreuungsdienste)
                setWertEntry("GruendeFamilieSozial.KeineBetreuungsdienste", value ? "ja" : "nein");
        }
    }

    public bool GruendeFamilieSozialKeineHauskrankenpflege
    {
        get => GetEntryBeginBool("GruendeFamilieSozial.KeineHauskrankenpflege");
        set
        {
            if (value != GruendeFamilieSozialKeineHauskrankenpflege)
                setWertEntry("GruendeFamilieSozial.KeineHauskrankenpflege", value ? "ja" : "nein");
        }
    }

    public string GruendeFamilieSozialAndereSozialeGruende
    {
        get => GetEntryBeginStr("GruendeFamilieSozial.AndereSozialeGruende");
        set
        {
            if (value != GruendeFamilieSozialAndereSozialeGruende)
                setWertEntry("GruendeFamilieSozial.AndereSozialeGruende", value);
        }
    }

    // GruendeWohnSituation
    public bool GruendeWohnSituationHindernisseZugang
    {
        // Same pattern as the groups above.
        get => GetEntryBeginBool("GruendeWohnSituation.HindernisseZugang");
        set
        {
            if (value != GruendeWohnSituationHindernisseZugang)
                setWertEntry("GruendeWohnSituation.HindernisseZugang", value ? "ja" : "nein");
        }
    }

    public bool GruendeWohnSituationHindernisseWohnung
    {
        get => GetEntryBeginBool("GruendeWohnSituation.HindernisseWohnung");
        set
        {
            if (value != GruendeWohnSituationHindernisseWohnung)
                setWertEntry("GruendeWohnSituation.HindernisseWohnung", value ? "ja" : "nein");
        }
    }

    public bool GruendeWohnSituationBadWcNichtPflegegerecht
    {
        get => GetEntryBeginBool("GruendeWohnSituation.BadWcNichtPflegegerecht");
        set
        {
            if (value != GruendeWohnSituationBadWcNichtPflegegerecht)
                setWertEntry("GruendeWohnSituation.BadWcNichtPflegegerecht", value ? "ja" : "nein");
        }
    }

    public bool GruendeWohnSituationHeizungUnterstuetzungsbedarf
    {
        get => GetEntryBeginBool("GruendeWohnSituation.HeizungUnterstuetzungsbedarf");
        set
        {
            if (value != GruendeWohnSituationHeizungUnterstuetzungsbedarf)
                setWertEntry("GruendeWohnSituation.HeizungUnterstuetzungsbedarf", value ? "ja" : "nein");
        }
    }

    public string GruendeWohnSituationAndereErschwernisse
    {
        get => GetEntryBeginStr("GruendeWohnSituation.AndereErschwernisse");
        set
        {
            if (value != GruendeWohnSituationAndereErschwernisse)
                setWertEntry("GruendeWohnSituation.AndereErschwernisse", value);
        }
    }

    public bool GruendeWohnSituationKeineAngabe
    {
        // Stored like the other checkboxes; nothing here links it to the other fields of its
        // group.
        get => GetEntryBeginBool("GruendeWohnSituation.KeineAngabe");
        set
        {
            if (value != GruendeWohnSituationKeineAngabe)
                setWertEntry("GruendeWohnSituation.KeineAngabe", value ? "ja" : "nein");
        }
    }

    public string Sterbefall
    {
        // Reads through GetEntryEndStr, so only entries dated at _toDate are visible. The write
        // targets _toDate only if the name is in CtlNamesEntlassung; otherwise setWertEntry uses
        // _vonDate.
        get => GetEntryEndStr(nameof(Field.Sterbefall));
        set
        {
            if (value != Sterbefall)
                setWertEntry(nameof(Field.Sterbefall), value);
        }
    }

    public string EntlassungWohin
    {
        // Read at the end date; the same write rules apply as for Sterbefall.
        get => GetEntryEndStr("Entlassung.Wohin");
        set
        {
            if (value != EntlassungWohin)
                setWertEntry("Entlassung.Wohin", value);
        }
    }

    public string AbgangWohinSonstige
    {
        get => GetEntryEndStr("Abgang.WohinSonstige");
        set
        {
            if (value != AbgangWohinSonstige)
                setWertEntry("Abgang.WohinSonstige", value);
        }
    }

    public string EntlassungGrund
    {
        get => GetEntryEndStr("Entlassung.Grund");
        set
        {
            if (value != EntlassungGrund)
                setWertEntry("Entlassung.Grund", value);
        }
    }

    public string AbgangWohinAndererGrund
    {
        get => GetEntryEndStr("Abgang.AndererGrund");
        set
        {
            if (value != AbgangWohinAndererGrund)
                setWertEntry("Abgang.AndererGrund", value);
        }
    }

    /// <summary>
    /// An entity belongs to the model if the list holds that instance or any entry with the same
    /// Senior2Id, so a separate instance of a loaded row also counts.
    /// </summary>
    private bool checkIfInModel(TblSenior2 tbl)
    {
        if (_entries.Contains(tbl) || _entries.Any(x => x.Senior2Id == tbl.Senior2Id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a new DbEditContext on each call. Its delegates read the model's live state when
    /// invoked, not a snapshot. GetValueHash packs the senior id and every property into one tuple
    /// and hashes it, so a property left out of the tuple would not change the hash. String hash
    /// codes are randomized per process in .NET, so hash values are comparable only within one run.
    /// </summary>
    public DbEditContext DbEditContext()
    {
        return new DbEditContext
        {
            IsMyDbEntity = entity =>
            {
                // Only TblSenior2 entities can belong to this model; everything else is reported
                // as not its own.
                return entity switch
                {
                    TblSenior2 tblSenior2 => checkIfInModel(tblSenior2),
                    _ => false
                };
            },

            GetValueHash = () => (
                _seniorId,
                PflegegeldBezug,
                PflegegeldGesetzStufe,
                Wohnform,
                WohnformAndere,
                NachsorgeeinrichtungVorAufnahme,
                RehaVorAufnahme,
                KrankenhausVorAufnahme,
                HauptbetreuungspersonBeziehung,
                HauptbetreuungspersonWohnort,
                Finanzierung,
                Eigenleistung,
                AmbulanteDiensteHauskrankenpflege,
                AmbulanteDiensteTagesbetreuung,
                AmbulanteDiensteSozialpsychiatrie,
                AmbulanteDiensteSuchthilfe,
                AmbulanteDiensteBehindertenhilfe,
                AmbulanteDiensteWohnungslosenhilfe,
                AmbulanteDiensteMobilerHilfsdienst,
                AmbulanteDiensteMahlzeitendienst,
                AmbulanteDiensteTherapeutischeDienste,
                AmbulanteDienstePrivatBezahltePflege,
                AmbulanteDienstePrivatBezahltePflegeStunden,
                GruendePersoenlichEigenerWunsch,
                GruendePersoenlichAusfallHauptbetreuungsperson,
                GruendePersoenlichErhoehterBetreuungsbedarf,
                GruendePersoenlichGestiegenerPflegebedarfKoerperlich,
                GruendePersoenlichGestiegenerPflegebedarfPsychisch,
                GruendePersoenlichGestiegenerPflegebedarfSucht,
                GruendePersoenlichVerwahrlosungsgefahr,
                GruendePersoenlichAnderePersoenlicheGruende,
                GruendeFamilieSozialKeineAngehoerigePflegeperson,
                GruendeFamilieSozialFehlendeMahlzeiten,
                GruendeFamilieSozialKeineBeaufsichtigung,
                GruendeFamilieSozialKeineBetreuungsdienste,
                GruendeFamilieSozialKeineHauskrankenpflege,
                GruendeFamilieSozialAndereSozialeGruende,
                GruendeWohnSituationHindernisseZugang,
                GruendeWohnSituationHindernisseWohnung,
                GruendeWohnSituationBadWcNichtPflegegerecht,
                GruendeWohnSituationHeizungUnterstuetzungsbedarf,
                GruendeWohnSituationAndereErschwernisse,
                GruendeWohnSituationKeineAngabe,
                Sterbefall,
                EntlassungWohin,
                AbgangWohinSonstige,
                EntlassungGrund,
                AbgangWohinAndererGrund

            ).GetHashCode()
        };
    }

    /// <summary>
    /// Unsubscribes from EntityChanged. Without this call, the context keeps calling the handler
    /// and holding this model.
    /// </summary>
    public void Dispose()
    {
        _uow.Context.EntityChanged -= ContextOnEntityChanged;
    }
}
