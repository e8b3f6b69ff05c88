/*
 * Holds a query message with optional Von and Bis timestamps, a Description string and a PSS
 * integer, and converts it to and from the protobuf wire format. Parsing goes through Parser or
 * MergeFrom(CodedInputStream) into InternalMergeFrom; writing goes through WriteTo into
 * InternalWriteTo. CalculateSize has to return exactly the byte count InternalWriteTo produces. A
 * null timestamp, an empty Description or a zero PSS is treated as absent: it is not written, not
 * hashed and not copied by a merge, while unrecognised tags are kept in _unknownFields and written
 * back unchanged.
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
  /// RptBelegungPflegestufeWechselQuery
  ///</summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class RptBelegungPflegestufeWechselQuery : pb::IMessage<RptBelegungPflegestufeWechselQuery>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Null until an unknown tag is parsed or merged in; while null it contributes nothing to
    /// output, size or hash.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Shared parser; its factory gives each parse a fresh empty instance.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RptBelegungPflegestufeWechselQuery> Parser { get { return _parser; } }

    /// <summary>
    /// Entry 18 of the QueriesReflection descriptor's message list; the index must match this
    /// message's position there, or reflection and JSON output would describe the wrong fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ixletor.Reporting.Queries.QueriesReflection.Descriptor.MessageTypes[18]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungPflegestufeWechselQuery() {
    }

    /// <summary>
    /// Deep copy: Von and Bis are cloned when present, so changing a timestamp on one instance
    /// leaves the other untouched, and a null timestamp stays null; Description and PSS are
    /// immutable or value types, so assigning them is enough.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungPflegestufeWechselQuery(RptBelegungPflegestufeWechselQuery other) : this() {
      von_ = other.von_ != null ? other.von_.Clone() : null;
      bis_ = other.bis_ != null ? other.bis_.Clone() : null;
      description_ = other.description_;
      pSS_ = other.pSS_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RptBelegungPflegestufeWechselQuery Clone() {
      return new RptBelegungPflegestufeWechselQuery(this);
    }

    /// <summary>Field number for the "Von" field.</summary>
    public const int VonFieldNumber = 1;
    /// <summary>
    /// Null means Von is absent, and the setter accepts null to clear it; Von and Bis are set,
    /// written and merged independently of each other.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp von_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Von {
      get { return von_; }
      set {
        von_ = value;
      }
    }

    /// <summary>Field number for the "Bis" field.</summary>
    public const int BisFieldNumber = 2;
    /// <summary>
    /// Same handling as Von: null means absent, and a null Bis is skipped in writing, sizing,
    /// hashing and merging.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp bis_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Bis {
      get { return bis_; }
      set {
        bis_ = value;
      }
    }

    /// <summary>Field number for the "Description" field.</summary>
    public const int DescriptionFieldNumber = 3;
    /// <summary>
    /// Starts empty, and the setter throws on null through CheckNotNull, so Description.Length can
    /// be read everywhere below without a null check.
    /// </summary>
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "PSS" field.</summary>
    public const int PSSFieldNumber = 4;
    /// <summary>
    /// Encoded as an int32 varint: 0 is not written, small positive values take one byte after the
    /// tag, and negative values take 10.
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
      return Equals(other as RptBelegungPflegestufeWechselQuery);
    }

    /// <summary>
    /// Compares Von and Bis through object.Equals, so two nulls are equal but null and a zero
    /// Timestamp are not; then it compares Description, PSS and the unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RptBelegungPflegestufeWechselQuery other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Von, other.Von)) return false;
      if (!object.Equals(Bis, other.Bis)) return false;
      if (Description != other.Description) return false;
      if (PSS != other.PSS) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// XORs in only non-default fields, mirroring what InternalWriteTo skips, so two messages that
    /// Equals treats as equal get the same hash.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (von_ != null) hash ^= Von.GetHashCode();
      if (bis_ != null) hash ^= Bis.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (PSS != 0) hash ^= PSS.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    /// <summary>
    /// Tags are field number times 8 plus wire type: Von is field 1, length-delimited (1*8+2 = 10);
    /// Bis is field 2 (18); Description is field 3 (3*8+2 = 26); PSS is field 4, varint (4*8+0 =
    /// 32).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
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
      if (PSS != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(PSS);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must count exactly what InternalWriteTo writes; each tag is below 128, so it costs one byte.
    /// Example: PSS -1 costs 1 + 10 = 11 bytes, and an instance with every field at its default and
    /// no unknown fields has size 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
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
      if (PSS != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PSS);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges other in: timestamps merge into existing or newly created ones, and Description and
    /// PSS are copied only when non-default, so merging cannot clear them. A null other is ignored.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RptBelegungPflegestufeWechselQuery other) {
      if (other == null) {
        return;
      }
      if (other.von_ != null) {
        if (von_ == null) {
          // Gives this message its own Timestamp before merging, so it never shares other's
          // instance.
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
      if (other.PSS != 0) {
        PSS = other.PSS;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Parses onto the current state; fields already set remain unless the input carries
    /// replacements.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    /// <summary>
    /// Loops until ReadTag returns 0 at the end of input. A repeated Description or PSS tag keeps
    /// the last value; a repeated timestamp tag merges into the earlier one. Tags not handled
    /// below, including field numbers this message does not define, go to _unknownFields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 marks the end of a group, so the enclosing reader takes over from here.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A second Von record merges into the timestamp read earlier instead of replacing it.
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
          case 32: {
            PSS = input.ReadInt32();
            break;
          }
        }
      }
    }

    /// <summary>
    /// Built once per type; its factory hands each parse a new empty instance, so parsed state
    /// never leaks between calls.
    /// </summary>
    private static readonly pb::MessageParser<RptBelegungPflegestufeWechselQuery> _parser = new pb::MessageParser<RptBelegungPflegestufeWechselQuery>(() => new RptBelegungPflegestufeWechselQuery());
  }

  #endregion

}

#endregion Designer generated code
