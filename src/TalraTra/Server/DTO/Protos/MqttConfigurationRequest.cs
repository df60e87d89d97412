using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using System.CodeDom.Compiler;
using System.Diagnostics;
using FieldCodec = Google.Protobuf.FieldCodec;

namespace TalraTra.Server.DTO.Protos;

[DebuggerDisplay("{ToString(),nq}")]
public sealed class MqttConfigurationRequest : IMessage<MqttConfigurationRequest>, IBufferMessage
{
    private static readonly MessageParser<MqttConfigurationRequest> _parser =
        new(() => new MqttConfigurationRequest());
    private UnknownFieldSet _unknownFields;
    private static readonly FieldCodec<string> _repeated_customerCodes_codec = FieldCodec.ForString(10);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageParser<MqttConfigurationRequest> Parser { get { return _parser; } }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor {
        get { return DcaReflection.Descriptor.MessageTypes[56]; }
    }
        
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor {
        get { return Descriptor; }
    }
        
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public MqttConfigurationRequest() {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public MqttConfigurationRequest(MqttConfigurationRequest other) : this() {
        customerCodes_ = other.customerCodes_.Clone();
        identifier_ = other.identifier_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public MqttConfigurationRequest Clone() {
        return new MqttConfigurationRequest(this);
    }

    /// <summary>Field number for the "customerCodes" field.</summary>
    public const int CustomerCodesFieldNumber = 1;
    private readonly RepeatedField<string> customerCodes_ = [];
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public RepeatedField<string> CustomerCodes {
        get { return customerCodes_; }
    }

    /// <summary>Field number for the "identifier" field.</summary>
    public const int IdentifierFieldNumber = 2;
    private string identifier_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string Identifier {
        get { return identifier_; }
        set {
            identifier_ = ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
        return Equals(other as MqttConfigurationRequest);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool Equals(MqttConfigurationRequest other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
        if(!customerCodes_.Equals(other.customerCodes_)) return false;
        if (Identifier != other.Identifier) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override int GetHashCode() {
        var hash = 1;
        hash ^= customerCodes_.GetHashCode();
        if (Identifier.Length != 0) hash ^= Identifier.GetHashCode();
        if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override string ToString() {
        return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output) {
        output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output) {
        customerCodes_.WriteTo(ref output, _repeated_customerCodes_codec);
        if (Identifier.Length != 0) {
            output.WriteRawTag(18);
            output.WriteString(Identifier);
        }
        if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int CalculateSize() {
        var size = 0;
        size += customerCodes_.CalculateSize(_repeated_customerCodes_codec);
        if (Identifier.Length != 0) {
            size += 1 + CodedOutputStream.ComputeStringSize(Identifier);
        }
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(MqttConfigurationRequest other) {
        if (other == null) {
            return;
        }
        customerCodes_.Add(other.customerCodes_);
        if (other.Identifier.Length != 0) {
            Identifier = other.Identifier;
        }
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input) {
        input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
        uint tag;
        while ((tag = input.ReadTag()) != 0) {
            if ((tag & 7) == 4) {
              // Abort on any end group tag.
              return;
            }
            switch(tag) {
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 10: {
                    customerCodes_.AddEntriesFrom(ref input, _repeated_customerCodes_codec);
                    break;
                }
                case 18: {
                    Identifier = input.ReadString();
                    break;
                }
            }
        }
    }
}
