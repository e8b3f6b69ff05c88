/*
 * Holds a query message and converts it to and from the protobuf wire format. The message has a
 * list of station strings, an optional Vom timestamp, a Description string, a Bemerkung flag and a
 * PSS integer. Parsing enters through Parser or MergeFrom(CodedInputStream) and hands off to
 * InternalMergeFrom; writing goes through WriteTo into InternalWriteTo. CalculateSize must report
 * exactly the bytes InternalWriteTo emits for the same state. Fields left at their default (empty,
 * null, false, zero) are skipped on the wire, in hashing and when merging, so a default field and
 * an absent one look the same, while tags the type does not recognise are kept in _unknownFields
 * and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981, 168
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Ixletor.Reporting.Queries {
  #region Messages

  /// <summary>
  /// RptBelegungPflegestufeQuery
  ///</summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class RptBelegungPflegestufeQuery : pb::IMessage<RptBelegungPflegestufeQuery>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Stays null until an unrecognised field is read or merged in; while null it adds nothing to
    /// the output, the size or the hash.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Shared parser whose factory builds a fresh empty instance for each parse, for example
    /// RptBelegungPflegestufeQuery.Parser.ParseFrom(bytes).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBelegungPflegestufeQuery> Parser { get { return _parser; } }

    /// <summary>
    /// Looks up entry 17 in the message list of the generated QueriesReflection file descriptor;
    /// the index has to match where this message sits in that descriptor, or reflection and JSON
    /// formatting would describe another message's fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[17]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungPflegestufeQuery() {
    }

    /// <summary>
    /// Deep copy: the station list and the Vom timestamp are cloned, so later edits to either
    /// instance do not show in the other, and a null Vom stays null; strings, the bool and the int
    /// are immutable or value types, so assigning them is enough.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungPflegestufeQuery(RptBelegungPflegestufeQuery other) : this() {
      station_ = other.station_.Clone();
      vom_ = other.vom_ != null ? other.vom_.Clone() : null;
      description_ = other.description_;
      bemerkung_ = other.bemerkung_;
      pSS_ = other.pSS_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungPflegestufeQuery Clone() {
      return new RptBelegungPflegestufeQuery(this);
    }

    /// <summary>Field number for the "Station" field.</summary>
    public const int StationFieldNumber = 1;
    /// <summary>
    /// Readonly and never null; with no setter, callers change the list in place through Station,
    /// and each entry is written as its own tag-10 record by _repeated_station_codec.
    /// </summary>
    private readonly pbc::RepeatedField<string> station_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> Station {
      get { return station_; }
    }

    /// <summary>Field number for the "Vom" field.</summary>
    public const int VomFieldNumber = 2;
    /// <summary>
    /// Null means Vom is absent; the setter accepts null, which clears the field so it is neither
    /// written nor hashed.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp vom_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Vom {
      get { return vom_; }
      set {
        vom_ = value;
      }
    }

    /// <summary>Field number for the "Description" field.</summary>
    public const int DescriptionFieldNumber = 4;
    /// <summary>
    /// Starts empty, and the setter rejects null through CheckNotNull (ArgumentNullException), so
    /// Description.Length can be read in sizing, writing and hashing without a null check.
    /// </summary>
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Bemerkung" field.</summary>
    public const int BemerkungFieldNumber = 5;
    private bool bemerkung_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Bemerkung {
      get { return bemerkung_; }
      set {
        bemerkung_ = value;
      }
    }

    /// <summary>Field number for the "PSS" field.</summary>
    public const int PSSFieldNumber = 6;
    /// <summary>
    /// Written as a plain int32 varint, so a negative value takes 10 bytes on the wire, while 0 is
    /// not written at all.
    /// </summary>
    private int pSS_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int PSS {
      get { return pSS_; }
      set {
        pSS_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RptBelegungPflegestufeQuery);
    }

    /// <summary>
    /// Compares field by field: station_ element by element in order, Vom through object.Equals so
    /// two nulls count as equal, then the scalars, and last the unknown fields; the same stations
    /// in a different order make the messages unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBelegungPflegestufeQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!station_.Equals(other.station_)) return false;
      if (!object.Equals(Vom, other.Vom)) return false;
      if (Description != other.Description) return false;
      if (Bemerkung != other.Bemerkung) return false;
      if (PSS != other.PSS) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// XORs in the hash of each field that is not at its default, matching the skips in
    /// InternalWriteTo, so equal messages hash alike; the station list is hashed even when it is
    /// empty.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= station_.GetHashCode();
      if (vom_ != null) hash ^= Vom.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (Bemerkung != false) hash ^= Bemerkung.GetHashCode();
      if (PSS != 0) hash ^= PSS.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Renders the message as JSON for diagnostics; the DebuggerDisplay attribute on the class
    /// shows this text in the debugger.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    /// <summary>
    /// Writes fields in field-number order, each after a tag equal to field number times 8 plus
    /// wire type: Vom is field 2, length-delimited (2*8+2 = 18); Description field 4 (4*8+2 = 34);
    /// Bemerkung field 5, varint (5*8+0 = 40); PSS field 6 (6*8+0 = 48).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // An empty list writes nothing; otherwise every string goes out with its own tag 10 (field
      // 1, length-delimited).
      station_.WriteTo(ref output, _repeated_station_codec);
      if (vom_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Vom);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Description);
      }
      if (Bemerkung != false) {
        output.WriteRawTag(40);
        output.WriteBool(Bemerkung);
      }
      if (PSS != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(PSS);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Has to stay in step with InternalWriteTo. Every tag here is below 128 and so takes one byte,
    /// hence the leading 1. For example, Description "abc" costs 1 tag byte, 1 length byte and 3
    /// bytes, 5 in all; PSS 300 costs 1 plus a 2-byte varint, 3 in all.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += station_.CalculateSize(_repeated_station_codec);
      if (vom_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Vom);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (Bemerkung != false) {
        // One tag byte plus one varint byte; only true reaches this line, and it encodes as a
        // single byte.
        size += 1 + 1;
      }
      if (PSS != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PSS);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Folds other into this instance. Stations are appended with duplicates kept, and Vom is
    /// merged into an existing or new Timestamp. A scalar replaces the current value only when
    /// other's value is non-default, so a merge never resets Description to empty, Bemerkung to
    /// false or PSS to 0. A null other is ignored.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBelegungPflegestufeQuery other) {
      if (other == null) {
        return;
      }
      station_.Add(other.station_);
      if (other.vom_ != null) {
        if (vom_ == null) {
          // Creates the target first so that other's timestamp is merged into an object this
          // message owns, rather than sharing other's instance.
          Vom = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Vom.MergeFrom(other.Vom);
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.Bemerkung != false) {
        Bemerkung = other.Bemerkung;
      }
      if (other.PSS != 0) {
        PSS = other.PSS;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Merges parsed fields onto the current state, so existing data stays unless the input
    /// overwrites it; call Clone or start from a new instance for a clean parse.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of input. A later Description, Bemerkung or
    /// PSS replaces an earlier one, and a later Vom merges into the existing timestamp. Any tag not
    /// handled below goes to _unknownFields through the default branch.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 closes a group, so returning here hands control back to whoever is reading the
      // enclosing group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Appends to the entries already present, so repeated tag-10 records pile up in
            // arrival order.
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
            Bemerkung = input.ReadBool();
            break;
          }
          case 48: {
            PSS = input.ReadInt32();
            break;
          }
        }
      }
    }

    private static readonly pb::MessageParser<RptBelegungPflegestufeQuery> _parser = new pb::MessageParser<RptBelegungPflegestufeQuery>(() => new RptBelegungPflegestufeQuery());
    /// <summary>
    /// Codec for the station entries, bound to tag 10 (field 1, length-delimited); writing, sizing
    /// and parsing all use it, so the three agree on the tag.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_station_codec
        = pb::FieldCodec.ForString(10);
  }

  #endregion

}

#endregion Designer generated code
