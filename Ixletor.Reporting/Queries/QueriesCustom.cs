/*
 * Defines three report query messages, each holding a list of integer ids, a description string
 * and, in two of them, one more integer, encoded in Protocol Buffers binary form. Writing goes
 * from WriteTo through WriteRawMessage into InternalWriteTo. Reading goes from
 * MergeFrom(CodedInputStream) through ReadRawMessage into InternalMergeFrom, which dispatches on
 * each tag. CalculateSize must test exactly the same conditions as InternalWriteTo so that the
 * byte count it reports matches what is written. Each class has one static parser and one static
 * id codec shared by all instances. All other state lives in the instance fields.
 */
#nullable disable
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Ixletor.Reporting.Queries
{
    /// <summary>
    /// Holds a list of person ids (field 1) and a description (field 2). The debugger shows the
    /// JSON text from ToString instead of the type name.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class RptBezugspersonKontaktlisteQuery : IMessage<RptBezugspersonKontaktlisteQuery>, System.IEquatable<RptBezugspersonKontaktlisteQuery>, IDeepCloneable<RptBezugspersonKontaktlisteQuery>, IBufferMessage
    {
        /// <summary>
        /// Each wire tag is the field number shifted left three bits, ORed with the wire type. So
        /// packed field 1 gives 10 and string field 2 gives 18, the values used below.
        /// </summary>
        public const int PersonIdsFieldNumber = 1;
        public const int DescriptionFieldNumber = 2;

        /// <summary>
        /// Each parse builds a fresh empty instance from this factory and then merges the input
        /// into it.
        /// </summary>
        private static readonly MessageParser<RptBezugspersonKontaktlisteQuery> _parser = new(() => new RptBezugspersonKontaktlisteQuery());
        /// <summary>
        /// 10 is field 1 with the length-delimited wire type (1 &lt;&lt; 3 | 2), so the ids are
        /// written packed. For ids {1, 300} the output is tag 10, length 3, one byte for 1 and two
        /// for 300: five bytes in all.
        /// </summary>
        private static readonly FieldCodec<int> _repeated_personIds_codec = FieldCodec.ForInt32(10u);

        /// <summary>
        /// Stays null until an unrecognised field is read or merged in. Equals, GetHashCode,
        /// CalculateSize and InternalWriteTo all accept null here.
        /// </summary>
        private UnknownFieldSet _unknownFields;
        /// <summary>
        /// Callers change the ids through PersonIds and never replace the list. Only the copy
        /// constructor assigns a different list.
        /// </summary>
        private readonly RepeatedField<int> personIds_ = new();
        /// <summary>
        /// Starts empty rather than null, and the setter rejects null, so the Length checks below
        /// never meet a null string.
        /// </summary>
        private string description_ = "";

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<RptBezugspersonKontaktlisteQuery> Parser => _parser;

        /// <summary>
        /// Index 4 must be this message's position in the QueriesReflection descriptor. A wrong
        /// index would make reflection-based tools, such as the JSON formatter behind ToString,
        /// read another message's fields.
        /// </summary>
        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => QueriesReflection.Descriptor.MessageTypes[4];

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RptBezugspersonKontaktlisteQuery()
        {
        }

        /// <summary>
        /// Makes a deep copy. The id list is cloned, so adding to either copy's list leaves the
        /// other unchanged. The string can be shared because strings are immutable.
        /// </summary>
        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RptBezugspersonKontaktlisteQuery(RptBezugspersonKontaktlisteQuery other) : this()
        {
            personIds_ = other.personIds_.Clone();
            description_ = other.description_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RptBezugspersonKontaktlisteQuery Clone() => new RptBezugspersonKontaktlisteQuery(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RepeatedField<int> PersonIds => personIds_;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public string Description
        {
            get => description_;
            // CheckNotNull throws ArgumentNullException on null, which leaves the empty string as
            // the only "unset" value.
            set => description_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other) => Equals(other as RptBezugspersonKontaktlisteQuery);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(RptBezugspersonKontaktlisteQuery other)
        {
            if (other is null) return false;
            if (ReferenceEquals(other, this)) return true;
            if (!personIds_.Equals(other.personIds_)) return false;
            if (Description != other.Description) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            // An empty description is left out of the hash. Equal messages have equal fields, so
            // they always get equal hashes.
            int hash = 1;
            hash ^= personIds_.GetHashCode();
            if (Description.Length != 0) hash ^= Description.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // Writes ids first, then the description, then any preserved unknown fields. The
            // reader below accepts fields in any order.
            personIds_.WriteTo(ref output, _repeated_personIds_codec);
            // A default value is not written: an empty description produces no bytes, and a reader
            // then keeps its own empty default.
            if (Description.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(Description);
            }
            _unknownFields?.WriteTo(ref output);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            // Callers such as ToByteArray size their buffer from this result, and nested messages
            // use it as their length prefix. Each condition here must therefore match
            // InternalWriteTo exactly.
            size += personIds_.CalculateSize(_repeated_personIds_codec);
            // For "abc" this adds 1 tag byte, 1 length byte and 3 content bytes, giving 5.
            if (Description.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Description);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(RptBezugspersonKontaktlisteQuery other)
        {
            // Merging null changes nothing.
            if (other is null) return;
            // Ids are appended, not replaced: merging {1, 2} into {3} gives {3, 1, 2}.
            personIds_.Add(other.personIds_);
            // Only a non-empty description overwrites the current one, so a merge can never reset
            // the description to empty.
            if (other.Description.Length != 0) Description = other.Description;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of the input, which ends the loop.
            while ((tag = input.ReadTag()) != 0)
            {
                // Wire type 4 marks the end of a group. Returning hands control back to the
                // enclosing parser when this message was read as a group.
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    // Tag 8 is field 1 as a single varint and tag 10 is its packed form.
                    // AddEntriesFrom accepts both, so input written in either encoding parses the
                    // same way.
                    case 8:
                    case 10:
                        personIds_.AddEntriesFrom(ref input, _repeated_personIds_codec);
                        break;
                    case 18:
                        // If tag 18 occurs more than once, the last string read wins.
                        Description = input.ReadString();
                        break;
                    default:
                        // Any other field is kept in _unknownFields and written out again at the
                        // end by InternalWriteTo, so unrecognised data survives a read and write
                        // round trip.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Has the same id list and description as above, plus an integer Sorting as field 3.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class RptSeniorListeQuery : IMessage<RptSeniorListeQuery>, System.IEquatable<RptSeniorListeQuery>, IDeepCloneable<RptSeniorListeQuery>, IBufferMessage
    {
        public const int SeniorIdsFieldNumber = 1;
        public const int DescriptionFieldNumber = 2;
        /// <summary>
        /// Field 3 uses the varint wire type, so its tag is 3 &lt;&lt; 3 | 0 = 24.
        /// </summary>
        public const int SortingFieldNumber = 3;

        private static readonly MessageParser<RptSeniorListeQuery> _parser = new(() => new RptSeniorListeQuery());
        private static readonly FieldCodec<int> _repeated_seniorIds_codec = FieldCodec.ForInt32(10u);

        private UnknownFieldSet _unknownFields;
        private readonly RepeatedField<int> seniorIds_ = new();
        private string description_ = "";
        /// <summary>
        /// Zero is both the default and the "not set" state. Nothing records presence, so an
        /// explicit 0 cannot be told apart from an absent field.
        /// </summary>
        private int sorting_;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<RptSeniorListeQuery> Parser => _parser;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => QueriesReflection.Descriptor.MessageTypes[5];

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RptSeniorListeQuery()
        {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RptSeniorListeQuery(RptSeniorListeQuery other) : this()
        {
            seniorIds_ = other.seniorIds_.Clone();
            description_ = other.description_;
            sorting_ = other.sorting_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RptSeniorListeQuery Clone() => new RptSeniorListeQuery(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RepeatedField<int> SeniorIds => seniorIds_;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public string Description
        {
            get => description_;
            set => description_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int Sorting
        {
            get => sorting_;
            // Any int is accepted; the setter does no range check.
            set => sorting_ = value;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other) => Equals(other as RptSeniorListeQuery);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(RptSeniorListeQuery other)
        {
            if (other is null) return false;
            if (ReferenceEquals(other, this)) return true;
            if (!seniorIds_.Equals(other.seniorIds_)) return false;
            if (Description != other.Description) return false;
            if (Sorting != other.Sorting) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= seniorIds_.GetHashCode();
            if (Description.Length != 0) hash ^= Description.GetHashCode();
            // A zero Sorting is left out of the hash, just as it is left out of the output.
            if (Sorting != 0) hash ^= Sorting.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            seniorIds_.WriteTo(ref output, _repeated_seniorIds_codec);
            if (Description.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(Description);
            }
            // Sorting 5 is written as the bytes 24 and 5. A negative value is sign-extended and
            // takes ten bytes after the tag.
            if (Sorting != 0)
            {
                output.WriteRawTag(24);
                output.WriteInt32(Sorting);
            }
            _unknownFields?.WriteTo(ref output);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            size += seniorIds_.CalculateSize(_repeated_seniorIds_codec);
            if (Description.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Description);
            // Sorting 5 adds 1 + 1 = 2 bytes; Sorting -1 adds 1 + 10 = 11 bytes.
            if (Sorting != 0) size += 1 + CodedOutputStream.ComputeInt32Size(Sorting);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(RptSeniorListeQuery other)
        {
            if (other is null) return;
            // As in the other messages, merging concatenates the senior id lists in the order this
            // list then the other.
            seniorIds_.Add(other.seniorIds_);
            if (other.Description.Length != 0) Description = other.Description;
            // Only a non-zero Sorting overwrites, so merging cannot set Sorting back to 0.
            if (other.Sorting != 0) Sorting = other.Sorting;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    case 8:
                    case 10:
                        seniorIds_.AddEntriesFrom(ref input, _repeated_seniorIds_codec);
                        break;
                    case 18:
                        Description = input.ReadString();
                        break;
                    case 24:
                        // If tag 24 occurs more than once, the last value read is kept.
                        Sorting = input.ReadInt32();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Has the same id list and description, plus an integer Month as field 3.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class RptSeniorGeburtstagQuery : IMessage<RptSeniorGeburtstagQuery>, System.IEquatable<RptSeniorGeburtstagQuery>, IDeepCloneable<RptSeniorGeburtstagQuery>, IBufferMessage
    {
        public const int SeniorIdsFieldNumber = 1;
        public const int DescriptionFieldNumber = 2;
        /// <summary>
        /// Month has the same number, type and tag (24) as Sorting in RptSeniorListeQuery. The two
        /// messages therefore have identical wire layouts, and bytes from one parse as the other,
        /// with Month taking Sorting's value.
        /// </summary>
        public const int MonthFieldNumber = 3;

        private static readonly MessageParser<RptSeniorGeburtstagQuery> _parser = new(() => new RptSeniorGeburtstagQuery());
        private static readonly FieldCodec<int> _repeated_seniorIds_codec = FieldCodec.ForInt32(10u);

        private UnknownFieldSet _unknownFields;
        private readonly RepeatedField<int> seniorIds_ = new();
        private string description_ = "";
        /// <summary>
        /// Zero is the default and is never written, so a Month of 0 cannot be told apart from an
        /// absent field.
        /// </summary>
        private int month_;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<RptSeniorGeburtstagQuery> Parser => _parser;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => QueriesReflection.Descriptor.MessageTypes[6];

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RptSeniorGeburtstagQuery()
        {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RptSeniorGeburtstagQuery(RptSeniorGeburtstagQuery other) : this()
        {
            seniorIds_ = other.seniorIds_.Clone();
            description_ = other.description_;
            month_ = other.month_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RptSeniorGeburtstagQuery Clone() => new RptSeniorGeburtstagQuery(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RepeatedField<int> SeniorIds => seniorIds_;

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public string Description
        {
            get => description_;
            set => description_ = ProtoPreconditions.CheckNotNull(value, "value");
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int Month
        {
            get => month_;
            // Stores any int, including 0 or negative values; nothing checks the range.
            set => month_ = value;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other) => Equals(other as RptSeniorGeburtstagQuery);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(RptSeniorGeburtstagQuery other)
        {
            if (other is null) return false;
            if (ReferenceEquals(other, this)) return true;
            if (!seniorIds_.Equals(other.seniorIds_)) return false;
            if (Description != other.Description) return false;
            // Month is compared as a plain int after the ids and description.
            if (Month != other.Month) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= seniorIds_.GetHashCode();
            if (Description.Length != 0) hash ^= Description.GetHashCode();
            // A zero Month is skipped in the hash, which matches the write path skipping it.
            if (Month != 0) hash ^= Month.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override string ToString() => JsonFormatter.ToDiagnosticString(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            seniorIds_.WriteTo(ref output, _repeated_seniorIds_codec);
            if (Description.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(Description);
            }
            // Month 12 is written as the two bytes 24 and 12.
            if (Month != 0)
            {
                output.WriteRawTag(24);
                output.WriteInt32(Month);
            }
            _unknownFields?.WriteTo(ref output);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            size += seniorIds_.CalculateSize(_repeated_seniorIds_codec);
            if (Description.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Description);
            // For Month 12 this adds 1 tag byte plus 1 varint byte, giving 2.
            if (Month != 0) size += 1 + CodedOutputStream.ComputeInt32Size(Month);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(RptSeniorGeburtstagQuery other)
        {
            if (other is null) return;
            seniorIds_.Add(other.seniorIds_);
            if (other.Description.Length != 0) Description = other.Description;
            // A non-zero Month from the other message replaces this one; a zero Month leaves it as
            // it is.
            if (other.Month != 0) Month = other.Month;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if ((tag & 7) == 4) return;
                switch (tag)
                {
                    case 8:
                    case 10:
                        // Packed and unpacked id entries both land here and are appended in the
                        // order they are read.
                        seniorIds_.AddEntriesFrom(ref input, _repeated_seniorIds_codec);
                        break;
                    case 18:
                        Description = input.ReadString();
                        break;
                    case 24:
                        // A later occurrence of tag 24 overwrites an earlier one.
                        Month = input.ReadInt32();
                        break;
                    default:
                        // Tags not listed above, including fields numbered 4 and higher, go into
                        // the unknown field set rather than being dropped.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
