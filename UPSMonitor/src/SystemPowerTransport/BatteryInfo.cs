/*
 * Defines the BatteryInfo protocol buffers message, which carries one battery's AC line status, a
 * flag, a life percentage and name, manufacturer and serial strings. PowerInfoReflection builds
 * the file descriptor once in its static constructor, and BatteryInfo.Descriptor reads its first
 * message type from it. WriteTo and CalculateSize must agree field by field, and
 * MergeFrom(CodedInputStream) is their inverse; all three skip fields holding zero or an empty
 * string, the proto3 defaults, and carry unrecognized fields through untouched.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SystemPowerTransport {

  /// <summary>Holder for reflection information generated from PowerInfo.proto</summary>
  public static class PowerInfoReflection {
    #region Descriptor
    private static pbr::FileDescriptor descriptor;

    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    static PowerInfoReflection() {
      // The Base64 text is the serialized description of the .proto file; it is decoded and passed
      // with no dependency files, and the property names listed below must follow the field order
      // it declares.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg9Qb3dlckluZm8ucHJvdG8SFFN5c3RlbVBvd2VyVHJhbnNwb3J0ItgBCgtC",
            "YXR0ZXJ5SW5mbxI8CgRsaW5lGAEgASgOMi4uU3lzdGVtUG93ZXJUcmFuc3Bv",
            "cnQuQmF0dGVyeUluZm8uQUNMaW5lU3RhdHVzEgwKBGZsYWcYAiABKA0SFAoM",
            "bGlmZV9wZXJjZW50GAMgASgNEgwKBG5hbWUYBCABKAkSEwoLbWFudWZhY3R1",
            "cmUYBSABKAkSDgoGc2VyaWFsGAYgASgJIjQKDEFDTGluZVN0YXR1cxILCgdV",
            "TktOT1dOEAASCgoGT05MSU5FEAESCwoHT0ZGTElORRACYgZwcm90bzM="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::SystemPowerTransport.BatteryInfo), global::SystemPowerTransport.BatteryInfo.Parser, new[]{ "Line", "Flag", "LifePercent", "Name", "Manufacture", "Serial" }, null, new[]{ typeof(global::SystemPowerTransport.BatteryInfo.Types.ACLineStatus) }, null)
          }));
    }
    #endregion
  }
  #region Messages
  public sealed class BatteryInfo : pb::IMessage<BatteryInfo> {
    /// <summary>
    /// Each parse starts from a new empty instance that MergeFrom then fills.
    /// </summary>
    private static readonly pb::MessageParser<BatteryInfo> _parser = new pb::MessageParser<BatteryInfo>(() => new BatteryInfo());
    /// <summary>
    /// Stays null until a tag with no known case is read; kept so re-serializing does not lose
    /// those fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    public static pb::MessageParser<BatteryInfo> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Index 0 because the descriptor registers this as its only message type.
      get { return global::SystemPowerTransport.PowerInfoReflection.Descriptor.MessageTypes[0]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public BatteryInfo() {
    }

    /// <summary>
    /// Strings are immutable, so sharing references is a full copy; only the unknown fields need
    /// cloning.
    /// </summary>
    public BatteryInfo(BatteryInfo other) : this() {
      line_ = other.line_;
      flag_ = other.flag_;
      lifePercent_ = other.lifePercent_;
      name_ = other.name_;
      manufacture_ = other.manufacture_;
      serial_ = other.serial_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public BatteryInfo Clone() {
      return new BatteryInfo(this);
    }

    /// <summary>Field number for the "line" field.</summary>
    public const int LineFieldNumber = 1;
    /// <summary>
    /// Zero is ACLineStatus.Unknown, the default that is never written.
    /// </summary>
    private global::SystemPowerTransport.BatteryInfo.Types.ACLineStatus line_ = 0;
    public global::SystemPowerTransport.BatteryInfo.Types.ACLineStatus Line {
      get { return line_; }
      set {
        line_ = value;
      }
    }

    /// <summary>Field number for the "flag" field.</summary>
    public const int FlagFieldNumber = 2;
    private uint flag_;
    public uint Flag {
      get { return flag_; }
      set {
        flag_ = value;
      }
    }

    /// <summary>Field number for the "life_percent" field.</summary>
    public const int LifePercentFieldNumber = 3;
    private uint lifePercent_;
    public uint LifePercent {
      get { return lifePercent_; }
      set {
        lifePercent_ = value;
      }
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 4;
    /// <summary>
    /// Strings start empty, not null, and the setters reject null through CheckNotNull, so the
    /// Length checks below can rely on a non-null value.
    /// </summary>
    private string name_ = "";
    public string Name {
      get { return name_; }
      set {
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "manufacture" field.</summary>
    public const int ManufactureFieldNumber = 5;
    private string manufacture_ = "";
    public string Manufacture {
      get { return manufacture_; }
      set {
        manufacture_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "serial" field.</summary>
    public const int SerialFieldNumber = 6;
    private string serial_ = "";
    public string Serial {
      get { return serial_; }
      set {
        serial_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public override bool Equals(object other) {
      return Equals(other as BatteryInfo);
    }
    public bool Equals(BatteryInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares every field by value, then the unknown field sets, either of which may be null.
      if (Line != other.Line) return false;
      if (Flag != other.Flag) return false;
      if (LifePercent != other.LifePercent) return false;
      if (Name != other.Name) return false;
      if (Manufacture != other.Manufacture) return false;
      if (Serial != other.Serial) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      // Starts at 1 and XORs in only non-default fields, so a message with all defaults and no
      // unknown fields hashes to 1.
      int hash = 1;
      if (Line != 0) hash ^= Line.GetHashCode();
      if (Flag != 0) hash ^= Flag.GetHashCode();
      if (LifePercent != 0) hash ^= LifePercent.GetHashCode();
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      if (Manufacture.Length != 0) hash ^= Manufacture.GetHashCode();
      if (Serial.Length != 0) hash ^= Serial.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Each tag is the field number shifted left three bits OR'd with the wire type: 8 is field 1
    /// as a varint, and 34 is field 4 (4 &lt;&lt; 3 = 32, plus 2) as length-delimited bytes.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (Line != 0) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Line);
      }
      if (Flag != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(Flag);
      }
      if (LifePercent != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(LifePercent);
      }
      if (Name.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Name);
      }
      if (Manufacture.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Manufacture);
      }
      if (Serial.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(Serial);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      // Each tag costs one byte because field numbers below 16 fit in a single varint byte; the
      // conditions mirror WriteTo so the total matches the bytes it writes.
      int size = 0;
      if (Line != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Line);
      }
      if (Flag != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Flag);
      }
      if (LifePercent != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(LifePercent);
      }
      if (Name.Length != 0) {
        // ComputeStringSize counts the UTF-8 bytes plus their length prefix.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (Manufacture.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Manufacture);
      }
      if (Serial.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Serial);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    public void MergeFrom(BatteryInfo other) {
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so merging cannot reset a field back to zero or an
      // empty string.
      if (other.Line != 0) {
        Line = other.Line;
      }
      if (other.Flag != 0) {
        Flag = other.Flag;
      }
      if (other.LifePercent != 0) {
        LifePercent = other.LifePercent;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.Manufacture.Length != 0) {
        Manufacture = other.Manufacture;
      }
      if (other.Serial.Length != 0) {
        Serial = other.Serial;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any unrecognized tag, including a known field number with an unexpected wire type,
            // is stored rather than rejected.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // The raw number is cast without a range check, so a value outside 0 to 2 is kept as
            // an unnamed enum value.
            line_ = (global::SystemPowerTransport.BatteryInfo.Types.ACLineStatus) input.ReadEnum();
            break;
          }
          case 16: {
            // If a field appears twice, the later value replaces the earlier one.
            Flag = input.ReadUInt32();
            break;
          }
          case 24: {
            LifePercent = input.ReadUInt32();
            break;
          }
          case 34: {
            Name = input.ReadString();
            break;
          }
          case 42: {
            Manufacture = input.ReadString();
            break;
          }
          case 50: {
            Serial = input.ReadString();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the BatteryInfo message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static class Types {
      /// <summary>
      /// Unknown is 0 so that an unset line status reads as unknown.
      /// </summary>
      public enum ACLineStatus {
        [pbr::OriginalName("UNKNOWN")] Unknown = 0,
        [pbr::OriginalName("ONLINE")] Online = 1,
        [pbr::OriginalName("OFFLINE")] Offline = 2,
      }

    }
    #endregion

  }

  #endregion
}

#endregion Designer generated code
