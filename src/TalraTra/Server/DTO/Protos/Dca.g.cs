#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace TalraTra.Server.DTO.Protos {
  #region Messages

  /// <summary>
  /// A device discovery query
  /// </summary>
  public sealed partial class DiscoveryBrandRule : pb::IMessage<DiscoveryBrandRule>, pb::IBufferMessage {
    private static readonly pb::MessageParser<DiscoveryBrandRule> _parser = new pb::MessageParser<DiscoveryBrandRule>(() => new DiscoveryBrandRule());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<DiscoveryBrandRule> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::TalraTra.Server.DTO.Protos.DcaReflection.Descriptor.MessageTypes[23]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DiscoveryBrandRule() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DiscoveryBrandRule(DiscoveryBrandRule other) : this() {
      brand_ = other.brand_;
      macAddresses_ = other.macAddresses_.Clone();
      discoveryOids_ = other.discoveryOids_.Clone();
      modelOids_ = other.modelOids_.Clone();
      discoveryModelRules_ = other.discoveryModelRules_.Clone();
      wakeUpOids_ = other.wakeUpOids_.Clone();
      overridesDiscoveryRules_ = other.overridesDiscoveryRules_.Clone();
      productNumberRules_ = other.productNumberRules_ != null ? other.productNumberRules_.Clone() : null;
      specificModelRules_ = other.specificModelRules_ != null ? other.specificModelRules_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public DiscoveryBrandRule Clone() {
      return new DiscoveryBrandRule(this);
    }

    /// <summary>Field number for the "Brand" field.</summary>
    public const int BrandFieldNumber = 1;
    private string brand_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Brand {
      get { return brand_; }
      set {
        brand_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "MacAddresses" field.</summary>
    public const int MacAddressesFieldNumber = 2;
    private static readonly pb::FieldCodec<string> _repeated_macAddresses_codec
        = pb::FieldCodec.ForString(18);
    private readonly pbc::RepeatedField<string> macAddresses_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> MacAddresses {
      get { return macAddresses_; }
    }

    /// <summary>Field number for the "DiscoveryOids" field.</summary>
    public const int DiscoveryOidsFieldNumber = 3;
    private static readonly pb::FieldCodec<string> _repeated_discoveryOids_codec
        = pb::FieldCodec.ForString(26);
    private readonly pbc::RepeatedField<string> discoveryOids_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> DiscoveryOids {
      get { return discoveryOids_; }
    }

    /// <summary>Field number for the "ModelOids" field.</summary>
    public const int ModelOidsFieldNumber = 4;
    private static readonly pb::FieldCodec<string> _repeated_modelOids_codec
        = pb::FieldCodec.ForString(34);
    private readonly pbc::RepeatedField<string> modelOids_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> ModelOids {
      get { return modelOids_; }
    }

    /// <summary>Field number for the "DiscoveryModelRules" field.</summary>
    public const int DiscoveryModelRulesFieldNumber = 5;
    private static readonly pb::FieldCodec<global::TalraTra.Server.DTO.Protos.DiscoveryModelRule> _repeated_discoveryModelRules_codec
        = pb::FieldCodec.ForMessage(42, global::TalraTra.Server.DTO.Protos.DiscoveryModelRule.Parser);
    private readonly pbc::RepeatedField<global::TalraTra.Server.DTO.Protos.DiscoveryModelRule> discoveryModelRules_ = new pbc::RepeatedField<global::TalraTra.Server.DTO.Protos.DiscoveryModelRule>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::TalraTra.Server.DTO.Protos.DiscoveryModelRule> DiscoveryModelRules {
      get { return discoveryModelRules_; }
    }

    /// <summary>Field number for the "WakeUpOids" field.</summary>
    public const int WakeUpOidsFieldNumber = 6;
    private static readonly pb::FieldCodec<string> _repeated_wakeUpOids_codec
        = pb::FieldCodec.ForString(50);
    private readonly pbc::RepeatedField<string> wakeUpOids_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> WakeUpOids {
      get { return wakeUpOids_; }
    }

    /// <summary>Field number for the "OverridesDiscoveryRules" field.</summary>
    public const int OverridesDiscoveryRulesFieldNumber = 7;
    private static readonly pb::FieldCodec<global::TalraTra.Server.DTO.Protos.OverridesDiscoveryRule> _repeated_overridesDiscoveryRules_codec
        = pb::FieldCodec.ForMessage(58, global::TalraTra.Server.DTO.Protos.OverridesDiscoveryRule.Parser);
    private readonly pbc::RepeatedField<global::TalraTra.Server.DTO.Protos.OverridesDiscoveryRule> overridesDiscoveryRules_ = new pbc::RepeatedField<global::TalraTra.Server.DTO.Protos.OverridesDiscoveryRule>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::TalraTra.Server.DTO.Protos.OverridesDiscoveryRule> OverridesDiscoveryRules {
      get { return overridesDiscoveryRules_; }
    }

    /// <summary>Field number for the "ProductNumberRules" field.</summary>
    public const int ProductNumberRulesFieldNumber = 8;
    private global::TalraTra.Server.DTO.Protos.ExtendedDiscoveryRules productNumberRules_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::TalraTra.Server.DTO.Protos.ExtendedDiscoveryRules ProductNumberRules {
      get { return productNumberRules_; }
      set {
        productNumberRules_ = value;
      }
    }

    /// <summary>Field number for the "SpecificModelRules" field.</summary>
    public const int SpecificModelRulesFieldNumber = 9;
    private global::TalraTra.Server.DTO.Protos.ExtendedDiscoveryRules specificModelRules_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::TalraTra.Server.DTO.Protos.ExtendedDiscoveryRules SpecificModelRules {
      get { return specificModelRules_; }
      set {
        specificModelRules_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as DiscoveryBrandRule);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(DiscoveryBrandRule other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Brand != other.Brand) return false;
      if(!macAddresses_.Equals(other.macAddresses_)) return false;
      if(!discoveryOids_.Equals(other.discoveryOids_)) return false;
      if(!modelOids_.Equals(other.modelOids_)) return false;
      if(!discoveryModelRules_.Equals(other.discoveryModelRules_)) return false;
      if(!wakeUpOids_.Equals(other.wakeUpOids_)) return false;
      if(!overridesDiscoveryRules_.Equals(other.overridesDiscoveryRules_)) return false;
      if (!object.Equals(ProductNumberRules, other.ProductNumberRules)) return false;
      if (!object.Equals(SpecificModelRules, other.SpecificModelRules)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Brand.Length != 0) hash ^= Brand.GetHashCode();
      hash ^= macAddresses_.GetHashCode();
      hash ^= discoveryOids_.GetHashCode();
      hash ^= modelOids_.GetHashCode();
      hash ^= discoveryModelRules_.GetHashCode();
      hash ^= wakeUpOids_.GetHashCode();
      hash ^= overridesDiscoveryRules_.GetHashCode();
      if (productNumberRules_ != null) hash ^= ProductNumberRules.GetHashCode();
      if (specificModelRules_ != null) hash ^= SpecificModelRules.GetHashCode();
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
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Brand.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Brand);
      }
      macAddresses_.WriteTo(ref output, _repeated_macAddresses_codec);
      discoveryOids_.WriteTo(ref output, _repeated_discoveryOids_codec);
      modelOids_.WriteTo(ref output, _repeated_modelOids_codec);
      discoveryModelRules_.WriteTo(ref output, _repeated_discoveryModelRules_codec);
      wakeUpOids_.WriteTo(ref output, _repeated_wakeUpOids_codec);
      overridesDiscoveryRules_.WriteTo(ref output, _repeated_overridesDiscoveryRules_codec);
      if (productNumberRules_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(ProductNumberRules);
      }
      if (specificModelRules_ != null) {
        output.WriteRawTag(74);
        output.WriteMessage(SpecificModelRules);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Brand.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Brand);
      }
      size += macAddresses_.CalculateSize(_repeated_macAddresses_codec);
      size += discoveryOids_.CalculateSize(_repeated_discoveryOids_codec);
      size += modelOids_.CalculateSize(_repeated_modelOids_codec);
      size += discoveryModelRules_.CalculateSize(_repeated_discoveryModelRules_codec);
      size += wakeUpOids_.CalculateSize(_repeated_wakeUpOids_codec);
      size += overridesDiscoveryRules_.CalculateSize(_repeated_overridesDiscoveryRules_codec);
      if (productNumberRules_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ProductNumberRules);
      }
      if (specificModelRules_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SpecificModelRules);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(DiscoveryBrandRule other) {
      if (other == null) {
        return;
      }
      if (other.Brand.Length != 0) {
        Brand = other.Brand;
      }
      macAddresses_.Add(other.macAddresses_);
      discoveryOids_.Add(other.discoveryOids_);
      modelOids_.Add(other.modelOids_);
      discoveryModelRules_.Add(other.discoveryModelRules_);
      wakeUpOids_.Add(other.wakeUpOids_);
      overridesDiscoveryRules_.Add(other.overridesDiscoveryRules_);
      if (other.productNumberRules_ != null) {
        if (productNumberRules_ == null) {
          ProductNumberRules = new global::TalraTra.Server.DTO.Protos.ExtendedDiscoveryRules();
        }
        ProductNumberRules.MergeFrom(other.ProductNumberRules);
      }
      if (other.specificModelRules_ != null) {
        if (specificModelRules_ == null) {
          SpecificModelRules = new global::TalraTra.Server.DTO.Protos.ExtendedDiscoveryRules();
        }
        SpecificModelRules.MergeFrom(other.SpecificModelRules);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            Brand = input.ReadString();
            break;
          }
          case 18: {
            macAddresses_.AddEntriesFrom(ref input, _repeated_macAddresses_codec);
            break;
          }
          case 26: {
            discoveryOids_.AddEntriesFrom(ref input, _repeated_discoveryOids_codec);
            break;
          }
          case 34: {
            modelOids_.AddEntriesFrom(ref input, _repeated_modelOids_codec);
            break;
          }
          case 42: {
            discoveryModelRules_.AddEntriesFrom(ref input, _repeated_discoveryModelRules_codec);
            break;
          }
          case 50: {
            wakeUpOids_.AddEntriesFrom(ref input, _repeated_wakeUpOids_codec);
            break;
          }
          case 58: {
            overridesDiscoveryRules_.AddEntriesFrom(ref input, _repeated_overridesDiscoveryRules_codec);
            break;
          }
          case 66: {
            if (productNumberRules_ == null) {
              ProductNumberRules = new global::TalraTra.Server.DTO.Protos.ExtendedDiscoveryRules();
            }
            input.ReadMessage(ProductNumberRules);
            break;
          }
          case 74: {
            if (specificModelRules_ == null) {
              SpecificModelRules = new global::TalraTra.Server.DTO.Protos.ExtendedDiscoveryRules();
            }
            input.ReadMessage(SpecificModelRules);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// A device discovery query with added Option and Value resolution
  /// </summary>
  public sealed partial class ExtendedDiscoveryRules : pb::IMessage<ExtendedDiscoveryRules>, pb::IBufferMessage {
    private static readonly pb::MessageParser<ExtendedDiscoveryRules> _parser = new pb::MessageParser<ExtendedDiscoveryRules>(() => new ExtendedDiscoveryRules());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ExtendedDiscoveryRules> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::TalraTra.Server.DTO.Protos.DcaReflection.Descriptor.MessageTypes[24]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ExtendedDiscoveryRules() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ExtendedDiscoveryRules(ExtendedDiscoveryRules other) : this() {
      oidCommand_ = other.oidCommand_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ExtendedDiscoveryRules Clone() {
      return new ExtendedDiscoveryRules(this);
    }

    /// <summary>Field number for the "OidCommand" field.</summary>
    public const int OidCommandFieldNumber = 1;
    private static readonly pb::FieldCodec<global::TalraTra.Server.DTO.Protos.ExtendedOidCommand> _repeated_oidCommand_codec
        = pb::FieldCodec.ForMessage(10, global::TalraTra.Server.DTO.Protos.ExtendedOidCommand.Parser);
    private readonly pbc::RepeatedField<global::TalraTra.Server.DTO.Protos.ExtendedOidCommand> oidCommand_ = new pbc::RepeatedField<global::TalraTra.Server.DTO.Protos.ExtendedOidCommand>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::TalraTra.Server.DTO.Protos.ExtendedOidCommand> OidCommand {
      get { return oidCommand_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ExtendedDiscoveryRules);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ExtendedDiscoveryRules other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!oidCommand_.Equals(other.oidCommand_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= oidCommand_.GetHashCode();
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
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      oidCommand_.WriteTo(ref output, _repeated_oidCommand_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += oidCommand_.CalculateSize(_repeated_oidCommand_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ExtendedDiscoveryRules other) {
      if (other == null) {
        return;
      }
      oidCommand_.Add(other.oidCommand_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            oidCommand_.AddEntriesFrom(ref input, _repeated_oidCommand_codec);
            break;
          }
        }
      }
    }

  }

  #endregion


}

#endregion Designer generated code
