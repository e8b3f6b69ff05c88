#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Ixletor.Reporting.Queries {

  /// <summary>Holder for reflection information generated from Queries/queries.proto</summary>
  public static class QueriesReflection {

    #region Descriptor
    /// <summary>
    /// Set exactly once, by the static constructor, and read only through Descriptor. The CLR runs
    /// that constructor before the first access to any static member, so readers never see this
    /// field unassigned. If the constructor throws, the field stays null, but callers get a
    /// TypeInitializationException instead of a null.
    /// </summary>
    static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Entry point for reflection over the query messages. The message classes listed in the
    /// constructor normally reach their own descriptors through this file descriptor. Because
    /// reading this property first triggers the static constructor, the first caller pays the
    /// one-time cost of parsing and cross-linking.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached instance, so every caller shares one descriptor object. Nothing here
      // rebuilds or checks it.
      get { return descriptor; }
    }
    /// <summary>
    /// Runs once per AppDomain, before the first use of the class, and the CLR guards it against
    /// concurrent callers. The work happens in two steps: decode the embedded bytes, then hand them
    /// to FromGeneratedCode with the dependencies and the CLR type map. The second step needs the
    /// first step's bytes. Any failure here, such as a bad blob or a mismatched type list, makes
    /// the whole class unusable for the rest of the process.
    /// </summary>
    static QueriesReflection() {
      // The fragments are joined before decoding, so the places where the literal is split carry
      // no meaning. Only the concatenated whole has to be valid Base64; otherwise
      // Convert.FromBase64String throws a FormatException. The decoded bytes are a serialized
      // protobuf FileDescriptorProto. The message order and field order inside it must stay in
      // step with the GeneratedClrTypeInfo list below, so this literal cannot be edited on its
      // own.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVRdWVyaWVzL3F1ZXJpZXMucHJvdG8aEHhtbHF1ZXJpZXMucHJvdG8aH2dv",
            "b2dsZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8irAoKFFJlcG9ydFF1ZXJ5",
            "Q29udGFpbmVyEkgKHHJwdF9iZXp1Z3NwZXJzb25fYWRyZXNzbGlzdGUYASAB",
            "KAsyIC5ScHRCZXp1Z3NwZXJzb25BZHJlc3NsaXN0ZVF1ZXJ5SAASSgodcnB0",
            "X2JlenVnc3BlcnNvbl9hZHJlc3NsaXN0ZTIYAiABKAsyIS5ScHRCZXp1Z3Nw",
            "ZXJzb25BZHJlc3NsaXN0ZTJRdWVyeUgAEj4KF3JwdF9iZXp1Z3NwZXJzb25f",
            "c2VuaW9yGAMgASgLMhsuUnB0QmV6dWdzcGVyc29uU2VuaW9yUXVlcnlIABJK",
            "Ch1ycHRfYmV6dWdzcGVyc29uX2tvbnRha3RsaXN0ZRgEIAEoCzIhLlJwdEJl",
            "enVnc3BlcnNvbktvbnRha3RsaXN0ZVF1ZXJ5SAASMAoQcnB0X3Nlbmlvcl9s",
            "aXN0ZRgFIAEoCzIULlJwdFNlbmlvckxpc3RlUXVlcnlIABI6ChVycHRfc2Vu",
            "aW9yX2dlYnVydHN0YWcYBiABKAsyGS5ScHRTZW5pb3JHZWJ1cnRzdGFnUXVl",
            "cnlIABI9ChdycHRfc2VuaW9yX2FsdGVyX2dydXBwZRgHIAEoCzIaLlJwdFNl",
            "bmlvckFsdGVyR3J1cHBlUXVlcnlIABJJCh1ycHRfc2VuaW9yX3ZlcnNpY2hl",
            "cnVuZ19saXN0ZRgIIAEoCzIgLlJwdFNlbmlvclZlcnNpY2hlcnVuZ0xpc3Rl",
            "UXVlcnlIABI+ChdycHRfc2VuaW9yX3ZlcnNpY2hlcnVuZxgJIAEoCzIbLlJw",
            "dFNlbmlvclZlcnNpY2hlcnVuZ1F1ZXJ5SAASRwoccnB0X3Nlbmlvcl9oaWxm",
            "c21pdHRlbF9saXN0ZRgKIAEoCzIfLlJwdFNlbmlvckhpbGZzbWl0dGVsTGlz",
            "dGVRdWVyeUgAEisKDXJwdF92ZXJsZWd1bmcYCyABKAsyEi5ScHRWZXJsZWd1",
            "bmdRdWVyeUgAEjwKFnJwdF9iZWxlZ3VuZ19zdGF0aXN0aWsYDCABKAsyGi5S",
            "cHRCZWxlZ3VuZ1N0YXRpc3Rpa1F1ZXJ5SAASMAoQcnB0X2JlbGVndW5nX3Rh",
            "ZxgNIAEoCzIULlJwdEJlbGVndW5nVGFnUXVlcnlIABI7ChZycHRfYmVsZWd1",
            "bmdfenVfYWJnYW5nGA4gASgLMhkuUnB0QmVsZWd1bmdadUFiZ2FuZ1F1ZXJ5",
            "SAASNAoScnB0X2JlbGVndW5nX2xpc3RlGA8gASgLMhYuUnB0QmVsZWd1bmdM",
            "aXN0ZVF1ZXJ5SAASOAoUcnB0X2JlbGVndW5nX3N0YXRpb24YECABKAsyGC5S",
            "cHRCZWxlZ3VuZ1N0YXRpb25RdWVyeUgAEkAKGHJwdF9iZWxlZ3VuZ19wZmxl",
            "Z2VzdHVmZRgRIAEoCzIcLlJwdEJlbGVndW5nUGZsZWdlc3R1ZmVRdWVyeUgA",
            "Ek8KIHJwdF9iZWxlZ3VuZ19wZmxlZ2VzdHVmZV93ZWNoc2VsGBIgASgLMiMu",
            "UnB0QmVsZWd1bmdQZmxlZ2VzdHVmZVdlY2hzZWxRdWVyeUgAEkkKHXJwdF9i",
            "ZWxlZ3VuZ19zdGF0aW9uX3plaXRyYXVtGBMgASgLMiAuUnB0QmVsZWd1bmdT",
            "dGF0aW9uWmVpdHJhdW1RdWVyeUgAEkAKGHJwdF9iZWxlZ3VuZ19hYndlc2Vu",
            "aGVpdBgUIAEoCzIcLlJwdEJlbGVndW5nQWJ3ZXNlbmhlaXRRdWVyeUgAQgcK",
            "BXF1ZXJ5IlsKH1JwdEJlenVnc3BlcnNvbkFkcmVzc2xpc3RlUXVlcnkSEgoK",
            "cGVyc29uX2lkcxgBIAMoBRITCgtkZXNjcmlwdGlvbhgCIAEoCRIPCgdmaWVs",
            "ZF8yGAMgASgIIksKIFJwdEJlenVnc3BlcnNvbkFkcmVzc2xpc3RlMlF1ZXJ5",
            "EhIKCnBlcnNvbl9pZHMYASADKAUSEwoLZGVzY3JpcHRpb24YAiABKAkiWwoa",
            "UnB0QmV6dWdzcGVyc29uU2VuaW9yUXVlcnkSEgoKcGVyc29uX2lkcxgBIAMo",
            "BRITCgtkZXNjcmlwdGlvbhgCIAEoCRIUCgxhZHJlc3NfZmllbGQYAyABKAgi",
            "SwogUnB0QmV6dWdzcGVyc29uS29udGFrdGxpc3RlUXVlcnkSEgoKcGVyc29u",
            "X2lkcxgBIAMoBRITCgtkZXNjcmlwdGlvbhgCIAEoCSJPChNScHRTZW5pb3JM",
            "aXN0ZVF1ZXJ5EhIKCnNlbmlvcl9pZHMYASADKAUSEwoLZGVzY3JpcHRpb24Y",
            "AiABKAkSDwoHc29ydGluZxgDIAEoBSJSChhScHRTZW5pb3JHZWJ1cnRzdGFn",
            "UXVlcnkSEgoKc2VuaW9yX2lkcxgBIAMoBRITCgtkZXNjcmlwdGlvbhgCIAEo",
            "CRINCgVtb250aBgDIAEoBSJTChlScHRTZW5pb3JBbHRlckdydXBwZVF1ZXJ5",
            "EhIKCnNlbmlvcl9pZHMYASADKAUSEwoLZGVzY3JpcHRpb24YAiABKAkSDQoF",
            "bW9udGgYAyABKAUiSgofUnB0U2VuaW9yVmVyc2ljaGVydW5nTGlzdGVRdWVy",
            "eRISCgpzZW5pb3JfaWRzGAEgAygFEhMKC2Rlc2NyaXB0aW9uGAIgASgJIkUK",
            "GlJwdFNlbmlvclZlcnNpY2hlcnVuZ1F1ZXJ5EhIKCnNlbmlvcl9pZHMYASAD",
            "KAUSEwoLZGVzY3JpcHRpb24YAiABKAkiigEKHlJwdFNlbmlvckhpbGZzbWl0",
            "dGVsTGlzdGVRdWVyeRISCgpzZW5pb3JfaWRzGAEgAygFEhMKC2Rlc2NyaXB0",
            "aW9uGAIgASgJEhMKC2JlemVpY2hudW5nGAMgASgJEhkKEW9ubHlfbm90X3Jl",
            "dHVybmVkGAQgASgIEg8KB3NvcnRpbmcYBSABKAUiTAoRUnB0VmVybGVndW5n",
            "UXVlcnkSNwoFcXVlcnkYASABKAsyKC5UcmFuc2RvazQ1LkRiLlhtbFF1ZXJp",
            "ZXMuVmVybGVndW5nUXVlcnkiwwIKGVJwdEJlbGVndW5nU3RhdGlzdGlrUXVl",
            "cnkSDwoHc3RhdGlvbhgBIAMoCRInCgN2b24YAiABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuVGltZXN0YW1wEicKA2JpcxgDIAEoCzIaLmdvb2dsZS5wcm90b2J1",
            "Zi5UaW1lc3RhbXASGQoRcGZsZWdlc3R1ZmVTeXN0ZW0YBCABKAUSDgoGQWJ3",
            "R2V3GAUgASgCEh0KFWNib0dydXBwaWVydW5nMkdydXBwZRgGIAEoCRIcChRj",
            "Ym9HcnVwcGllcnVuZzJTb25zdBgHIAEoCRIXCg9mcmFHcnVwcGllcnVuZzIY",
            "CCABKAUSEwoLZGVzY3JpcHRpb24YCSABKAkSEwoLZGV0YWlsdGllZmUYCiAB",
            "KAUSGAoQZ3JvdXBfb25fc3RhdGlvbhgLIAEoCCKiAQoTUnB0QmVsZWd1bmdU",
            "YWdRdWVyeRIPCgdzdGF0aW9uGAEgAygJEicKA3ZvbhgCIAEoCzIaLmdvb2ds",
            "ZS5wcm90b2J1Zi5UaW1lc3RhbXASJwoDYmlzGAMgASgLMhouZ29vZ2xlLnBy",
            "b3RvYnVmLlRpbWVzdGFtcBITCgtkZXRhaWx0aWVmZRgEIAEoBRITCgtkZXNj",
            "cmlwdGlvbhgFIAEoCSKSAQoYUnB0QmVsZWd1bmdadUFiZ2FuZ1F1ZXJ5Eg8K",
            "B3N0YXRpb24YASADKAkSJwoDdm9uGAIgASgLMhouZ29vZ2xlLnByb3RvYnVm",
            "LlRpbWVzdGFtcBInCgNiaXMYAyABKAsyGi5nb29nbGUucHJvdG9idWYuVGlt",
            "ZXN0YW1wEhMKC2Rlc2NyaXB0aW9uGAQgASgJIrsBChVScHRCZWxlZ3VuZ0xp",
            "c3RlUXVlcnkSEgoKc2VuaW9yX2lkcxgBIAMoBRIWCg5iZWxlZ3VuZ3NsaXN0",
            "ZRgCIAEoBRIPCgdhbnplaWdlGAMgASgFEicKA3ZvbhgEIAEoCzIaLmdvb2ds",
            "ZS5wcm90b2J1Zi5UaW1lc3RhbXASJwoDYmlzGAUgASgLMhouZ29vZ2xlLnBy",
            "b3RvYnVmLlRpbWVzdGFtcBITCgtkZXNjcmlwdGlvbhgGIAEoCSJ9ChdScHRC",
            "ZWxlZ3VuZ1N0YXRpb25RdWVyeRIPCgdzdGF0aW9uGAEgAygJEicKA3ZvbRgC",
            "IAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASEwoLZGVzY3JpcHRp",
            "b24YBCABKAkSEwoLYWJ3ZXNlbmhlaXQYBSABKAgijAEKG1JwdEJlbGVndW5n",
            "UGZsZWdlc3R1ZmVRdWVyeRIPCgdzdGF0aW9uGAEgAygJEicKA3ZvbRgCIAEo",
            "CzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASEwoLZGVzY3JpcHRpb24Y",
            "BCABKAkSEQoJYmVtZXJrdW5nGAUgASgIEgsKA1BTUxgGIAEoBSKYAQoiUnB0",
            "QmVsZWd1bmdQZmxlZ2VzdHVmZVdlY2hzZWxRdWVyeRInCgN2b24YASABKAsy",
            "Gi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEicKA2JpcxgCIAEoCzIaLmdv",
            "b2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASEwoLZGVzY3JpcHRpb24YAyABKAkS",
            "CwoDUFNTGAQgASgFIr4BCh9ScHRCZWxlZ3VuZ1N0YXRpb25aZWl0cmF1bVF1",
            "ZXJ5EicKA3ZvbhgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXAS",
            "JwoDYmlzGAIgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBITCgtk",
            "ZXNjcmlwdGlvbhgDIAEoCRITCgt6dXNhdHpfaW5mbxgEIAEoCRIOCgZmaWx0",
            "ZXIYBSABKAkSDwoHc3RhdGlvbhgGIAMoCSKmAQobUnB0QmVsZWd1bmdBYndl",
            "c2VuaGVpdFF1ZXJ5EicKA3ZvbhgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5U",
            "aW1lc3RhbXASJwoDYmlzGAIgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVz",
            "dGFtcBITCgtkZXNjcmlwdGlvbhgDIAEoCRIPCgdzdGF0aW9uGAQgAygJEg8K",
            "B21pdF9nZWIYBSABKAhCH6oCHFRyYW5zZG9rNDUuUmVwb3J0aW5nLlF1ZXJp",
            "ZXNiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes, resolves the imported files from the dependency array
      // and then pairs descriptors with CLR types by position. Reading
      // XmlqueriesReflection.Descriptor and TimestampReflection.Descriptor here forces those
      // classes to initialize first. The outer info passes null for file-level enums and
      // extensions and lists 21 message entries. ReportQueryContainer comes first, with 20
      // property names grouped under the oneof "Query", so at most one report query is set at a
      // time. The other 20 entries have no oneofs, enums, extensions or nested types. Each names
      // array must follow field order; for example, RptBelegungStatistikQuery maps 11 names,
      // Station through GroupOnStation.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Ixletor.Db.XmlQueries.XmlqueriesReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.ReportQueryContainer), global::Ixletor.Reporting.Queries.ReportQueryContainer.Parser, new[]{ "RptBezugspersonAdressliste", "RptBezugspersonAdressliste2", "RptBezugspersonSenior", "RptBezugspersonKontaktliste", "RptSeniorListe", "RptSeniorGeburtstag", "RptSeniorAlterGruppe", "RptSeniorVersicherungListe", "RptSeniorVersicherung", "RptSeniorHilfsmittelListe", "RptVerlegung", "RptBelegungStatistik", "RptBelegungTag", "RptBelegungZuAbgang", "RptBelegungListe", "RptBelegungStation", "RptBelegungPflegestufe", "RptBelegungPflegestufeWechsel", "RptBelegungStationZeitraum", "RptBelegungAbwesenheit" }, new[]{ "Query" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBezugspersonAdresslisteQuery), global::Ixletor.Reporting.Queries.RptBezugspersonAdresslisteQuery.Parser, new[]{ "PersonIds", "Description", "Field2" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBezugspersonAdressliste2Query), global::Ixletor.Reporting.Queries.RptBezugspersonAdressliste2Query.Parser, new[]{ "PersonIds", "Description" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBezugspersonSeniorQuery), global::Ixletor.Reporting.Queries.RptBezugspersonSeniorQuery.Parser, new[]{ "PersonIds", "Description", "AdressField" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBezugspersonKontaktlisteQuery), global::Ixletor.Reporting.Queries.RptBezugspersonKontaktlisteQuery.Parser, new[]{ "PersonIds", "Description" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptSeniorListeQuery), global::Ixletor.Reporting.Queries.RptSeniorListeQuery.Parser, new[]{ "SeniorIds", "Description", "Sorting" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptSeniorGeburtstagQuery), global::Ixletor.Reporting.Queries.RptSeniorGeburtstagQuery.Parser, new[]{ "SeniorIds", "Description", "Month" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptSeniorAlterGruppeQuery), global::Ixletor.Reporting.Queries.RptSeniorAlterGruppeQuery.Parser, new[]{ "SeniorIds", "Description", "Month" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptSeniorVersicherungListeQuery), global::Ixletor.Reporting.Queries.RptSeniorVersicherungListeQuery.Parser, new[]{ "SeniorIds", "Description" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptSeniorVersicherungQuery), global::Ixletor.Reporting.Queries.RptSeniorVersicherungQuery.Parser, new[]{ "SeniorIds", "Description" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptSeniorHilfsmittelListeQuery), global::Ixletor.Reporting.Queries.RptSeniorHilfsmittelListeQuery.Parser, new[]{ "SeniorIds", "Description", "Bezeichnung", "OnlyNotReturned", "Sorting" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptVerlegungQuery), global::Ixletor.Reporting.Queries.RptVerlegungQuery.Parser, new[]{ "Query" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBelegungStatistikQuery), global::Ixletor.Reporting.Queries.RptBelegungStatistikQuery.Parser, new[]{ "Station", "Von", "Bis", "PflegestufeSystem", "AbwGew", "CboGruppierung2Gruppe", "CboGruppierung2Sonst", "FraGruppierung2", "Description", "Detailtiefe", "GroupOnStation" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBelegungTagQuery), global::Ixletor.Reporting.Queries.RptBelegungTagQuery.Parser, new[]{ "Station", "Von", "Bis", "Detailtiefe", "Description" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBelegungZuAbgangQuery), global::Ixletor.Reporting.Queries.RptBelegungZuAbgangQuery.Parser, new[]{ "Station", "Von", "Bis", "Description" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBelegungListeQuery), global::Ixletor.Reporting.Queries.RptBelegungListeQuery.Parser, new[]{ "SeniorIds", "Belegungsliste", "Anzeige", "Von", "Bis", "Description" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBelegungStationQuery), global::Ixletor.Reporting.Queries.RptBelegungStationQuery.Parser, new[]{ "Station", "Vom", "Description", "Abwesenheit" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBelegungPflegestufeQuery), global::Ixletor.Reporting.Queries.RptBelegungPflegestufeQuery.Parser, new[]{ "Station", "Vom", "Description", "Bemerkung", "PSS" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBelegungPflegestufeWechselQuery), global::Ixletor.Reporting.Queries.RptBelegungPflegestufeWechselQuery.Parser, new[]{ "Von", "Bis", "Description", "PSS" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBelegungStationZeitraumQuery), global::Ixletor.Reporting.Queries.RptBelegungStationZeitraumQuery.Parser, new[]{ "Von", "Bis", "Description", "ZusatzInfo", "Filter", "Station" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Ixletor.Reporting.Queries.RptBelegungAbwesenheitQuery), global::Ixletor.Reporting.Queries.RptBelegungAbwesenheitQuery.Parser, new[]{ "Von", "Bis", "Description", "Station", "MitGeb" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
