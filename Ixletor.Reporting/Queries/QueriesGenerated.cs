// Generated once with protoc (Grpc.Tools 2.85.0) from Queries/queries.proto: only the messages the first commit lacks.
// QueriesReflection.cs (first commit) owns the descriptor; MessageTypes[i] indices follow the message order in the proto.
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Ixletor.Reporting.Queries {

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class ReportQueryContainer : pb::IMessage<ReportQueryContainer>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<ReportQueryContainer> _parser = new pb::MessageParser<ReportQueryContainer>(() => new ReportQueryContainer());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ReportQueryContainer> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReportQueryContainer() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReportQueryContainer(ReportQueryContainer other) : this() {
      switch (other.QueryCase) {
        case QueryOneofCase.RptBezugspersonAdressliste:
          RptBezugspersonAdressliste = other.RptBezugspersonAdressliste.Clone();
          break;
        case QueryOneofCase.RptBezugspersonAdressliste2:
          RptBezugspersonAdressliste2 = other.RptBezugspersonAdressliste2.Clone();
          break;
        case QueryOneofCase.RptBezugspersonSenior:
          RptBezugspersonSenior = other.RptBezugspersonSenior.Clone();
          break;
        case QueryOneofCase.RptBezugspersonKontaktliste:
          RptBezugspersonKontaktliste = other.RptBezugspersonKontaktliste.Clone();
          break;
        case QueryOneofCase.RptSeniorListe:
          RptSeniorListe = other.RptSeniorListe.Clone();
          break;
        case QueryOneofCase.RptSeniorGeburtstag:
          RptSeniorGeburtstag = other.RptSeniorGeburtstag.Clone();
          break;
        case QueryOneofCase.RptSeniorAlterGruppe:
          RptSeniorAlterGruppe = other.RptSeniorAlterGruppe.Clone();
          break;
        case QueryOneofCase.RptSeniorVersicherungListe:
          RptSeniorVersicherungListe = other.RptSeniorVersicherungListe.Clone();
          break;
        case QueryOneofCase.RptSeniorVersicherung:
          RptSeniorVersicherung = other.RptSeniorVersicherung.Clone();
          break;
        case QueryOneofCase.RptSeniorHilfsmittelListe:
          RptSeniorHilfsmittelListe = other.RptSeniorHilfsmittelListe.Clone();
          break;
        case QueryOneofCase.RptVerlegung:
          RptVerlegung = other.RptVerlegung.Clone();
          break;
        case QueryOneofCase.RptBelegungStatistik:
          RptBelegungStatistik = other.RptBelegungStatistik.Clone();
          break;
        case QueryOneofCase.RptBelegungTag:
          RptBelegungTag = other.RptBelegungTag.Clone();
          break;
        case QueryOneofCase.RptBelegungZuAbgang:
          RptBelegungZuAbgang = other.RptBelegungZuAbgang.Clone();
          break;
        case QueryOneofCase.RptBelegungListe:
          RptBelegungListe = other.RptBelegungListe.Clone();
          break;
        case QueryOneofCase.RptBelegungStation:
          RptBelegungStation = other.RptBelegungStation.Clone();
          break;
        case QueryOneofCase.RptBelegungPflegestufe:
          RptBelegungPflegestufe = other.RptBelegungPflegestufe.Clone();
          break;
        case QueryOneofCase.RptBelegungPflegestufeWechsel:
          RptBelegungPflegestufeWechsel = other.RptBelegungPflegestufeWechsel.Clone();
          break;
        case QueryOneofCase.RptBelegungStationZeitraum:
          RptBelegungStationZeitraum = other.RptBelegungStationZeitraum.Clone();
          break;
        case QueryOneofCase.RptBelegungAbwesenheit:
          RptBelegungAbwesenheit = other.RptBelegungAbwesenheit.Clone();
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReportQueryContainer Clone() {
      return new ReportQueryContainer(this);
    }

    /// <summary>Field number for the "rpt_bezugsperson_adressliste" field.</summary>
    public const int RptBezugspersonAdresslisteFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBezugspersonAdresslisteQuery RptBezugspersonAdressliste {
      get { return queryCase_ == QueryOneofCase.RptBezugspersonAdressliste ? (global::Ixletor.Reporting.Queries.RptBezugspersonAdresslisteQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBezugspersonAdressliste;
      }
    }

    /// <summary>Field number for the "rpt_bezugsperson_adressliste2" field.</summary>
    public const int RptBezugspersonAdressliste2FieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBezugspersonAdressliste2Query RptBezugspersonAdressliste2 {
      get { return queryCase_ == QueryOneofCase.RptBezugspersonAdressliste2 ? (global::Ixletor.Reporting.Queries.RptBezugspersonAdressliste2Query) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBezugspersonAdressliste2;
      }
    }

    /// <summary>Field number for the "rpt_bezugsperson_senior" field.</summary>
    public const int RptBezugspersonSeniorFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBezugspersonSeniorQuery RptBezugspersonSenior {
      get { return queryCase_ == QueryOneofCase.RptBezugspersonSenior ? (global::Ixletor.Reporting.Queries.RptBezugspersonSeniorQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBezugspersonSenior;
      }
    }

    /// <summary>Field number for the "rpt_bezugsperson_kontaktliste" field.</summary>
    public const int RptBezugspersonKontaktlisteFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBezugspersonKontaktlisteQuery RptBezugspersonKontaktliste {
      get { return queryCase_ == QueryOneofCase.RptBezugspersonKontaktliste ? (global::Ixletor.Reporting.Queries.RptBezugspersonKontaktlisteQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBezugspersonKontaktliste;
      }
    }

    /// <summary>Field number for the "rpt_senior_liste" field.</summary>
    public const int RptSeniorListeFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptSeniorListeQuery RptSeniorListe {
      get { return queryCase_ == QueryOneofCase.RptSeniorListe ? (global::Ixletor.Reporting.Queries.RptSeniorListeQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptSeniorListe;
      }
    }

    /// <summary>Field number for the "rpt_senior_geburtstag" field.</summary>
    public const int RptSeniorGeburtstagFieldNumber = 6;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptSeniorGeburtstagQuery RptSeniorGeburtstag {
      get { return queryCase_ == QueryOneofCase.RptSeniorGeburtstag ? (global::Ixletor.Reporting.Queries.RptSeniorGeburtstagQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptSeniorGeburtstag;
      }
    }

    /// <summary>Field number for the "rpt_senior_alter_gruppe" field.</summary>
    public const int RptSeniorAlterGruppeFieldNumber = 7;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptSeniorAlterGruppeQuery RptSeniorAlterGruppe {
      get { return queryCase_ == QueryOneofCase.RptSeniorAlterGruppe ? (global::Ixletor.Reporting.Queries.RptSeniorAlterGruppeQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptSeniorAlterGruppe;
      }
    }

    /// <summary>Field number for the "rpt_senior_versicherung_liste" field.</summary>
    public const int RptSeniorVersicherungListeFieldNumber = 8;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptSeniorVersicherungListeQuery RptSeniorVersicherungListe {
      get { return queryCase_ == QueryOneofCase.RptSeniorVersicherungListe ? (global::Ixletor.Reporting.Queries.RptSeniorVersicherungListeQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptSeniorVersicherungListe;
      }
    }

    /// <summary>Field number for the "rpt_senior_versicherung" field.</summary>
    public const int RptSeniorVersicherungFieldNumber = 9;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptSeniorVersicherungQuery RptSeniorVersicherung {
      get { return queryCase_ == QueryOneofCase.RptSeniorVersicherung ? (global::Ixletor.Reporting.Queries.RptSeniorVersicherungQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptSeniorVersicherung;
      }
    }

    /// <summary>Field number for the "rpt_senior_hilfsmittel_liste" field.</summary>
    public const int RptSeniorHilfsmittelListeFieldNumber = 10;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptSeniorHilfsmittelListeQuery RptSeniorHilfsmittelListe {
      get { return queryCase_ == QueryOneofCase.RptSeniorHilfsmittelListe ? (global::Ixletor.Reporting.Queries.RptSeniorHilfsmittelListeQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptSeniorHilfsmittelListe;
      }
    }

    /// <summary>Field number for the "rpt_verlegung" field.</summary>
    public const int RptVerlegungFieldNumber = 11;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptVerlegungQuery RptVerlegung {
      get { return queryCase_ == QueryOneofCase.RptVerlegung ? (global::Ixletor.Reporting.Queries.RptVerlegungQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptVerlegung;
      }
    }

    /// <summary>Field number for the "rpt_belegung_statistik" field.</summary>
    public const int RptBelegungStatistikFieldNumber = 12;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBelegungStatistikQuery RptBelegungStatistik {
      get { return queryCase_ == QueryOneofCase.RptBelegungStatistik ? (global::Ixletor.Reporting.Queries.RptBelegungStatistikQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBelegungStatistik;
      }
    }

    /// <summary>Field number for the "rpt_belegung_tag" field.</summary>
    public const int RptBelegungTagFieldNumber = 13;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBelegungTagQuery RptBelegungTag {
      get { return queryCase_ == QueryOneofCase.RptBelegungTag ? (global::Ixletor.Reporting.Queries.RptBelegungTagQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBelegungTag;
      }
    }

    /// <summary>Field number for the "rpt_belegung_zu_abgang" field.</summary>
    public const int RptBelegungZuAbgangFieldNumber = 14;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBelegungZuAbgangQuery RptBelegungZuAbgang {
      get { return queryCase_ == QueryOneofCase.RptBelegungZuAbgang ? (global::Ixletor.Reporting.Queries.RptBelegungZuAbgangQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBelegungZuAbgang;
      }
    }

    /// <summary>Field number for the "rpt_belegung_liste" field.</summary>
    public const int RptBelegungListeFieldNumber = 15;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBelegungListeQuery RptBelegungListe {
      get { return queryCase_ == QueryOneofCase.RptBelegungListe ? (global::Ixletor.Reporting.Queries.RptBelegungListeQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBelegungListe;
      }
    }

    /// <summary>Field number for the "rpt_belegung_station" field.</summary>
    public const int RptBelegungStationFieldNumber = 16;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBelegungStationQuery RptBelegungStation {
      get { return queryCase_ == QueryOneofCase.RptBelegungStation ? (global::Ixletor.Reporting.Queries.RptBelegungStationQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBelegungStation;
      }
    }

    /// <summary>Field number for the "rpt_belegung_pflegestufe" field.</summary>
    public const int RptBelegungPflegestufeFieldNumber = 17;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBelegungPflegestufeQuery RptBelegungPflegestufe {
      get { return queryCase_ == QueryOneofCase.RptBelegungPflegestufe ? (global::Ixletor.Reporting.Queries.RptBelegungPflegestufeQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBelegungPflegestufe;
      }
    }

    /// <summary>Field number for the "rpt_belegung_pflegestufe_wechsel" field.</summary>
    public const int RptBelegungPflegestufeWechselFieldNumber = 18;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBelegungPflegestufeWechselQuery RptBelegungPflegestufeWechsel {
      get { return queryCase_ == QueryOneofCase.RptBelegungPflegestufeWechsel ? (global::Ixletor.Reporting.Queries.RptBelegungPflegestufeWechselQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBelegungPflegestufeWechsel;
      }
    }

    /// <summary>Field number for the "rpt_belegung_station_zeitraum" field.</summary>
    public const int RptBelegungStationZeitraumFieldNumber = 19;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBelegungStationZeitraumQuery RptBelegungStationZeitraum {
      get { return queryCase_ == QueryOneofCase.RptBelegungStationZeitraum ? (global::Ixletor.Reporting.Queries.RptBelegungStationZeitraumQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBelegungStationZeitraum;
      }
    }

    /// <summary>Field number for the "rpt_belegung_abwesenheit" field.</summary>
    public const int RptBelegungAbwesenheitFieldNumber = 20;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Reporting.Queries.RptBelegungAbwesenheitQuery RptBelegungAbwesenheit {
      get { return queryCase_ == QueryOneofCase.RptBelegungAbwesenheit ? (global::Ixletor.Reporting.Queries.RptBelegungAbwesenheitQuery) query_ : null; }
      set {
        query_ = value;
        queryCase_ = value == null ? QueryOneofCase.None : QueryOneofCase.RptBelegungAbwesenheit;
      }
    }

    private object query_;
    /// <summary>Enum of possible cases for the "query" oneof.</summary>
    public enum QueryOneofCase {
      None = 0,
      RptBezugspersonAdressliste = 1,
      RptBezugspersonAdressliste2 = 2,
      RptBezugspersonSenior = 3,
      RptBezugspersonKontaktliste = 4,
      RptSeniorListe = 5,
      RptSeniorGeburtstag = 6,
      RptSeniorAlterGruppe = 7,
      RptSeniorVersicherungListe = 8,
      RptSeniorVersicherung = 9,
      RptSeniorHilfsmittelListe = 10,
      RptVerlegung = 11,
      RptBelegungStatistik = 12,
      RptBelegungTag = 13,
      RptBelegungZuAbgang = 14,
      RptBelegungListe = 15,
      RptBelegungStation = 16,
      RptBelegungPflegestufe = 17,
      RptBelegungPflegestufeWechsel = 18,
      RptBelegungStationZeitraum = 19,
      RptBelegungAbwesenheit = 20,
    }
    private QueryOneofCase queryCase_ = QueryOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public QueryOneofCase QueryCase {
      get { return queryCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearQuery() {
      queryCase_ = QueryOneofCase.None;
      query_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ReportQueryContainer);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ReportQueryContainer other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(RptBezugspersonAdressliste, other.RptBezugspersonAdressliste)) return false;
      if (!object.Equals(RptBezugspersonAdressliste2, other.RptBezugspersonAdressliste2)) return false;
      if (!object.Equals(RptBezugspersonSenior, other.RptBezugspersonSenior)) return false;
      if (!object.Equals(RptBezugspersonKontaktliste, other.RptBezugspersonKontaktliste)) return false;
      if (!object.Equals(RptSeniorListe, other.RptSeniorListe)) return false;
      if (!object.Equals(RptSeniorGeburtstag, other.RptSeniorGeburtstag)) return false;
      if (!object.Equals(RptSeniorAlterGruppe, other.RptSeniorAlterGruppe)) return false;
      if (!object.Equals(RptSeniorVersicherungListe, other.RptSeniorVersicherungListe)) return false;
      if (!object.Equals(RptSeniorVersicherung, other.RptSeniorVersicherung)) return false;
      if (!object.Equals(RptSeniorHilfsmittelListe, other.RptSeniorHilfsmittelListe)) return false;
      if (!object.Equals(RptVerlegung, other.RptVerlegung)) return false;
      if (!object.Equals(RptBelegungStatistik, other.RptBelegungStatistik)) return false;
      if (!object.Equals(RptBelegungTag, other.RptBelegungTag)) return false;
      if (!object.Equals(RptBelegungZuAbgang, other.RptBelegungZuAbgang)) return false;
      if (!object.Equals(RptBelegungListe, other.RptBelegungListe)) return false;
      if (!object.Equals(RptBelegungStation, other.RptBelegungStation)) return false;
      if (!object.Equals(RptBelegungPflegestufe, other.RptBelegungPflegestufe)) return false;
      if (!object.Equals(RptBelegungPflegestufeWechsel, other.RptBelegungPflegestufeWechsel)) return false;
      if (!object.Equals(RptBelegungStationZeitraum, other.RptBelegungStationZeitraum)) return false;
      if (!object.Equals(RptBelegungAbwesenheit, other.RptBelegungAbwesenheit)) return false;
      if (QueryCase != other.QueryCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste) hash ^= RptBezugspersonAdressliste.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste2) hash ^= RptBezugspersonAdressliste2.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBezugspersonSenior) hash ^= RptBezugspersonSenior.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBezugspersonKontaktliste) hash ^= RptBezugspersonKontaktliste.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptSeniorListe) hash ^= RptSeniorListe.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptSeniorGeburtstag) hash ^= RptSeniorGeburtstag.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptSeniorAlterGruppe) hash ^= RptSeniorAlterGruppe.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptSeniorVersicherungListe) hash ^= RptSeniorVersicherungListe.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptSeniorVersicherung) hash ^= RptSeniorVersicherung.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptSeniorHilfsmittelListe) hash ^= RptSeniorHilfsmittelListe.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptVerlegung) hash ^= RptVerlegung.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBelegungStatistik) hash ^= RptBelegungStatistik.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBelegungTag) hash ^= RptBelegungTag.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBelegungZuAbgang) hash ^= RptBelegungZuAbgang.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBelegungListe) hash ^= RptBelegungListe.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBelegungStation) hash ^= RptBelegungStation.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBelegungPflegestufe) hash ^= RptBelegungPflegestufe.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBelegungPflegestufeWechsel) hash ^= RptBelegungPflegestufeWechsel.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBelegungStationZeitraum) hash ^= RptBelegungStationZeitraum.GetHashCode();
      if (queryCase_ == QueryOneofCase.RptBelegungAbwesenheit) hash ^= RptBelegungAbwesenheit.GetHashCode();
      hash ^= (int) queryCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste) {
        output.WriteRawTag(10);
        output.WriteMessage(RptBezugspersonAdressliste);
      }
      if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste2) {
        output.WriteRawTag(18);
        output.WriteMessage(RptBezugspersonAdressliste2);
      }
      if (queryCase_ == QueryOneofCase.RptBezugspersonSenior) {
        output.WriteRawTag(26);
        output.WriteMessage(RptBezugspersonSenior);
      }
      if (queryCase_ == QueryOneofCase.RptBezugspersonKontaktliste) {
        output.WriteRawTag(34);
        output.WriteMessage(RptBezugspersonKontaktliste);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorListe) {
        output.WriteRawTag(42);
        output.WriteMessage(RptSeniorListe);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorGeburtstag) {
        output.WriteRawTag(50);
        output.WriteMessage(RptSeniorGeburtstag);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorAlterGruppe) {
        output.WriteRawTag(58);
        output.WriteMessage(RptSeniorAlterGruppe);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorVersicherungListe) {
        output.WriteRawTag(66);
        output.WriteMessage(RptSeniorVersicherungListe);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorVersicherung) {
        output.WriteRawTag(74);
        output.WriteMessage(RptSeniorVersicherung);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorHilfsmittelListe) {
        output.WriteRawTag(82);
        output.WriteMessage(RptSeniorHilfsmittelListe);
      }
      if (queryCase_ == QueryOneofCase.RptVerlegung) {
        output.WriteRawTag(90);
        output.WriteMessage(RptVerlegung);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungStatistik) {
        output.WriteRawTag(98);
        output.WriteMessage(RptBelegungStatistik);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungTag) {
        output.WriteRawTag(106);
        output.WriteMessage(RptBelegungTag);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungZuAbgang) {
        output.WriteRawTag(114);
        output.WriteMessage(RptBelegungZuAbgang);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungListe) {
        output.WriteRawTag(122);
        output.WriteMessage(RptBelegungListe);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungStation) {
        output.WriteRawTag(130, 1);
        output.WriteMessage(RptBelegungStation);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungPflegestufe) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(RptBelegungPflegestufe);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungPflegestufeWechsel) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(RptBelegungPflegestufeWechsel);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungStationZeitraum) {
        output.WriteRawTag(154, 1);
        output.WriteMessage(RptBelegungStationZeitraum);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungAbwesenheit) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(RptBelegungAbwesenheit);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste) {
        output.WriteRawTag(10);
        output.WriteMessage(RptBezugspersonAdressliste);
      }
      if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste2) {
        output.WriteRawTag(18);
        output.WriteMessage(RptBezugspersonAdressliste2);
      }
      if (queryCase_ == QueryOneofCase.RptBezugspersonSenior) {
        output.WriteRawTag(26);
        output.WriteMessage(RptBezugspersonSenior);
      }
      if (queryCase_ == QueryOneofCase.RptBezugspersonKontaktliste) {
        output.WriteRawTag(34);
        output.WriteMessage(RptBezugspersonKontaktliste);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorListe) {
        output.WriteRawTag(42);
        output.WriteMessage(RptSeniorListe);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorGeburtstag) {
        output.WriteRawTag(50);
        output.WriteMessage(RptSeniorGeburtstag);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorAlterGruppe) {
        output.WriteRawTag(58);
        output.WriteMessage(RptSeniorAlterGruppe);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorVersicherungListe) {
        output.WriteRawTag(66);
        output.WriteMessage(RptSeniorVersicherungListe);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorVersicherung) {
        output.WriteRawTag(74);
        output.WriteMessage(RptSeniorVersicherung);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorHilfsmittelListe) {
        output.WriteRawTag(82);
        output.WriteMessage(RptSeniorHilfsmittelListe);
      }
      if (queryCase_ == QueryOneofCase.RptVerlegung) {
        output.WriteRawTag(90);
        output.WriteMessage(RptVerlegung);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungStatistik) {
        output.WriteRawTag(98);
        output.WriteMessage(RptBelegungStatistik);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungTag) {
        output.WriteRawTag(106);
        output.WriteMessage(RptBelegungTag);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungZuAbgang) {
        output.WriteRawTag(114);
        output.WriteMessage(RptBelegungZuAbgang);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungListe) {
        output.WriteRawTag(122);
        output.WriteMessage(RptBelegungListe);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungStation) {
        output.WriteRawTag(130, 1);
        output.WriteMessage(RptBelegungStation);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungPflegestufe) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(RptBelegungPflegestufe);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungPflegestufeWechsel) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(RptBelegungPflegestufeWechsel);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungStationZeitraum) {
        output.WriteRawTag(154, 1);
        output.WriteMessage(RptBelegungStationZeitraum);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungAbwesenheit) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(RptBelegungAbwesenheit);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptBezugspersonAdressliste);
      }
      if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste2) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptBezugspersonAdressliste2);
      }
      if (queryCase_ == QueryOneofCase.RptBezugspersonSenior) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptBezugspersonSenior);
      }
      if (queryCase_ == QueryOneofCase.RptBezugspersonKontaktliste) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptBezugspersonKontaktliste);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorListe) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptSeniorListe);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorGeburtstag) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptSeniorGeburtstag);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorAlterGruppe) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptSeniorAlterGruppe);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorVersicherungListe) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptSeniorVersicherungListe);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorVersicherung) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptSeniorVersicherung);
      }
      if (queryCase_ == QueryOneofCase.RptSeniorHilfsmittelListe) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptSeniorHilfsmittelListe);
      }
      if (queryCase_ == QueryOneofCase.RptVerlegung) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptVerlegung);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungStatistik) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptBelegungStatistik);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungTag) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptBelegungTag);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungZuAbgang) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptBelegungZuAbgang);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungListe) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RptBelegungListe);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungStation) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RptBelegungStation);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungPflegestufe) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RptBelegungPflegestufe);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungPflegestufeWechsel) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RptBelegungPflegestufeWechsel);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungStationZeitraum) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RptBelegungStationZeitraum);
      }
      if (queryCase_ == QueryOneofCase.RptBelegungAbwesenheit) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RptBelegungAbwesenheit);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ReportQueryContainer other) {
      if (other == null) {
        return;
      }
      switch (other.QueryCase) {
        case QueryOneofCase.RptBezugspersonAdressliste:
          if (RptBezugspersonAdressliste == null) {
            RptBezugspersonAdressliste = new global::Ixletor.Reporting.Queries.RptBezugspersonAdresslisteQuery();
          }
          RptBezugspersonAdressliste.MergeFrom(other.RptBezugspersonAdressliste);
          break;
        case QueryOneofCase.RptBezugspersonAdressliste2:
          if (RptBezugspersonAdressliste2 == null) {
            RptBezugspersonAdressliste2 = new global::Ixletor.Reporting.Queries.RptBezugspersonAdressliste2Query();
          }
          RptBezugspersonAdressliste2.MergeFrom(other.RptBezugspersonAdressliste2);
          break;
        case QueryOneofCase.RptBezugspersonSenior:
          if (RptBezugspersonSenior == null) {
            RptBezugspersonSenior = new global::Ixletor.Reporting.Queries.RptBezugspersonSeniorQuery();
          }
          RptBezugspersonSenior.MergeFrom(other.RptBezugspersonSenior);
          break;
        case QueryOneofCase.RptBezugspersonKontaktliste:
          if (RptBezugspersonKontaktliste == null) {
            RptBezugspersonKontaktliste = new global::Ixletor.Reporting.Queries.RptBezugspersonKontaktlisteQuery();
          }
          RptBezugspersonKontaktliste.MergeFrom(other.RptBezugspersonKontaktliste);
          break;
        case QueryOneofCase.RptSeniorListe:
          if (RptSeniorListe == null) {
            RptSeniorListe = new global::Ixletor.Reporting.Queries.RptSeniorListeQuery();
          }
          RptSeniorListe.MergeFrom(other.RptSeniorListe);
          break;
        case QueryOneofCase.RptSeniorGeburtstag:
          if (RptSeniorGeburtstag == null) {
            RptSeniorGeburtstag = new global::Ixletor.Reporting.Queries.RptSeniorGeburtstagQuery();
          }
          RptSeniorGeburtstag.MergeFrom(other.RptSeniorGeburtstag);
          break;
        case QueryOneofCase.RptSeniorAlterGruppe:
          if (RptSeniorAlterGruppe == null) {
            RptSeniorAlterGruppe = new global::Ixletor.Reporting.Queries.RptSeniorAlterGruppeQuery();
          }
          RptSeniorAlterGruppe.MergeFrom(other.RptSeniorAlterGruppe);
          break;
        case QueryOneofCase.RptSeniorVersicherungListe:
          if (RptSeniorVersicherungListe == null) {
            RptSeniorVersicherungListe = new global::Ixletor.Reporting.Queries.RptSeniorVersicherungListeQuery();
          }
          RptSeniorVersicherungListe.MergeFrom(other.RptSeniorVersicherungListe);
          break;
        case QueryOneofCase.RptSeniorVersicherung:
          if (RptSeniorVersicherung == null) {
            RptSeniorVersicherung = new global::Ixletor.Reporting.Queries.RptSeniorVersicherungQuery();
          }
          RptSeniorVersicherung.MergeFrom(other.RptSeniorVersicherung);
          break;
        case QueryOneofCase.RptSeniorHilfsmittelListe:
          if (RptSeniorHilfsmittelListe == null) {
            RptSeniorHilfsmittelListe = new global::Ixletor.Reporting.Queries.RptSeniorHilfsmittelListeQuery();
          }
          RptSeniorHilfsmittelListe.MergeFrom(other.RptSeniorHilfsmittelListe);
          break;
        case QueryOneofCase.RptVerlegung:
          if (RptVerlegung == null) {
            RptVerlegung = new global::Ixletor.Reporting.Queries.RptVerlegungQuery();
          }
          RptVerlegung.MergeFrom(other.RptVerlegung);
          break;
        case QueryOneofCase.RptBelegungStatistik:
          if (RptBelegungStatistik == null) {
            RptBelegungStatistik = new global::Ixletor.Reporting.Queries.RptBelegungStatistikQuery();
          }
          RptBelegungStatistik.MergeFrom(other.RptBelegungStatistik);
          break;
        case QueryOneofCase.RptBelegungTag:
          if (RptBelegungTag == null) {
            RptBelegungTag = new global::Ixletor.Reporting.Queries.RptBelegungTagQuery();
          }
          RptBelegungTag.MergeFrom(other.RptBelegungTag);
          break;
        case QueryOneofCase.RptBelegungZuAbgang:
          if (RptBelegungZuAbgang == null) {
            RptBelegungZuAbgang = new global::Ixletor.Reporting.Queries.RptBelegungZuAbgangQuery();
          }
          RptBelegungZuAbgang.MergeFrom(other.RptBelegungZuAbgang);
          break;
        case QueryOneofCase.RptBelegungListe:
          if (RptBelegungListe == null) {
            RptBelegungListe = new global::Ixletor.Reporting.Queries.RptBelegungListeQuery();
          }
          RptBelegungListe.MergeFrom(other.RptBelegungListe);
          break;
        case QueryOneofCase.RptBelegungStation:
          if (RptBelegungStation == null) {
            RptBelegungStation = new global::Ixletor.Reporting.Queries.RptBelegungStationQuery();
          }
          RptBelegungStation.MergeFrom(other.RptBelegungStation);
          break;
        case QueryOneofCase.RptBelegungPflegestufe:
          if (RptBelegungPflegestufe == null) {
            RptBelegungPflegestufe = new global::Ixletor.Reporting.Queries.RptBelegungPflegestufeQuery();
          }
          RptBelegungPflegestufe.MergeFrom(other.RptBelegungPflegestufe);
          break;
        case QueryOneofCase.RptBelegungPflegestufeWechsel:
          if (RptBelegungPflegestufeWechsel == null) {
            RptBelegungPflegestufeWechsel = new global::Ixletor.Reporting.Queries.RptBelegungPflegestufeWechselQuery();
          }
          RptBelegungPflegestufeWechsel.MergeFrom(other.RptBelegungPflegestufeWechsel);
          break;
        case QueryOneofCase.RptBelegungStationZeitraum:
          if (RptBelegungStationZeitraum == null) {
            RptBelegungStationZeitraum = new global::Ixletor.Reporting.Queries.RptBelegungStationZeitraumQuery();
          }
          RptBelegungStationZeitraum.MergeFrom(other.RptBelegungStationZeitraum);
          break;
        case QueryOneofCase.RptBelegungAbwesenheit:
          if (RptBelegungAbwesenheit == null) {
            RptBelegungAbwesenheit = new global::Ixletor.Reporting.Queries.RptBelegungAbwesenheitQuery();
          }
          RptBelegungAbwesenheit.MergeFrom(other.RptBelegungAbwesenheit);
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            global::Ixletor.Reporting.Queries.RptBezugspersonAdresslisteQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBezugspersonAdresslisteQuery();
            if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste) {
              subBuilder.MergeFrom(RptBezugspersonAdressliste);
            }
            input.ReadMessage(subBuilder);
            RptBezugspersonAdressliste = subBuilder;
            break;
          }
          case 18: {
            global::Ixletor.Reporting.Queries.RptBezugspersonAdressliste2Query subBuilder = new global::Ixletor.Reporting.Queries.RptBezugspersonAdressliste2Query();
            if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste2) {
              subBuilder.MergeFrom(RptBezugspersonAdressliste2);
            }
            input.ReadMessage(subBuilder);
            RptBezugspersonAdressliste2 = subBuilder;
            break;
          }
          case 26: {
            global::Ixletor.Reporting.Queries.RptBezugspersonSeniorQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBezugspersonSeniorQuery();
            if (queryCase_ == QueryOneofCase.RptBezugspersonSenior) {
              subBuilder.MergeFrom(RptBezugspersonSenior);
            }
            input.ReadMessage(subBuilder);
            RptBezugspersonSenior = subBuilder;
            break;
          }
          case 34: {
            global::Ixletor.Reporting.Queries.RptBezugspersonKontaktlisteQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBezugspersonKontaktlisteQuery();
            if (queryCase_ == QueryOneofCase.RptBezugspersonKontaktliste) {
              subBuilder.MergeFrom(RptBezugspersonKontaktliste);
            }
            input.ReadMessage(subBuilder);
            RptBezugspersonKontaktliste = subBuilder;
            break;
          }
          case 42: {
            global::Ixletor.Reporting.Queries.RptSeniorListeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorListeQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorListe) {
              subBuilder.MergeFrom(RptSeniorListe);
            }
            input.ReadMessage(subBuilder);
            RptSeniorListe = subBuilder;
            break;
          }
          case 50: {
            global::Ixletor.Reporting.Queries.RptSeniorGeburtstagQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorGeburtstagQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorGeburtstag) {
              subBuilder.MergeFrom(RptSeniorGeburtstag);
            }
            input.ReadMessage(subBuilder);
            RptSeniorGeburtstag = subBuilder;
            break;
          }
          case 58: {
            global::Ixletor.Reporting.Queries.RptSeniorAlterGruppeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorAlterGruppeQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorAlterGruppe) {
              subBuilder.MergeFrom(RptSeniorAlterGruppe);
            }
            input.ReadMessage(subBuilder);
            RptSeniorAlterGruppe = subBuilder;
            break;
          }
          case 66: {
            global::Ixletor.Reporting.Queries.RptSeniorVersicherungListeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorVersicherungListeQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorVersicherungListe) {
              subBuilder.MergeFrom(RptSeniorVersicherungListe);
            }
            input.ReadMessage(subBuilder);
            RptSeniorVersicherungListe = subBuilder;
            break;
          }
          case 74: {
            global::Ixletor.Reporting.Queries.RptSeniorVersicherungQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorVersicherungQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorVersicherung) {
              subBuilder.MergeFrom(RptSeniorVersicherung);
            }
            input.ReadMessage(subBuilder);
            RptSeniorVersicherung = subBuilder;
            break;
          }
          case 82: {
            global::Ixletor.Reporting.Queries.RptSeniorHilfsmittelListeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorHilfsmittelListeQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorHilfsmittelListe) {
              subBuilder.MergeFrom(RptSeniorHilfsmittelListe);
            }
            input.ReadMessage(subBuilder);
            RptSeniorHilfsmittelListe = subBuilder;
            break;
          }
          case 90: {
            global::Ixletor.Reporting.Queries.RptVerlegungQuery subBuilder = new global::Ixletor.Reporting.Queries.RptVerlegungQuery();
            if (queryCase_ == QueryOneofCase.RptVerlegung) {
              subBuilder.MergeFrom(RptVerlegung);
            }
            input.ReadMessage(subBuilder);
            RptVerlegung = subBuilder;
            break;
          }
          case 98: {
            global::Ixletor.Reporting.Queries.RptBelegungStatistikQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungStatistikQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungStatistik) {
              subBuilder.MergeFrom(RptBelegungStatistik);
            }
            input.ReadMessage(subBuilder);
            RptBelegungStatistik = subBuilder;
            break;
          }
          case 106: {
            global::Ixletor.Reporting.Queries.RptBelegungTagQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungTagQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungTag) {
              subBuilder.MergeFrom(RptBelegungTag);
            }
            input.ReadMessage(subBuilder);
            RptBelegungTag = subBuilder;
            break;
          }
          case 114: {
            global::Ixletor.Reporting.Queries.RptBelegungZuAbgangQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungZuAbgangQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungZuAbgang) {
              subBuilder.MergeFrom(RptBelegungZuAbgang);
            }
            input.ReadMessage(subBuilder);
            RptBelegungZuAbgang = subBuilder;
            break;
          }
          case 122: {
            global::Ixletor.Reporting.Queries.RptBelegungListeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungListeQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungListe) {
              subBuilder.MergeFrom(RptBelegungListe);
            }
            input.ReadMessage(subBuilder);
            RptBelegungListe = subBuilder;
            break;
          }
          case 130: {
            global::Ixletor.Reporting.Queries.RptBelegungStationQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungStationQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungStation) {
              subBuilder.MergeFrom(RptBelegungStation);
            }
            input.ReadMessage(subBuilder);
            RptBelegungStation = subBuilder;
            break;
          }
          case 138: {
            global::Ixletor.Reporting.Queries.RptBelegungPflegestufeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungPflegestufeQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungPflegestufe) {
              subBuilder.MergeFrom(RptBelegungPflegestufe);
            }
            input.ReadMessage(subBuilder);
            RptBelegungPflegestufe = subBuilder;
            break;
          }
          case 146: {
            global::Ixletor.Reporting.Queries.RptBelegungPflegestufeWechselQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungPflegestufeWechselQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungPflegestufeWechsel) {
              subBuilder.MergeFrom(RptBelegungPflegestufeWechsel);
            }
            input.ReadMessage(subBuilder);
            RptBelegungPflegestufeWechsel = subBuilder;
            break;
          }
          case 154: {
            global::Ixletor.Reporting.Queries.RptBelegungStationZeitraumQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungStationZeitraumQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungStationZeitraum) {
              subBuilder.MergeFrom(RptBelegungStationZeitraum);
            }
            input.ReadMessage(subBuilder);
            RptBelegungStationZeitraum = subBuilder;
            break;
          }
          case 162: {
            global::Ixletor.Reporting.Queries.RptBelegungAbwesenheitQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungAbwesenheitQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungAbwesenheit) {
              subBuilder.MergeFrom(RptBelegungAbwesenheit);
            }
            input.ReadMessage(subBuilder);
            RptBelegungAbwesenheit = subBuilder;
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            global::Ixletor.Reporting.Queries.RptBezugspersonAdresslisteQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBezugspersonAdresslisteQuery();
            if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste) {
              subBuilder.MergeFrom(RptBezugspersonAdressliste);
            }
            input.ReadMessage(subBuilder);
            RptBezugspersonAdressliste = subBuilder;
            break;
          }
          case 18: {
            global::Ixletor.Reporting.Queries.RptBezugspersonAdressliste2Query subBuilder = new global::Ixletor.Reporting.Queries.RptBezugspersonAdressliste2Query();
            if (queryCase_ == QueryOneofCase.RptBezugspersonAdressliste2) {
              subBuilder.MergeFrom(RptBezugspersonAdressliste2);
            }
            input.ReadMessage(subBuilder);
            RptBezugspersonAdressliste2 = subBuilder;
            break;
          }
          case 26: {
            global::Ixletor.Reporting.Queries.RptBezugspersonSeniorQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBezugspersonSeniorQuery();
            if (queryCase_ == QueryOneofCase.RptBezugspersonSenior) {
              subBuilder.MergeFrom(RptBezugspersonSenior);
            }
            input.ReadMessage(subBuilder);
            RptBezugspersonSenior = subBuilder;
            break;
          }
          case 34: {
            global::Ixletor.Reporting.Queries.RptBezugspersonKontaktlisteQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBezugspersonKontaktlisteQuery();
            if (queryCase_ == QueryOneofCase.RptBezugspersonKontaktliste) {
              subBuilder.MergeFrom(RptBezugspersonKontaktliste);
            }
            input.ReadMessage(subBuilder);
            RptBezugspersonKontaktliste = subBuilder;
            break;
          }
          case 42: {
            global::Ixletor.Reporting.Queries.RptSeniorListeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorListeQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorListe) {
              subBuilder.MergeFrom(RptSeniorListe);
            }
            input.ReadMessage(subBuilder);
            RptSeniorListe = subBuilder;
            break;
          }
          case 50: {
            global::Ixletor.Reporting.Queries.RptSeniorGeburtstagQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorGeburtstagQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorGeburtstag) {
              subBuilder.MergeFrom(RptSeniorGeburtstag);
            }
            input.ReadMessage(subBuilder);
            RptSeniorGeburtstag = subBuilder;
            break;
          }
          case 58: {
            global::Ixletor.Reporting.Queries.RptSeniorAlterGruppeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorAlterGruppeQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorAlterGruppe) {
              subBuilder.MergeFrom(RptSeniorAlterGruppe);
            }
            input.ReadMessage(subBuilder);
            RptSeniorAlterGruppe = subBuilder;
            break;
          }
          case 66: {
            global::Ixletor.Reporting.Queries.RptSeniorVersicherungListeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorVersicherungListeQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorVersicherungListe) {
              subBuilder.MergeFrom(RptSeniorVersicherungListe);
            }
            input.ReadMessage(subBuilder);
            RptSeniorVersicherungListe = subBuilder;
            break;
          }
          case 74: {
            global::Ixletor.Reporting.Queries.RptSeniorVersicherungQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorVersicherungQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorVersicherung) {
              subBuilder.MergeFrom(RptSeniorVersicherung);
            }
            input.ReadMessage(subBuilder);
            RptSeniorVersicherung = subBuilder;
            break;
          }
          case 82: {
            global::Ixletor.Reporting.Queries.RptSeniorHilfsmittelListeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptSeniorHilfsmittelListeQuery();
            if (queryCase_ == QueryOneofCase.RptSeniorHilfsmittelListe) {
              subBuilder.MergeFrom(RptSeniorHilfsmittelListe);
            }
            input.ReadMessage(subBuilder);
            RptSeniorHilfsmittelListe = subBuilder;
            break;
          }
          case 90: {
            global::Ixletor.Reporting.Queries.RptVerlegungQuery subBuilder = new global::Ixletor.Reporting.Queries.RptVerlegungQuery();
            if (queryCase_ == QueryOneofCase.RptVerlegung) {
              subBuilder.MergeFrom(RptVerlegung);
            }
            input.ReadMessage(subBuilder);
            RptVerlegung = subBuilder;
            break;
          }
          case 98: {
            global::Ixletor.Reporting.Queries.RptBelegungStatistikQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungStatistikQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungStatistik) {
              subBuilder.MergeFrom(RptBelegungStatistik);
            }
            input.ReadMessage(subBuilder);
            RptBelegungStatistik = subBuilder;
            break;
          }
          case 106: {
            global::Ixletor.Reporting.Queries.RptBelegungTagQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungTagQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungTag) {
              subBuilder.MergeFrom(RptBelegungTag);
            }
            input.ReadMessage(subBuilder);
            RptBelegungTag = subBuilder;
            break;
          }
          case 114: {
            global::Ixletor.Reporting.Queries.RptBelegungZuAbgangQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungZuAbgangQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungZuAbgang) {
              subBuilder.MergeFrom(RptBelegungZuAbgang);
            }
            input.ReadMessage(subBuilder);
            RptBelegungZuAbgang = subBuilder;
            break;
          }
          case 122: {
            global::Ixletor.Reporting.Queries.RptBelegungListeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungListeQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungListe) {
              subBuilder.MergeFrom(RptBelegungListe);
            }
            input.ReadMessage(subBuilder);
            RptBelegungListe = subBuilder;
            break;
          }
          case 130: {
            global::Ixletor.Reporting.Queries.RptBelegungStationQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungStationQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungStation) {
              subBuilder.MergeFrom(RptBelegungStation);
            }
            input.ReadMessage(subBuilder);
            RptBelegungStation = subBuilder;
            break;
          }
          case 138: {
            global::Ixletor.Reporting.Queries.RptBelegungPflegestufeQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungPflegestufeQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungPflegestufe) {
              subBuilder.MergeFrom(RptBelegungPflegestufe);
            }
            input.ReadMessage(subBuilder);
            RptBelegungPflegestufe = subBuilder;
            break;
          }
          case 146: {
            global::Ixletor.Reporting.Queries.RptBelegungPflegestufeWechselQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungPflegestufeWechselQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungPflegestufeWechsel) {
              subBuilder.MergeFrom(RptBelegungPflegestufeWechsel);
            }
            input.ReadMessage(subBuilder);
            RptBelegungPflegestufeWechsel = subBuilder;
            break;
          }
          case 154: {
            global::Ixletor.Reporting.Queries.RptBelegungStationZeitraumQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungStationZeitraumQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungStationZeitraum) {
              subBuilder.MergeFrom(RptBelegungStationZeitraum);
            }
            input.ReadMessage(subBuilder);
            RptBelegungStationZeitraum = subBuilder;
            break;
          }
          case 162: {
            global::Ixletor.Reporting.Queries.RptBelegungAbwesenheitQuery subBuilder = new global::Ixletor.Reporting.Queries.RptBelegungAbwesenheitQuery();
            if (queryCase_ == QueryOneofCase.RptBelegungAbwesenheit) {
              subBuilder.MergeFrom(RptBelegungAbwesenheit);
            }
            input.ReadMessage(subBuilder);
            RptBelegungAbwesenheit = subBuilder;
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptBezugspersonAdresslisteQuery : pb::IMessage<RptBezugspersonAdresslisteQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptBezugspersonAdresslisteQuery> _parser = new pb::MessageParser<RptBezugspersonAdresslisteQuery>(() => new RptBezugspersonAdresslisteQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBezugspersonAdresslisteQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBezugspersonAdresslisteQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBezugspersonAdresslisteQuery(RptBezugspersonAdresslisteQuery other) : this() {
      personIds_ = other.personIds_.Clone();
      description_ = other.description_;
      field2_ = other.field2_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBezugspersonAdresslisteQuery Clone() {
      return new RptBezugspersonAdresslisteQuery(this);
    }

    /// <summary>Field number for the "person_ids" field.</summary>
    public const int PersonIdsFieldNumber = 1;
    private static readonly pb::FieldCodec<int> _repeated_personIds_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> personIds_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> PersonIds {
      get { return personIds_; }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 2;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "field_2" field.</summary>
    public const int Field2FieldNumber = 3;
    private bool field2_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Field2 {
      get { return field2_; }
      set {
        field2_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBezugspersonAdresslisteQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBezugspersonAdresslisteQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!personIds_.Equals(other.personIds_)) return false;
      if (Description != other.Description) return false;
      if (Field2 != other.Field2) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= personIds_.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (Field2 != false) hash ^= Field2.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      personIds_.WriteTo(output, _repeated_personIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (Field2 != false) {
        output.WriteRawTag(24);
        output.WriteBool(Field2);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      personIds_.WriteTo(ref output, _repeated_personIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (Field2 != false) {
        output.WriteRawTag(24);
        output.WriteBool(Field2);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += personIds_.CalculateSize(_repeated_personIds_codec);
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (Field2 != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBezugspersonAdresslisteQuery other) {
      if (other == null) {
        return;
      }
      personIds_.Add(other.personIds_);
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.Field2 != false) {
        Field2 = other.Field2;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10:
          case 8: {
            personIds_.AddEntriesFrom(input, _repeated_personIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
          case 24: {
            Field2 = input.ReadBool();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10:
          case 8: {
            personIds_.AddEntriesFrom(ref input, _repeated_personIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
          case 24: {
            Field2 = input.ReadBool();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptBezugspersonAdressliste2Query : pb::IMessage<RptBezugspersonAdressliste2Query>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptBezugspersonAdressliste2Query> _parser = new pb::MessageParser<RptBezugspersonAdressliste2Query>(() => new RptBezugspersonAdressliste2Query());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBezugspersonAdressliste2Query> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBezugspersonAdressliste2Query() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBezugspersonAdressliste2Query(RptBezugspersonAdressliste2Query other) : this() {
      personIds_ = other.personIds_.Clone();
      description_ = other.description_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBezugspersonAdressliste2Query Clone() {
      return new RptBezugspersonAdressliste2Query(this);
    }

    /// <summary>Field number for the "person_ids" field.</summary>
    public const int PersonIdsFieldNumber = 1;
    private static readonly pb::FieldCodec<int> _repeated_personIds_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> personIds_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> PersonIds {
      get { return personIds_; }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 2;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBezugspersonAdressliste2Query);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBezugspersonAdressliste2Query other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!personIds_.Equals(other.personIds_)) return false;
      if (Description != other.Description) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= personIds_.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      personIds_.WriteTo(output, _repeated_personIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      personIds_.WriteTo(ref output, _repeated_personIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += personIds_.CalculateSize(_repeated_personIds_codec);
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBezugspersonAdressliste2Query other) {
      if (other == null) {
        return;
      }
      personIds_.Add(other.personIds_);
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10:
          case 8: {
            personIds_.AddEntriesFrom(input, _repeated_personIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10:
          case 8: {
            personIds_.AddEntriesFrom(ref input, _repeated_personIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptBezugspersonSeniorQuery : pb::IMessage<RptBezugspersonSeniorQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptBezugspersonSeniorQuery> _parser = new pb::MessageParser<RptBezugspersonSeniorQuery>(() => new RptBezugspersonSeniorQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBezugspersonSeniorQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBezugspersonSeniorQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBezugspersonSeniorQuery(RptBezugspersonSeniorQuery other) : this() {
      personIds_ = other.personIds_.Clone();
      description_ = other.description_;
      adressField_ = other.adressField_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBezugspersonSeniorQuery Clone() {
      return new RptBezugspersonSeniorQuery(this);
    }

    /// <summary>Field number for the "person_ids" field.</summary>
    public const int PersonIdsFieldNumber = 1;
    private static readonly pb::FieldCodec<int> _repeated_personIds_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> personIds_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> PersonIds {
      get { return personIds_; }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 2;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "adress_field" field.</summary>
    public const int AdressFieldFieldNumber = 3;
    private bool adressField_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool AdressField {
      get { return adressField_; }
      set {
        adressField_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBezugspersonSeniorQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBezugspersonSeniorQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!personIds_.Equals(other.personIds_)) return false;
      if (Description != other.Description) return false;
      if (AdressField != other.AdressField) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= personIds_.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (AdressField != false) hash ^= AdressField.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      personIds_.WriteTo(output, _repeated_personIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (AdressField != false) {
        output.WriteRawTag(24);
        output.WriteBool(AdressField);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      personIds_.WriteTo(ref output, _repeated_personIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (AdressField != false) {
        output.WriteRawTag(24);
        output.WriteBool(AdressField);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += personIds_.CalculateSize(_repeated_personIds_codec);
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (AdressField != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBezugspersonSeniorQuery other) {
      if (other == null) {
        return;
      }
      personIds_.Add(other.personIds_);
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.AdressField != false) {
        AdressField = other.AdressField;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10:
          case 8: {
            personIds_.AddEntriesFrom(input, _repeated_personIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
          case 24: {
            AdressField = input.ReadBool();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10:
          case 8: {
            personIds_.AddEntriesFrom(ref input, _repeated_personIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
          case 24: {
            AdressField = input.ReadBool();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptSeniorAlterGruppeQuery : pb::IMessage<RptSeniorAlterGruppeQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptSeniorAlterGruppeQuery> _parser = new pb::MessageParser<RptSeniorAlterGruppeQuery>(() => new RptSeniorAlterGruppeQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptSeniorAlterGruppeQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorAlterGruppeQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorAlterGruppeQuery(RptSeniorAlterGruppeQuery other) : this() {
      seniorIds_ = other.seniorIds_.Clone();
      description_ = other.description_;
      month_ = other.month_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorAlterGruppeQuery Clone() {
      return new RptSeniorAlterGruppeQuery(this);
    }

    /// <summary>Field number for the "senior_ids" field.</summary>
    public const int SeniorIdsFieldNumber = 1;
    private static readonly pb::FieldCodec<int> _repeated_seniorIds_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> seniorIds_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> SeniorIds {
      get { return seniorIds_; }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 2;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "month" field.</summary>
    public const int MonthFieldNumber = 3;
    private int month_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Month {
      get { return month_; }
      set {
        month_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptSeniorAlterGruppeQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptSeniorAlterGruppeQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!seniorIds_.Equals(other.seniorIds_)) return false;
      if (Description != other.Description) return false;
      if (Month != other.Month) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= seniorIds_.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (Month != 0) hash ^= Month.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      seniorIds_.WriteTo(output, _repeated_seniorIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (Month != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Month);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      seniorIds_.WriteTo(ref output, _repeated_seniorIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (Month != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Month);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += seniorIds_.CalculateSize(_repeated_seniorIds_codec);
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (Month != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Month);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptSeniorAlterGruppeQuery other) {
      if (other == null) {
        return;
      }
      seniorIds_.Add(other.seniorIds_);
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.Month != 0) {
        Month = other.Month;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10:
          case 8: {
            seniorIds_.AddEntriesFrom(input, _repeated_seniorIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
          case 24: {
            Month = input.ReadInt32();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10:
          case 8: {
            seniorIds_.AddEntriesFrom(ref input, _repeated_seniorIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
          case 24: {
            Month = input.ReadInt32();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptSeniorVersicherungListeQuery : pb::IMessage<RptSeniorVersicherungListeQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptSeniorVersicherungListeQuery> _parser = new pb::MessageParser<RptSeniorVersicherungListeQuery>(() => new RptSeniorVersicherungListeQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptSeniorVersicherungListeQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorVersicherungListeQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorVersicherungListeQuery(RptSeniorVersicherungListeQuery other) : this() {
      seniorIds_ = other.seniorIds_.Clone();
      description_ = other.description_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorVersicherungListeQuery Clone() {
      return new RptSeniorVersicherungListeQuery(this);
    }

    /// <summary>Field number for the "senior_ids" field.</summary>
    public const int SeniorIdsFieldNumber = 1;
    private static readonly pb::FieldCodec<int> _repeated_seniorIds_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> seniorIds_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> SeniorIds {
      get { return seniorIds_; }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 2;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptSeniorVersicherungListeQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptSeniorVersicherungListeQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!seniorIds_.Equals(other.seniorIds_)) return false;
      if (Description != other.Description) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= seniorIds_.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      seniorIds_.WriteTo(output, _repeated_seniorIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      seniorIds_.WriteTo(ref output, _repeated_seniorIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += seniorIds_.CalculateSize(_repeated_seniorIds_codec);
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptSeniorVersicherungListeQuery other) {
      if (other == null) {
        return;
      }
      seniorIds_.Add(other.seniorIds_);
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10:
          case 8: {
            seniorIds_.AddEntriesFrom(input, _repeated_seniorIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10:
          case 8: {
            seniorIds_.AddEntriesFrom(ref input, _repeated_seniorIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptSeniorVersicherungQuery : pb::IMessage<RptSeniorVersicherungQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptSeniorVersicherungQuery> _parser = new pb::MessageParser<RptSeniorVersicherungQuery>(() => new RptSeniorVersicherungQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptSeniorVersicherungQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[9]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorVersicherungQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorVersicherungQuery(RptSeniorVersicherungQuery other) : this() {
      seniorIds_ = other.seniorIds_.Clone();
      description_ = other.description_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorVersicherungQuery Clone() {
      return new RptSeniorVersicherungQuery(this);
    }

    /// <summary>Field number for the "senior_ids" field.</summary>
    public const int SeniorIdsFieldNumber = 1;
    private static readonly pb::FieldCodec<int> _repeated_seniorIds_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> seniorIds_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> SeniorIds {
      get { return seniorIds_; }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 2;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptSeniorVersicherungQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptSeniorVersicherungQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!seniorIds_.Equals(other.seniorIds_)) return false;
      if (Description != other.Description) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= seniorIds_.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      seniorIds_.WriteTo(output, _repeated_seniorIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      seniorIds_.WriteTo(ref output, _repeated_seniorIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += seniorIds_.CalculateSize(_repeated_seniorIds_codec);
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptSeniorVersicherungQuery other) {
      if (other == null) {
        return;
      }
      seniorIds_.Add(other.seniorIds_);
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10:
          case 8: {
            seniorIds_.AddEntriesFrom(input, _repeated_seniorIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10:
          case 8: {
            seniorIds_.AddEntriesFrom(ref input, _repeated_seniorIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptSeniorHilfsmittelListeQuery : pb::IMessage<RptSeniorHilfsmittelListeQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptSeniorHilfsmittelListeQuery> _parser = new pb::MessageParser<RptSeniorHilfsmittelListeQuery>(() => new RptSeniorHilfsmittelListeQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptSeniorHilfsmittelListeQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[10]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorHilfsmittelListeQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorHilfsmittelListeQuery(RptSeniorHilfsmittelListeQuery other) : this() {
      seniorIds_ = other.seniorIds_.Clone();
      description_ = other.description_;
      bezeichnung_ = other.bezeichnung_;
      onlyNotReturned_ = other.onlyNotReturned_;
      sorting_ = other.sorting_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptSeniorHilfsmittelListeQuery Clone() {
      return new RptSeniorHilfsmittelListeQuery(this);
    }

    /// <summary>Field number for the "senior_ids" field.</summary>
    public const int SeniorIdsFieldNumber = 1;
    private static readonly pb::FieldCodec<int> _repeated_seniorIds_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> seniorIds_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> SeniorIds {
      get { return seniorIds_; }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 2;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "bezeichnung" field.</summary>
    public const int BezeichnungFieldNumber = 3;
    private string bezeichnung_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Bezeichnung {
      get { return bezeichnung_; }
      set {
        bezeichnung_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "only_not_returned" field.</summary>
    public const int OnlyNotReturnedFieldNumber = 4;
    private bool onlyNotReturned_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool OnlyNotReturned {
      get { return onlyNotReturned_; }
      set {
        onlyNotReturned_ = value;
      }
    }

    /// <summary>Field number for the "sorting" field.</summary>
    public const int SortingFieldNumber = 5;
    private int sorting_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Sorting {
      get { return sorting_; }
      set {
        sorting_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptSeniorHilfsmittelListeQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptSeniorHilfsmittelListeQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!seniorIds_.Equals(other.seniorIds_)) return false;
      if (Description != other.Description) return false;
      if (Bezeichnung != other.Bezeichnung) return false;
      if (OnlyNotReturned != other.OnlyNotReturned) return false;
      if (Sorting != other.Sorting) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= seniorIds_.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (Bezeichnung.Length != 0) hash ^= Bezeichnung.GetHashCode();
      if (OnlyNotReturned != false) hash ^= OnlyNotReturned.GetHashCode();
      if (Sorting != 0) hash ^= Sorting.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      seniorIds_.WriteTo(output, _repeated_seniorIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (Bezeichnung.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Bezeichnung);
      }
      if (OnlyNotReturned != false) {
        output.WriteRawTag(32);
        output.WriteBool(OnlyNotReturned);
      }
      if (Sorting != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(Sorting);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      seniorIds_.WriteTo(ref output, _repeated_seniorIds_codec);
      if (Description.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Description);
      }
      if (Bezeichnung.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Bezeichnung);
      }
      if (OnlyNotReturned != false) {
        output.WriteRawTag(32);
        output.WriteBool(OnlyNotReturned);
      }
      if (Sorting != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(Sorting);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += seniorIds_.CalculateSize(_repeated_seniorIds_codec);
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (Bezeichnung.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Bezeichnung);
      }
      if (OnlyNotReturned != false) {
        size += 1 + 1;
      }
      if (Sorting != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Sorting);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptSeniorHilfsmittelListeQuery other) {
      if (other == null) {
        return;
      }
      seniorIds_.Add(other.seniorIds_);
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.Bezeichnung.Length != 0) {
        Bezeichnung = other.Bezeichnung;
      }
      if (other.OnlyNotReturned != false) {
        OnlyNotReturned = other.OnlyNotReturned;
      }
      if (other.Sorting != 0) {
        Sorting = other.Sorting;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10:
          case 8: {
            seniorIds_.AddEntriesFrom(input, _repeated_seniorIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
          case 26: {
            Bezeichnung = input.ReadString();
            break;
          }
          case 32: {
            OnlyNotReturned = input.ReadBool();
            break;
          }
          case 40: {
            Sorting = input.ReadInt32();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10:
          case 8: {
            seniorIds_.AddEntriesFrom(ref input, _repeated_seniorIds_codec);
            break;
          }
          case 18: {
            Description = input.ReadString();
            break;
          }
          case 26: {
            Bezeichnung = input.ReadString();
            break;
          }
          case 32: {
            OnlyNotReturned = input.ReadBool();
            break;
          }
          case 40: {
            Sorting = input.ReadInt32();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptVerlegungQuery : pb::IMessage<RptVerlegungQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptVerlegungQuery> _parser = new pb::MessageParser<RptVerlegungQuery>(() => new RptVerlegungQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptVerlegungQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[11]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptVerlegungQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptVerlegungQuery(RptVerlegungQuery other) : this() {
      query_ = other.query_ != null ? other.query_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptVerlegungQuery Clone() {
      return new RptVerlegungQuery(this);
    }

    /// <summary>Field number for the "query" field.</summary>
    public const int QueryFieldNumber = 1;
    private global::Ixletor.Db.XmlQueries.VerlegungQuery query_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Ixletor.Db.XmlQueries.VerlegungQuery Query {
      get { return query_; }
      set {
        query_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptVerlegungQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptVerlegungQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Query, other.Query)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (query_ != null) hash ^= Query.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (query_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Query);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (query_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Query);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (query_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Query);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptVerlegungQuery other) {
      if (other == null) {
        return;
      }
      if (other.query_ != null) {
        if (query_ == null) {
          Query = new global::Ixletor.Db.XmlQueries.VerlegungQuery();
        }
        Query.MergeFrom(other.Query);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (query_ == null) {
              Query = new global::Ixletor.Db.XmlQueries.VerlegungQuery();
            }
            input.ReadMessage(Query);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (query_ == null) {
              Query = new global::Ixletor.Db.XmlQueries.VerlegungQuery();
            }
            input.ReadMessage(Query);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptBelegungStatistikQuery : pb::IMessage<RptBelegungStatistikQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptBelegungStatistikQuery> _parser = new pb::MessageParser<RptBelegungStatistikQuery>(() => new RptBelegungStatistikQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBelegungStatistikQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[12]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungStatistikQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungStatistikQuery(RptBelegungStatistikQuery other) : this() {
      station_ = other.station_.Clone();
      von_ = other.von_ != null ? other.von_.Clone() : null;
      bis_ = other.bis_ != null ? other.bis_.Clone() : null;
      pflegestufeSystem_ = other.pflegestufeSystem_;
      abwGew_ = other.abwGew_;
      cboGruppierung2Gruppe_ = other.cboGruppierung2Gruppe_;
      cboGruppierung2Sonst_ = other.cboGruppierung2Sonst_;
      fraGruppierung2_ = other.fraGruppierung2_;
      description_ = other.description_;
      detailtiefe_ = other.detailtiefe_;
      groupOnStation_ = other.groupOnStation_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungStatistikQuery Clone() {
      return new RptBelegungStatistikQuery(this);
    }

    /// <summary>Field number for the "station" field.</summary>
    public const int StationFieldNumber = 1;
    private static readonly pb::FieldCodec<string> _repeated_station_codec
        = pb::FieldCodec.ForString(10);
    private readonly pbc::RepeatedField<string> station_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Station {
      get { return station_; }
    }

    /// <summary>Field number for the "von" field.</summary>
    public const int VonFieldNumber = 2;
    private global::Google.Protobuf.WellKnownTypes.Timestamp von_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Von {
      get { return von_; }
      set {
        von_ = value;
      }
    }

    /// <summary>Field number for the "bis" field.</summary>
    public const int BisFieldNumber = 3;
    private global::Google.Protobuf.WellKnownTypes.Timestamp bis_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Bis {
      get { return bis_; }
      set {
        bis_ = value;
      }
    }

    /// <summary>Field number for the "pflegestufeSystem" field.</summary>
    public const int PflegestufeSystemFieldNumber = 4;
    private int pflegestufeSystem_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int PflegestufeSystem {
      get { return pflegestufeSystem_; }
      set {
        pflegestufeSystem_ = value;
      }
    }

    /// <summary>Field number for the "AbwGew" field.</summary>
    public const int AbwGewFieldNumber = 5;
    private float abwGew_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float AbwGew {
      get { return abwGew_; }
      set {
        abwGew_ = value;
      }
    }

    /// <summary>Field number for the "cboGruppierung2Gruppe" field.</summary>
    public const int CboGruppierung2GruppeFieldNumber = 6;
    private string cboGruppierung2Gruppe_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CboGruppierung2Gruppe {
      get { return cboGruppierung2Gruppe_; }
      set {
        cboGruppierung2Gruppe_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "cboGruppierung2Sonst" field.</summary>
    public const int CboGruppierung2SonstFieldNumber = 7;
    private string cboGruppierung2Sonst_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CboGruppierung2Sonst {
      get { return cboGruppierung2Sonst_; }
      set {
        cboGruppierung2Sonst_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "fraGruppierung2" field.</summary>
    public const int FraGruppierung2FieldNumber = 8;
    private int fraGruppierung2_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int FraGruppierung2 {
      get { return fraGruppierung2_; }
      set {
        fraGruppierung2_ = value;
      }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 9;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "detailtiefe" field.</summary>
    public const int DetailtiefeFieldNumber = 10;
    private int detailtiefe_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Detailtiefe {
      get { return detailtiefe_; }
      set {
        detailtiefe_ = value;
      }
    }

    /// <summary>Field number for the "group_on_station" field.</summary>
    public const int GroupOnStationFieldNumber = 11;
    private bool groupOnStation_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool GroupOnStation {
      get { return groupOnStation_; }
      set {
        groupOnStation_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBelegungStatistikQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBelegungStatistikQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!station_.Equals(other.station_)) return false;
      if (!object.Equals(Von, other.Von)) return false;
      if (!object.Equals(Bis, other.Bis)) return false;
      if (PflegestufeSystem != other.PflegestufeSystem) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(AbwGew, other.AbwGew)) return false;
      if (CboGruppierung2Gruppe != other.CboGruppierung2Gruppe) return false;
      if (CboGruppierung2Sonst != other.CboGruppierung2Sonst) return false;
      if (FraGruppierung2 != other.FraGruppierung2) return false;
      if (Description != other.Description) return false;
      if (Detailtiefe != other.Detailtiefe) return false;
      if (GroupOnStation != other.GroupOnStation) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= station_.GetHashCode();
      if (von_ != null) hash ^= Von.GetHashCode();
      if (bis_ != null) hash ^= Bis.GetHashCode();
      if (PflegestufeSystem != 0) hash ^= PflegestufeSystem.GetHashCode();
      if (AbwGew != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(AbwGew);
      if (CboGruppierung2Gruppe.Length != 0) hash ^= CboGruppierung2Gruppe.GetHashCode();
      if (CboGruppierung2Sonst.Length != 0) hash ^= CboGruppierung2Sonst.GetHashCode();
      if (FraGruppierung2 != 0) hash ^= FraGruppierung2.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (Detailtiefe != 0) hash ^= Detailtiefe.GetHashCode();
      if (GroupOnStation != false) hash ^= GroupOnStation.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      station_.WriteTo(output, _repeated_station_codec);
      if (von_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Bis);
      }
      if (PflegestufeSystem != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(PflegestufeSystem);
      }
      if (AbwGew != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(AbwGew);
      }
      if (CboGruppierung2Gruppe.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(CboGruppierung2Gruppe);
      }
      if (CboGruppierung2Sonst.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(CboGruppierung2Sonst);
      }
      if (FraGruppierung2 != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(FraGruppierung2);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(Description);
      }
      if (Detailtiefe != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(Detailtiefe);
      }
      if (GroupOnStation != false) {
        output.WriteRawTag(88);
        output.WriteBool(GroupOnStation);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      station_.WriteTo(ref output, _repeated_station_codec);
      if (von_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Bis);
      }
      if (PflegestufeSystem != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(PflegestufeSystem);
      }
      if (AbwGew != 0F) {
        output.WriteRawTag(45);
        output.WriteFloat(AbwGew);
      }
      if (CboGruppierung2Gruppe.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(CboGruppierung2Gruppe);
      }
      if (CboGruppierung2Sonst.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(CboGruppierung2Sonst);
      }
      if (FraGruppierung2 != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(FraGruppierung2);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(Description);
      }
      if (Detailtiefe != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(Detailtiefe);
      }
      if (GroupOnStation != false) {
        output.WriteRawTag(88);
        output.WriteBool(GroupOnStation);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += station_.CalculateSize(_repeated_station_codec);
      if (von_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Von);
      }
      if (bis_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Bis);
      }
      if (PflegestufeSystem != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PflegestufeSystem);
      }
      if (AbwGew != 0F) {
        size += 1 + 4;
      }
      if (CboGruppierung2Gruppe.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CboGruppierung2Gruppe);
      }
      if (CboGruppierung2Sonst.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CboGruppierung2Sonst);
      }
      if (FraGruppierung2 != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(FraGruppierung2);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (Detailtiefe != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Detailtiefe);
      }
      if (GroupOnStation != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBelegungStatistikQuery other) {
      if (other == null) {
        return;
      }
      station_.Add(other.station_);
      if (other.von_ != null) {
        if (von_ == null) {
          Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Von.MergeFrom(other.Von);
      }
      if (other.bis_ != null) {
        if (bis_ == null) {
          Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Bis.MergeFrom(other.Bis);
      }
      if (other.PflegestufeSystem != 0) {
        PflegestufeSystem = other.PflegestufeSystem;
      }
      if (other.AbwGew != 0F) {
        AbwGew = other.AbwGew;
      }
      if (other.CboGruppierung2Gruppe.Length != 0) {
        CboGruppierung2Gruppe = other.CboGruppierung2Gruppe;
      }
      if (other.CboGruppierung2Sonst.Length != 0) {
        CboGruppierung2Sonst = other.CboGruppierung2Sonst;
      }
      if (other.FraGruppierung2 != 0) {
        FraGruppierung2 = other.FraGruppierung2;
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.Detailtiefe != 0) {
        Detailtiefe = other.Detailtiefe;
      }
      if (other.GroupOnStation != false) {
        GroupOnStation = other.GroupOnStation;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            station_.AddEntriesFrom(input, _repeated_station_codec);
            break;
          }
          case 18: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 26: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 32: {
            PflegestufeSystem = input.ReadInt32();
            break;
          }
          case 45: {
            AbwGew = input.ReadFloat();
            break;
          }
          case 50: {
            CboGruppierung2Gruppe = input.ReadString();
            break;
          }
          case 58: {
            CboGruppierung2Sonst = input.ReadString();
            break;
          }
          case 64: {
            FraGruppierung2 = input.ReadInt32();
            break;
          }
          case 74: {
            Description = input.ReadString();
            break;
          }
          case 80: {
            Detailtiefe = input.ReadInt32();
            break;
          }
          case 88: {
            GroupOnStation = input.ReadBool();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            station_.AddEntriesFrom(ref input, _repeated_station_codec);
            break;
          }
          case 18: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 26: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 32: {
            PflegestufeSystem = input.ReadInt32();
            break;
          }
          case 45: {
            AbwGew = input.ReadFloat();
            break;
          }
          case 50: {
            CboGruppierung2Gruppe = input.ReadString();
            break;
          }
          case 58: {
            CboGruppierung2Sonst = input.ReadString();
            break;
          }
          case 64: {
            FraGruppierung2 = input.ReadInt32();
            break;
          }
          case 74: {
            Description = input.ReadString();
            break;
          }
          case 80: {
            Detailtiefe = input.ReadInt32();
            break;
          }
          case 88: {
            GroupOnStation = input.ReadBool();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptBelegungTagQuery : pb::IMessage<RptBelegungTagQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptBelegungTagQuery> _parser = new pb::MessageParser<RptBelegungTagQuery>(() => new RptBelegungTagQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBelegungTagQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[13]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungTagQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungTagQuery(RptBelegungTagQuery other) : this() {
      station_ = other.station_.Clone();
      von_ = other.von_ != null ? other.von_.Clone() : null;
      bis_ = other.bis_ != null ? other.bis_.Clone() : null;
      detailtiefe_ = other.detailtiefe_;
      description_ = other.description_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungTagQuery Clone() {
      return new RptBelegungTagQuery(this);
    }

    /// <summary>Field number for the "station" field.</summary>
    public const int StationFieldNumber = 1;
    private static readonly pb::FieldCodec<string> _repeated_station_codec
        = pb::FieldCodec.ForString(10);
    private readonly pbc::RepeatedField<string> station_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Station {
      get { return station_; }
    }

    /// <summary>Field number for the "von" field.</summary>
    public const int VonFieldNumber = 2;
    private global::Google.Protobuf.WellKnownTypes.Timestamp von_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Von {
      get { return von_; }
      set {
        von_ = value;
      }
    }

    /// <summary>Field number for the "bis" field.</summary>
    public const int BisFieldNumber = 3;
    private global::Google.Protobuf.WellKnownTypes.Timestamp bis_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Bis {
      get { return bis_; }
      set {
        bis_ = value;
      }
    }

    /// <summary>Field number for the "detailtiefe" field.</summary>
    public const int DetailtiefeFieldNumber = 4;
    private int detailtiefe_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Detailtiefe {
      get { return detailtiefe_; }
      set {
        detailtiefe_ = value;
      }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 5;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBelegungTagQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBelegungTagQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!station_.Equals(other.station_)) return false;
      if (!object.Equals(Von, other.Von)) return false;
      if (!object.Equals(Bis, other.Bis)) return false;
      if (Detailtiefe != other.Detailtiefe) return false;
      if (Description != other.Description) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= station_.GetHashCode();
      if (von_ != null) hash ^= Von.GetHashCode();
      if (bis_ != null) hash ^= Bis.GetHashCode();
      if (Detailtiefe != 0) hash ^= Detailtiefe.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      station_.WriteTo(output, _repeated_station_codec);
      if (von_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Bis);
      }
      if (Detailtiefe != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Detailtiefe);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      station_.WriteTo(ref output, _repeated_station_codec);
      if (von_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Bis);
      }
      if (Detailtiefe != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Detailtiefe);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += station_.CalculateSize(_repeated_station_codec);
      if (von_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Von);
      }
      if (bis_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Bis);
      }
      if (Detailtiefe != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Detailtiefe);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBelegungTagQuery other) {
      if (other == null) {
        return;
      }
      station_.Add(other.station_);
      if (other.von_ != null) {
        if (von_ == null) {
          Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Von.MergeFrom(other.Von);
      }
      if (other.bis_ != null) {
        if (bis_ == null) {
          Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Bis.MergeFrom(other.Bis);
      }
      if (other.Detailtiefe != 0) {
        Detailtiefe = other.Detailtiefe;
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            station_.AddEntriesFrom(input, _repeated_station_codec);
            break;
          }
          case 18: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 26: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 32: {
            Detailtiefe = input.ReadInt32();
            break;
          }
          case 42: {
            Description = input.ReadString();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            station_.AddEntriesFrom(ref input, _repeated_station_codec);
            break;
          }
          case 18: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 26: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 32: {
            Detailtiefe = input.ReadInt32();
            break;
          }
          case 42: {
            Description = input.ReadString();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptBelegungZuAbgangQuery : pb::IMessage<RptBelegungZuAbgangQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptBelegungZuAbgangQuery> _parser = new pb::MessageParser<RptBelegungZuAbgangQuery>(() => new RptBelegungZuAbgangQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBelegungZuAbgangQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[14]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungZuAbgangQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungZuAbgangQuery(RptBelegungZuAbgangQuery other) : this() {
      station_ = other.station_.Clone();
      von_ = other.von_ != null ? other.von_.Clone() : null;
      bis_ = other.bis_ != null ? other.bis_.Clone() : null;
      description_ = other.description_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungZuAbgangQuery Clone() {
      return new RptBelegungZuAbgangQuery(this);
    }

    /// <summary>Field number for the "station" field.</summary>
    public const int StationFieldNumber = 1;
    private static readonly pb::FieldCodec<string> _repeated_station_codec
        = pb::FieldCodec.ForString(10);
    private readonly pbc::RepeatedField<string> station_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Station {
      get { return station_; }
    }

    /// <summary>Field number for the "von" field.</summary>
    public const int VonFieldNumber = 2;
    private global::Google.Protobuf.WellKnownTypes.Timestamp von_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Von {
      get { return von_; }
      set {
        von_ = value;
      }
    }

    /// <summary>Field number for the "bis" field.</summary>
    public const int BisFieldNumber = 3;
    private global::Google.Protobuf.WellKnownTypes.Timestamp bis_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Bis {
      get { return bis_; }
      set {
        bis_ = value;
      }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 4;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBelegungZuAbgangQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBelegungZuAbgangQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!station_.Equals(other.station_)) return false;
      if (!object.Equals(Von, other.Von)) return false;
      if (!object.Equals(Bis, other.Bis)) return false;
      if (Description != other.Description) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= station_.GetHashCode();
      if (von_ != null) hash ^= Von.GetHashCode();
      if (bis_ != null) hash ^= Bis.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      station_.WriteTo(output, _repeated_station_codec);
      if (von_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Bis);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      station_.WriteTo(ref output, _repeated_station_codec);
      if (von_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Bis);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += station_.CalculateSize(_repeated_station_codec);
      if (von_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Von);
      }
      if (bis_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Bis);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBelegungZuAbgangQuery other) {
      if (other == null) {
        return;
      }
      station_.Add(other.station_);
      if (other.von_ != null) {
        if (von_ == null) {
          Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Von.MergeFrom(other.Von);
      }
      if (other.bis_ != null) {
        if (bis_ == null) {
          Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Bis.MergeFrom(other.Bis);
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            station_.AddEntriesFrom(input, _repeated_station_codec);
            break;
          }
          case 18: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 26: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 34: {
            Description = input.ReadString();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            station_.AddEntriesFrom(ref input, _repeated_station_codec);
            break;
          }
          case 18: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 26: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 34: {
            Description = input.ReadString();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptBelegungListeQuery : pb::IMessage<RptBelegungListeQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptBelegungListeQuery> _parser = new pb::MessageParser<RptBelegungListeQuery>(() => new RptBelegungListeQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBelegungListeQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[15]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungListeQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungListeQuery(RptBelegungListeQuery other) : this() {
      seniorIds_ = other.seniorIds_.Clone();
      belegungsliste_ = other.belegungsliste_;
      anzeige_ = other.anzeige_;
      von_ = other.von_ != null ? other.von_.Clone() : null;
      bis_ = other.bis_ != null ? other.bis_.Clone() : null;
      description_ = other.description_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungListeQuery Clone() {
      return new RptBelegungListeQuery(this);
    }

    /// <summary>Field number for the "senior_ids" field.</summary>
    public const int SeniorIdsFieldNumber = 1;
    private static readonly pb::FieldCodec<int> _repeated_seniorIds_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> seniorIds_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> SeniorIds {
      get { return seniorIds_; }
    }

    /// <summary>Field number for the "belegungsliste" field.</summary>
    public const int BelegungslisteFieldNumber = 2;
    private int belegungsliste_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Belegungsliste {
      get { return belegungsliste_; }
      set {
        belegungsliste_ = value;
      }
    }

    /// <summary>Field number for the "anzeige" field.</summary>
    public const int AnzeigeFieldNumber = 3;
    private int anzeige_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int Anzeige {
      get { return anzeige_; }
      set {
        anzeige_ = value;
      }
    }

    /// <summary>Field number for the "von" field.</summary>
    public const int VonFieldNumber = 4;
    private global::Google.Protobuf.WellKnownTypes.Timestamp von_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Von {
      get { return von_; }
      set {
        von_ = value;
      }
    }

    /// <summary>Field number for the "bis" field.</summary>
    public const int BisFieldNumber = 5;
    private global::Google.Protobuf.WellKnownTypes.Timestamp bis_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Bis {
      get { return bis_; }
      set {
        bis_ = value;
      }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 6;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBelegungListeQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBelegungListeQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!seniorIds_.Equals(other.seniorIds_)) return false;
      if (Belegungsliste != other.Belegungsliste) return false;
      if (Anzeige != other.Anzeige) return false;
      if (!object.Equals(Von, other.Von)) return false;
      if (!object.Equals(Bis, other.Bis)) return false;
      if (Description != other.Description) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= seniorIds_.GetHashCode();
      if (Belegungsliste != 0) hash ^= Belegungsliste.GetHashCode();
      if (Anzeige != 0) hash ^= Anzeige.GetHashCode();
      if (von_ != null) hash ^= Von.GetHashCode();
      if (bis_ != null) hash ^= Bis.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      seniorIds_.WriteTo(output, _repeated_seniorIds_codec);
      if (Belegungsliste != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(Belegungsliste);
      }
      if (Anzeige != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Anzeige);
      }
      if (von_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(Bis);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      seniorIds_.WriteTo(ref output, _repeated_seniorIds_codec);
      if (Belegungsliste != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(Belegungsliste);
      }
      if (Anzeige != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Anzeige);
      }
      if (von_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(Bis);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(Description);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += seniorIds_.CalculateSize(_repeated_seniorIds_codec);
      if (Belegungsliste != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Belegungsliste);
      }
      if (Anzeige != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Anzeige);
      }
      if (von_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Von);
      }
      if (bis_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Bis);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBelegungListeQuery other) {
      if (other == null) {
        return;
      }
      seniorIds_.Add(other.seniorIds_);
      if (other.Belegungsliste != 0) {
        Belegungsliste = other.Belegungsliste;
      }
      if (other.Anzeige != 0) {
        Anzeige = other.Anzeige;
      }
      if (other.von_ != null) {
        if (von_ == null) {
          Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Von.MergeFrom(other.Von);
      }
      if (other.bis_ != null) {
        if (bis_ == null) {
          Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Bis.MergeFrom(other.Bis);
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10:
          case 8: {
            seniorIds_.AddEntriesFrom(input, _repeated_seniorIds_codec);
            break;
          }
          case 16: {
            Belegungsliste = input.ReadInt32();
            break;
          }
          case 24: {
            Anzeige = input.ReadInt32();
            break;
          }
          case 34: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 42: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 50: {
            Description = input.ReadString();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10:
          case 8: {
            seniorIds_.AddEntriesFrom(ref input, _repeated_seniorIds_codec);
            break;
          }
          case 16: {
            Belegungsliste = input.ReadInt32();
            break;
          }
          case 24: {
            Anzeige = input.ReadInt32();
            break;
          }
          case 34: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 42: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 50: {
            Description = input.ReadString();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptBelegungStationQuery : pb::IMessage<RptBelegungStationQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptBelegungStationQuery> _parser = new pb::MessageParser<RptBelegungStationQuery>(() => new RptBelegungStationQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBelegungStationQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[16]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungStationQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungStationQuery(RptBelegungStationQuery other) : this() {
      station_ = other.station_.Clone();
      vom_ = other.vom_ != null ? other.vom_.Clone() : null;
      description_ = other.description_;
      abwesenheit_ = other.abwesenheit_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungStationQuery Clone() {
      return new RptBelegungStationQuery(this);
    }

    /// <summary>Field number for the "station" field.</summary>
    public const int StationFieldNumber = 1;
    private static readonly pb::FieldCodec<string> _repeated_station_codec
        = pb::FieldCodec.ForString(10);
    private readonly pbc::RepeatedField<string> station_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Station {
      get { return station_; }
    }

    /// <summary>Field number for the "vom" field.</summary>
    public const int VomFieldNumber = 2;
    private global::Google.Protobuf.WellKnownTypes.Timestamp vom_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Vom {
      get { return vom_; }
      set {
        vom_ = value;
      }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 4;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "abwesenheit" field.</summary>
    public const int AbwesenheitFieldNumber = 5;
    private bool abwesenheit_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Abwesenheit {
      get { return abwesenheit_; }
      set {
        abwesenheit_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBelegungStationQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBelegungStationQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!station_.Equals(other.station_)) return false;
      if (!object.Equals(Vom, other.Vom)) return false;
      if (Description != other.Description) return false;
      if (Abwesenheit != other.Abwesenheit) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= station_.GetHashCode();
      if (vom_ != null) hash ^= Vom.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (Abwesenheit != false) hash ^= Abwesenheit.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      station_.WriteTo(output, _repeated_station_codec);
      if (vom_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Vom);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Description);
      }
      if (Abwesenheit != false) {
        output.WriteRawTag(40);
        output.WriteBool(Abwesenheit);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      station_.WriteTo(ref output, _repeated_station_codec);
      if (vom_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Vom);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Description);
      }
      if (Abwesenheit != false) {
        output.WriteRawTag(40);
        output.WriteBool(Abwesenheit);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += station_.CalculateSize(_repeated_station_codec);
      if (vom_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Vom);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (Abwesenheit != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBelegungStationQuery other) {
      if (other == null) {
        return;
      }
      station_.Add(other.station_);
      if (other.vom_ != null) {
        if (vom_ == null) {
          Vom = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Vom.MergeFrom(other.Vom);
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.Abwesenheit != false) {
        Abwesenheit = other.Abwesenheit;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            station_.AddEntriesFrom(input, _repeated_station_codec);
            break;
          }
          case 18: {
            if (vom_ == null) {
              Vom = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Vom);
            break;
          }
          case 34: {
            Description = input.ReadString();
            break;
          }
          case 40: {
            Abwesenheit = input.ReadBool();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            station_.AddEntriesFrom(ref input, _repeated_station_codec);
            break;
          }
          case 18: {
            if (vom_ == null) {
              Vom = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Vom);
            break;
          }
          case 34: {
            Description = input.ReadString();
            break;
          }
          case 40: {
            Abwesenheit = input.ReadBool();
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptBelegungStationZeitraumQuery : pb::IMessage<RptBelegungStationZeitraumQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptBelegungStationZeitraumQuery> _parser = new pb::MessageParser<RptBelegungStationZeitraumQuery>(() => new RptBelegungStationZeitraumQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBelegungStationZeitraumQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[19]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungStationZeitraumQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungStationZeitraumQuery(RptBelegungStationZeitraumQuery other) : this() {
      von_ = other.von_ != null ? other.von_.Clone() : null;
      bis_ = other.bis_ != null ? other.bis_.Clone() : null;
      description_ = other.description_;
      zusatzInfo_ = other.zusatzInfo_;
      filter_ = other.filter_;
      station_ = other.station_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungStationZeitraumQuery Clone() {
      return new RptBelegungStationZeitraumQuery(this);
    }

    /// <summary>Field number for the "von" field.</summary>
    public const int VonFieldNumber = 1;
    private global::Google.Protobuf.WellKnownTypes.Timestamp von_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Von {
      get { return von_; }
      set {
        von_ = value;
      }
    }

    /// <summary>Field number for the "bis" field.</summary>
    public const int BisFieldNumber = 2;
    private global::Google.Protobuf.WellKnownTypes.Timestamp bis_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Bis {
      get { return bis_; }
      set {
        bis_ = value;
      }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 3;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "zusatz_info" field.</summary>
    public const int ZusatzInfoFieldNumber = 4;
    private string zusatzInfo_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ZusatzInfo {
      get { return zusatzInfo_; }
      set {
        zusatzInfo_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "filter" field.</summary>
    public const int FilterFieldNumber = 5;
    private string filter_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Filter {
      get { return filter_; }
      set {
        filter_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "station" field.</summary>
    public const int StationFieldNumber = 6;
    private static readonly pb::FieldCodec<string> _repeated_station_codec
        = pb::FieldCodec.ForString(50);
    private readonly pbc::RepeatedField<string> station_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Station {
      get { return station_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBelegungStationZeitraumQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBelegungStationZeitraumQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Von, other.Von)) return false;
      if (!object.Equals(Bis, other.Bis)) return false;
      if (Description != other.Description) return false;
      if (ZusatzInfo != other.ZusatzInfo) return false;
      if (Filter != other.Filter) return false;
      if(!station_.Equals(other.station_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (von_ != null) hash ^= Von.GetHashCode();
      if (bis_ != null) hash ^= Bis.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (ZusatzInfo.Length != 0) hash ^= ZusatzInfo.GetHashCode();
      if (Filter.Length != 0) hash ^= Filter.GetHashCode();
      hash ^= station_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (von_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Bis);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Description);
      }
      if (ZusatzInfo.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(ZusatzInfo);
      }
      if (Filter.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Filter);
      }
      station_.WriteTo(output, _repeated_station_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (von_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Bis);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Description);
      }
      if (ZusatzInfo.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(ZusatzInfo);
      }
      if (Filter.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Filter);
      }
      station_.WriteTo(ref output, _repeated_station_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (von_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Von);
      }
      if (bis_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Bis);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (ZusatzInfo.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ZusatzInfo);
      }
      if (Filter.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Filter);
      }
      size += station_.CalculateSize(_repeated_station_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBelegungStationZeitraumQuery other) {
      if (other == null) {
        return;
      }
      if (other.von_ != null) {
        if (von_ == null) {
          Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Von.MergeFrom(other.Von);
      }
      if (other.bis_ != null) {
        if (bis_ == null) {
          Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Bis.MergeFrom(other.Bis);
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.ZusatzInfo.Length != 0) {
        ZusatzInfo = other.ZusatzInfo;
      }
      if (other.Filter.Length != 0) {
        Filter = other.Filter;
      }
      station_.Add(other.station_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 18: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 26: {
            Description = input.ReadString();
            break;
          }
          case 34: {
            ZusatzInfo = input.ReadString();
            break;
          }
          case 42: {
            Filter = input.ReadString();
            break;
          }
          case 50: {
            station_.AddEntriesFrom(input, _repeated_station_codec);
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 18: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 26: {
            Description = input.ReadString();
            break;
          }
          case 34: {
            ZusatzInfo = input.ReadString();
            break;
          }
          case 42: {
            Filter = input.ReadString();
            break;
          }
          case 50: {
            station_.AddEntriesFrom(ref input, _repeated_station_codec);
            break;
          }
        }
      }
    }
    #endif

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class RptBelegungAbwesenheitQuery : pb::IMessage<RptBelegungAbwesenheitQuery>
  #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      , pb::IBufferMessage
  #endif
  {
    private static readonly pb::MessageParser<RptBelegungAbwesenheitQuery> _parser = new pb::MessageParser<RptBelegungAbwesenheitQuery>(() => new RptBelegungAbwesenheitQuery());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBelegungAbwesenheitQuery> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[20]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungAbwesenheitQuery() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungAbwesenheitQuery(RptBelegungAbwesenheitQuery other) : this() {
      von_ = other.von_ != null ? other.von_.Clone() : null;
      bis_ = other.bis_ != null ? other.bis_.Clone() : null;
      description_ = other.description_;
      station_ = other.station_.Clone();
      mitGeb_ = other.mitGeb_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungAbwesenheitQuery Clone() {
      return new RptBelegungAbwesenheitQuery(this);
    }

    /// <summary>Field number for the "von" field.</summary>
    public const int VonFieldNumber = 1;
    private global::Google.Protobuf.WellKnownTypes.Timestamp von_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Von {
      get { return von_; }
      set {
        von_ = value;
      }
    }

    /// <summary>Field number for the "bis" field.</summary>
    public const int BisFieldNumber = 2;
    private global::Google.Protobuf.WellKnownTypes.Timestamp bis_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Bis {
      get { return bis_; }
      set {
        bis_ = value;
      }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 3;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "station" field.</summary>
    public const int StationFieldNumber = 4;
    private static readonly pb::FieldCodec<string> _repeated_station_codec
        = pb::FieldCodec.ForString(34);
    private readonly pbc::RepeatedField<string> station_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Station {
      get { return station_; }
    }

    /// <summary>Field number for the "mit_geb" field.</summary>
    public const int MitGebFieldNumber = 5;
    private bool mitGeb_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool MitGeb {
      get { return mitGeb_; }
      set {
        mitGeb_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBelegungAbwesenheitQuery);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBelegungAbwesenheitQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Von, other.Von)) return false;
      if (!object.Equals(Bis, other.Bis)) return false;
      if (Description != other.Description) return false;
      if(!station_.Equals(other.station_)) return false;
      if (MitGeb != other.MitGeb) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (von_ != null) hash ^= Von.GetHashCode();
      if (bis_ != null) hash ^= Bis.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      hash ^= station_.GetHashCode();
      if (MitGeb != false) hash ^= MitGeb.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      output.WriteRawMessage(this);
    #else
      if (von_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Bis);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Description);
      }
      station_.WriteTo(output, _repeated_station_codec);
      if (MitGeb != false) {
        output.WriteRawTag(40);
        output.WriteBool(MitGeb);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (von_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Von);
      }
      if (bis_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Bis);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Description);
      }
      station_.WriteTo(ref output, _repeated_station_codec);
      if (MitGeb != false) {
        output.WriteRawTag(40);
        output.WriteBool(MitGeb);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }
    #endif

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (von_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Von);
      }
      if (bis_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Bis);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      size += station_.CalculateSize(_repeated_station_codec);
      if (MitGeb != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBelegungAbwesenheitQuery other) {
      if (other == null) {
        return;
      }
      if (other.von_ != null) {
        if (von_ == null) {
          Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Von.MergeFrom(other.Von);
      }
      if (other.bis_ != null) {
        if (bis_ == null) {
          Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Bis.MergeFrom(other.Bis);
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      station_.Add(other.station_);
      if (other.MitGeb != false) {
        MitGeb = other.MitGeb;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
      input.ReadRawMessage(this);
    #else
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 18: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 26: {
            Description = input.ReadString();
            break;
          }
          case 34: {
            station_.AddEntriesFrom(input, _repeated_station_codec);
            break;
          }
          case 40: {
            MitGeb = input.ReadBool();
            break;
          }
        }
      }
    #endif
    }

    #if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (von_ == null) {
              Von = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Von);
            break;
          }
          case 18: {
            if (bis_ == null) {
              Bis = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Bis);
            break;
          }
          case 26: {
            Description = input.ReadString();
            break;
          }
          case 34: {
            station_.AddEntriesFrom(ref input, _repeated_station_codec);
            break;
          }
          case 40: {
            MitGeb = input.ReadBool();
            break;
          }
        }
      }
    }
    #endif

  }

}

#endregion Designer generated code
