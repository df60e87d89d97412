using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using System.CodeDom.Compiler;
using System.Diagnostics;
using FieldCodec = Google.Protobuf.FieldCodec;

namespace TalraTra.Server.DTO.Protos;

[DebuggerDisplay("{ToString(),nq}")]
public sealed class MqttConfigurationResponse : IMessage<MqttConfigurationResponse>, IBufferMessage
{
    private static readonly MessageParser<MqttConfigurationResponse> _parser =
        new(() => new MqttConfigurationResponse());
    private UnknownFieldSet _unknownFields;
    private static readonly FieldCodec<Subscription> _repeated_subscriptions_codec
        = FieldCodec.ForMessage(66, Subscription.Parser);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageParser<MqttConfigurationResponse> Parser { get { return _parser; } }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor {
        get { return DcaReflection.Descriptor.MessageTypes[57]; }
    }
        
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor {
        get { return Descriptor; }
    }
        
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public MqttConfigurationResponse() {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public MqttConfigurationResponse(MqttConfigurationResponse other) : this() {
        clientId_ = other.clientId_;
        caRootPemCert_ = other.caRootPemCert_;
        clientPemCert_ = other.clientPemCert_;
        clientKeyPemCert_ = other.clientKeyPemCert_;
        password_ = other.password_;
        host_ = other.host_;
        port_ = other.port_;
        subscriptions_ = other.subscriptions_.Clone();
        useTls_ = other.useTls_;
        useWss_ = other.useWss_;
        wssUri_ = other.wssUri_;
        autoReconnectDelay_ = other.autoReconnectDelay_;
        username_ = other.username_;
        keepAlivePeriod_ = other.keepAlivePeriod_;
        sslProtocolVersion_ = other.sslProtocolVersion_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public MqttConfigurationResponse Clone() {
        return new MqttConfigurationResponse(this);
    }

    /// <summary>Field number for the "clientId" field.</summary>
    public const int ClientIdFieldNumber = 1;
    private string clientId_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string ClientId {
        get { return clientId_; }
        set {
            clientId_ = ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "caRootPemCert" field.</summary>
    public const int CaRootPemCertFieldNumber = 2;
    private string caRootPemCert_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string CaRootPemCert {
        get { return caRootPemCert_; }
        set {
            caRootPemCert_ = ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "clientPemCert" field.</summary>
    public const int ClientPemCertFieldNumber = 3;
    private string clientPemCert_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string ClientPemCert {
        get { return clientPemCert_; }
        set {
            clientPemCert_ = ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "clientKeyPemCert" field.</summary>
    public const int ClientKeyPemCertFieldNumber = 4;
    private string clientKeyPemCert_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string ClientKeyPemCert {
        get { return clientKeyPemCert_; }
        set {
            clientKeyPemCert_ = ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "password" field.</summary>
    public const int PasswordFieldNumber = 5;
    private string password_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string Password {
        get { return password_; }
        set {
            password_ = ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "host" field.</summary>
    public const int HostFieldNumber = 6;
    private string host_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string Host {
        get { return host_; }
        set {
            host_ = ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "port" field.</summary>
    public const int PortFieldNumber = 7;
    private int port_;
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int Port {
        get { return port_; }
        set {
            port_ = value;
        }
    }

    /// <summary>Field number for the "subscriptions" field.</summary>
    public const int SubscriptionsFieldNumber = 8;
    private readonly RepeatedField<Subscription> subscriptions_ = [];
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public RepeatedField<Subscription> Subscriptions {
        get { return subscriptions_; }
    }

    /// <summary>Field number for the "useTls" field.</summary>
    public const int UseTlsFieldNumber = 9;
    private bool useTls_;
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool UseTls {
        get { return useTls_; }
        set {
            useTls_ = value;
        }
    }

    /// <summary>Field number for the "useWss" field.</summary>
    public const int UseWssFieldNumber = 10;
    private bool useWss_;
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool UseWss {
        get { return useWss_; }
        set {
            useWss_ = value;
        }
    }

    /// <summary>Field number for the "wssUri" field.</summary>
    public const int WssUriFieldNumber = 11;
    private string wssUri_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string WssUri {
        get { return wssUri_; }
        set {
            wssUri_ = ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "autoReconnectDelay" field.</summary>
    public const int AutoReconnectDelayFieldNumber = 12;
    private int autoReconnectDelay_;
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int AutoReconnectDelay {
        get { return autoReconnectDelay_; }
        set {
            autoReconnectDelay_ = value;
        }
    }

    /// <summary>Field number for the "username" field.</summary>
    public const int UsernameFieldNumber = 13;
    private string username_ = "";
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public string Username {
        get { return username_; }
        set {
            username_ = ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "keepAlivePeriod" field.</summary>
    public const int KeepAlivePeriodFieldNumber = 14;
    private int keepAlivePeriod_;
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int KeepAlivePeriod {
        get { return keepAlivePeriod_; }
        set {
            keepAlivePeriod_ = value;
        }
    }

    /// <summary>Field number for the "sslProtocolVersion" field.</summary>
    public const int SslProtocolVersionFieldNumber = 15;
    private int sslProtocolVersion_;
    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int SslProtocolVersion {
        get { return sslProtocolVersion_; }
        set {
            sslProtocolVersion_ = value;
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
        return Equals(other as MqttConfigurationResponse);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool Equals(MqttConfigurationResponse other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
        if (ClientId != other.ClientId) return false;
        if (CaRootPemCert != other.CaRootPemCert) return false;
        if (ClientPemCert != other.ClientPemCert) return false;
        if (ClientKeyPemCert != other.ClientKeyPemCert) return false;
        if (Password != other.Password) return false;
        if (Host != other.Host) return false;
        if (Port != other.Port) return false;
        if(!subscriptions_.Equals(other.subscriptions_)) return false;
        if (UseTls != other.UseTls) return false;
        if (UseWss != other.UseWss) return false;
        if (WssUri != other.WssUri) return false;
        if (AutoReconnectDelay != other.AutoReconnectDelay) return false;
        if (Username != other.Username) return false;
        if (KeepAlivePeriod != other.KeepAlivePeriod) return false;
        if (SslProtocolVersion != other.SslProtocolVersion) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override int GetHashCode() {
        var hash = 1;
        if (ClientId.Length != 0) hash ^= ClientId.GetHashCode();
        if (CaRootPemCert.Length != 0) hash ^= CaRootPemCert.GetHashCode();
        if (ClientPemCert.Length != 0) hash ^= ClientPemCert.GetHashCode();
        if (ClientKeyPemCert.Length != 0) hash ^= ClientKeyPemCert.GetHashCode();
        if (Password.Length != 0) hash ^= Password.GetHashCode();
        if (Host.Length != 0) hash ^= Host.GetHashCode();
        if (Port != 0) hash ^= Port.GetHashCode();
        hash ^= subscriptions_.GetHashCode();
        if (UseTls != false) hash ^= UseTls.GetHashCode();
        if (UseWss != false) hash ^= UseWss.GetHashCode();
        if (WssUri.Length != 0) hash ^= WssUri.GetHashCode();
        if (AutoReconnectDelay != 0) hash ^= AutoReconnectDelay.GetHashCode();
        if (Username.Length != 0) hash ^= Username.GetHashCode();
        if (KeepAlivePeriod != 0) hash ^= KeepAlivePeriod.GetHashCode();
        if (SslProtocolVersion != 0) hash ^= SslProtocolVersion.GetHashCode();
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
        if (ClientId.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(ClientId);
        }
        if (CaRootPemCert.Length != 0) {
            output.WriteRawTag(18);
            output.WriteString(CaRootPemCert);
        }
        if (ClientPemCert.Length != 0) {
            output.WriteRawTag(26);
            output.WriteString(ClientPemCert);
        }
        if (ClientKeyPemCert.Length != 0) {
            output.WriteRawTag(34);
            output.WriteString(ClientKeyPemCert);
        }
        if (Password.Length != 0) {
            output.WriteRawTag(42);
            output.WriteString(Password);
        }
        if (Host.Length != 0) {
            output.WriteRawTag(50);
            output.WriteString(Host);
        }
        if (Port != 0) {
            output.WriteRawTag(56);
            output.WriteInt32(Port);
        }
        subscriptions_.WriteTo(ref output, _repeated_subscriptions_codec);
        if (UseTls != false) {
            output.WriteRawTag(72);
            output.WriteBool(UseTls);
        }
        if (UseWss != false) {
            output.WriteRawTag(80);
            output.WriteBool(UseWss);
        }
        if (WssUri.Length != 0) {
            output.WriteRawTag(90);
            output.WriteString(WssUri);
        }
        if (AutoReconnectDelay != 0) {
            output.WriteRawTag(96);
            output.WriteInt32(AutoReconnectDelay);
        }
        if (Username.Length != 0) {
            output.WriteRawTag(106);
            output.WriteString(Username);
        }
        if (KeepAlivePeriod != 0) {
            output.WriteRawTag(112);
            output.WriteInt32(KeepAlivePeriod);
        }
        if (SslProtocolVersion != 0) {
            output.WriteRawTag(120);
            output.WriteInt32(SslProtocolVersion);
        }
        if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int CalculateSize() {
        var size = 0;
        if (ClientId.Length != 0) {
            size += 1 + CodedOutputStream.ComputeStringSize(ClientId);
        }
        if (CaRootPemCert.Length != 0) {
            size += 1 + CodedOutputStream.ComputeStringSize(CaRootPemCert);
        }
        if (ClientPemCert.Length != 0) {
            size += 1 + CodedOutputStream.ComputeStringSize(ClientPemCert);
        }
        if (ClientKeyPemCert.Length != 0) {
            size += 1 + CodedOutputStream.ComputeStringSize(ClientKeyPemCert);
        }
        if (Password.Length != 0) {
            size += 1 + CodedOutputStream.ComputeStringSize(Password);
        }
        if (Host.Length != 0) {
            size += 1 + CodedOutputStream.ComputeStringSize(Host);
        }
        if (Port != 0) {
            size += 1 + CodedOutputStream.ComputeInt32Size(Port);
        }
        size += subscriptions_.CalculateSize(_repeated_subscriptions_codec);
        if (UseTls != false) {
            size += 1 + 1;
        }
        if (UseWss != false) {
            size += 1 + 1;
        }
        if (WssUri.Length != 0) {
            size += 1 + CodedOutputStream.ComputeStringSize(WssUri);
        }
        if (AutoReconnectDelay != 0) {
            size += 1 + CodedOutputStream.ComputeInt32Size(AutoReconnectDelay);
        }
        if (Username.Length != 0) {
            size += 1 + CodedOutputStream.ComputeStringSize(Username);
        }
        if (KeepAlivePeriod != 0) {
            size += 1 + CodedOutputStream.ComputeInt32Size(KeepAlivePeriod);
        }
        if (SslProtocolVersion != 0) {
            size += 1 + CodedOutputStream.ComputeInt32Size(SslProtocolVersion);
        }
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(MqttConfigurationResponse other) {
        if (other == null) {
            return;
        }
        if (other.ClientId.Length != 0) {
            ClientId = other.ClientId;
        }
        if (other.CaRootPemCert.Length != 0) {
            CaRootPemCert = other.CaRootPemCert;
        }
        if (other.ClientPemCert.Length != 0) {
            ClientPemCert = other.ClientPemCert;
        }
        if (other.ClientKeyPemCert.Length != 0) {
            ClientKeyPemCert = other.ClientKeyPemCert;
        }
        if (other.Password.Length != 0) {
            Password = other.Password;
        }
        if (other.Host.Length != 0) {
            Host = other.Host;
        }
        if (other.Port != 0) {
            Port = other.Port;
        }
        subscriptions_.Add(other.subscriptions_);
        if (other.UseTls != false) {
            UseTls = other.UseTls;
        }
        if (other.UseWss != false) {
            UseWss = other.UseWss;
        }
        if (other.WssUri.Length != 0) {
            WssUri = other.WssUri;
        }
        if (other.AutoReconnectDelay != 0) {
            AutoReconnectDelay = other.AutoReconnectDelay;
        }
        if (other.Username.Length != 0) {
            Username = other.Username;
        }
        if (other.KeepAlivePeriod != 0) {
            KeepAlivePeriod = other.KeepAlivePeriod;
        }
        if (other.SslProtocolVersion != 0) {
            SslProtocolVersion = other.SslProtocolVersion;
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
                    ClientId = input.ReadString();
                    break;
                }
                case 18: {
                    CaRootPemCert = input.ReadString();
                    break;
                }
                case 26: {
                    ClientPemCert = input.ReadString();
                    break;
                }
                case 34: {
                    ClientKeyPemCert = input.ReadString();
                    break;
                }
                case 42: {
                    Password = input.ReadString();
                    break;
                }
                case 50: {
                    Host = input.ReadString();
                    break;
                }
                case 56: {
                    Port = input.ReadInt32();
                    break;
                }
                case 66: {
                    subscriptions_.AddEntriesFrom(ref input, _repeated_subscriptions_codec);
                    break;
                }
                case 72: {
                    UseTls = input.ReadBool();
                    break;
                }
                case 80: {
                    UseWss = input.ReadBool();
                    break;
                }
                case 90: {
                    WssUri = input.ReadString();
                    break;
                }
                case 96: {
                    AutoReconnectDelay = input.ReadInt32();
                    break;
                }
                case 106: {
                    Username = input.ReadString();
                    break;
                }
                case 112: {
                    KeepAlivePeriod = input.ReadInt32();
                    break;
                }
                case 120: {
                    SslProtocolVersion = input.ReadInt32();
                    break;
                }
            }
        }
    }
}
