/*
 * Holds one injection method's settings. These are the washing steps before and after dosing, the
 * washing volume and solvent vial, dilution and derivatization options with their vials and
 * volumes, the sample vial and volume, and the analysis time. Each wash step is a bool flag paired
 * with a separate byte count. Every setting except MethodName and MethodId raises PropertyChanged
 * through the shared helper. Serialize moves exactly those notifying settings through a
 * StreamWrapper, in a fixed order that departs from the declaration order in a few places.
 */
using System;
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
    /// <summary>
    /// 进样模式
    /// </summary>
    public class AutoSamplerMode : ILasMode, INotifyPropertyChanged
    {
        /// <summary>
        /// 进样前清洗瓶清洗
        /// </summary>
        public bool CheckWashingPortBeforeDose
        {
            // First field in Serialize; its count lives in the separate byte
            // WashingPortBeforeDoseNumber, so flag and count are set independently, for example
            // true with a count of 0.
            get { return _checkWashingPortBeforeDose; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "CheckWashingPortBeforeDose", value, ref _checkWashingPortBeforeDose); }
        }

        /// <summary>
        /// 进样瓶清洗
        /// </summary>
        public bool CheckWashingInjectionPortBeforeDose
        {
            // Second stream field; its count is WashingInjectionPortBeforeDoseNumber.
            get { return _checkWashingInjectionPortBeforeDose; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "CheckWashingInjectionPortBeforeDose", value, ref _checkWashingInjectionPortBeforeDose); }
        }

        /// <summary>
        /// 进样前瓶内清洗
        /// </summary>
        public bool CheckSolventWashingInVialBeforeDose
        {
            // Third stream field; the three before-dose flags are written together ahead of their
            // three counts.
            get { return _checkSolventWashingInVialBeforeDose; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "CheckSolventWashingInVialBeforeDose", value, ref _checkSolventWashingInVialBeforeDose); }
        }

        /// <summary>
        /// 进样前清洗瓶清洗次数
        /// </summary>
        public byte WashingPortBeforeDoseNumber
        {
            // Byte count from 0 to 255; the before-dose counts follow the flags in the stream in
            // the same port, injection port, in-vial order.
            get { return _washingPortBeforeDoseNumber; }
            // The notified name matches the property name, so bindings on
            // WashingPortBeforeDoseNumber get the update; the same holds for the other
            // *Number properties below.
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "WashingPortBeforeDoseNumber", value, ref _washingPortBeforeDoseNumber); }
        }

        /// <summary>
        /// 进样前进样瓶清洗次数
        /// </summary>
        public byte WashingInjectionPortBeforeDoseNumber
        {
            get { return _washingInjectionPortBeforeDoseNumber; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "WashingInjectionPortBeforeDoseNumber", value, ref _washingInjectionPortBeforeDoseNumber); }
        }

        /// <summary>
        /// 进样前瓶内清洗次数
        /// </summary>
        public byte SolventWashingInVialBeforeDoseNumber
        {
            get { return _solventWashingInVialBeforeDoseNumber; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "SolventWashingInVialBeforeDoseNumber", value, ref _solventWashingInVialBeforeDoseNumber); }
        }

        /// <summary>
        /// 清洗体积
        /// </summary>
        public ushort WashingVolume
        {
            // Unsigned 16-bit, 0 to 65535, written with AsUInt16 right after the before-dose
            // counts.
            get { return _washingVolume; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "WashingVolume", value, ref _washingVolume); }
        }

        /// <summary>
        /// 瓶罐数
        /// </summary>
        public byte SolventVialNumber
        {
            // Byte written between the washing volume and the two dilution vials.
            get { return _solventVialNumber; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "SolventVialNumber", value, ref _solventVialNumber); }
        }

        /// <summary>
        /// 稀释
        /// </summary>
        public bool Dilution
        {
            // In the stream this flag comes after VialANumber, VialBNumber and EndVolume, not
            // before them as declared, so the dilution block reads vials, end volume, flag,
            // coefficient.
            get { return _dilution; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "Dilution", value, ref _dilution); }
        }

        /// <summary>
        /// 稀释样品瓶A
        /// </summary>
        public byte VialANumber
        {
            // Byte vial numbers, 0 to 255, written as the ninth and tenth fields.
            get { return _vialANumber; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "VialANumber", value, ref _vialANumber); }
        }

        /// <summary>
        /// 稀释样品瓶B
        /// </summary>
        public byte VialBNumber
        {
            get { return _vialBNumber; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "VialBNumber", value, ref _vialBNumber); }
        }

        /// <summary>
        /// 末体积
        /// </summary>
        public float EndVolume
        {
            // Float handled by AsFloat32 with the 10f argument that every float field in this
            // record shares.
            get { return _endVolume; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "EndVolume", value, ref _endVolume); }
        }

        /// <summary>
        /// 稀释系数
        /// </summary>
        public ushort DilutionCoefficient
        {
            // Unsigned 16-bit, written directly after the Dilution flag.
            get { return _dilutionCoefficient; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DilutionCoefficient", value, ref _dilutionCoefficient); }
        }

        /// <summary>
        /// 衍生化体积
        /// </summary>
        public float DerivatizationVolume
        {
            // Float written just before the Derivatization flag, which ReagentVialNumber follows.
            get { return _derivatizationVolume; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "DerivatizationVolume", value, ref _derivatizationVolume); }
        }

        /// <summary>
        /// 衍生
        /// </summary>
        public bool Derivatization
        {
            get { return _derivatization; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "Derivatization", value, ref _derivatization); }
        }

        /// <summary>
        /// 衍生试剂瓶
        /// </summary>
        public byte ReagentVialNumber
        {
            get { return _reagentVialNumber; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "ReagentVialNumber", value, ref _reagentVialNumber); }
        }

        /// <summary>
        /// 装样操作
        /// </summary>
        public bool CheckSampling
        {
            // Serialized after VialNumber and SampleVolume, the reverse of the declaration order,
            // so the sample block reads vial, volume, flag.
            get { return _checkSampling; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "CheckSampling", value, ref _checkSampling); }
        }

        /// <summary>
        /// 装样体积
        /// </summary>
        public float SampleVolume
        {
            get { return _sampleVolume; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "SampleVolume", value, ref _sampleVolume); }
        }

        /// <summary>
        /// 样品瓶号
        /// </summary>
        public byte VialNumber
        {
            get { return _vialNumber; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "VialNumber", value, ref _vialNumber); }
        }

        /// <summary>
        /// 进样后清洗瓶清洗
        /// </summary>
        public byte WashingPortAfterDoseNumber
        {
            // The after-dose counts come before their flags both here and in the stream, the
            // opposite of the before-dose block, where the flags lead.
            get { return _washingPortAfterDoseNumber; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "WashingPortAfterDoseNumber", value, ref _washingPortAfterDoseNumber); }
        }

        /// <summary>
        /// 进样后进样瓶清洗
        /// </summary>
        public byte WashingInjectionPortAfterDoseNumber
        {
            get { return _washingInjectionPortAfterDoseNumber; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "WashingInjectionPortAfterDoseNumber", value, ref _washingInjectionPortAfterDoseNumber); }
        }

        /// <summary>
        /// 进样后瓶内清洗
        /// </summary>
        public byte SolventWashingInVialAfterDoseNumber
        {
            get { return _solventWashingInVialAfterDoseNumber; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "SolventWashingInVialAfterDoseNumber", value, ref _solventWashingInVialAfterDoseNumber); }
        }

        /// <summary>
        /// 进样后清洗瓶清洗
        /// </summary>
        public bool CheckWashingPortAfterDose
        {
            // The three after-dose flags follow the after-dose counts in the stream, in the same
            // port, injection port, in-vial order.
            get { return _checkWashingPortAfterDose; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "CheckWashingPortAfterDose", value, ref _checkWashingPortAfterDose); }
        }

        /// <summary>
        /// 进样后进样瓶清洗
        /// </summary>
        public bool CheckWashingInjectionPortAfterDose
        {
            get { return _checkWashingInjectionPortAfterDose; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "CheckWashingInjectionPortAfterDose", value, ref _checkWashingInjectionPortAfterDose); }
        }

        /// <summary>
        /// 进样后瓶内清洗
        /// </summary>
        public bool CheckSolventWashingInVialAfterDose
        {
            get { return _checkSolventWashingInVialAfterDose; }
            set { PropertyChangedHelper.Raise(PropertyChanged, this, "CheckSolventWashingInVialAfterDose", value, ref _checkSolventWashingInVialAfterDose); }
        }

        /// <summary>
        /// 分析时间
        /// </summary>
        public ushort AnalysisTime
        {
            // Unsigned 16-bit, 0 to 65535, and the last field Serialize handles.
            get
            {
                return _analysisTime;
            }
            set
            {
                PropertyChangedHelper.Raise(PropertyChanged, this, "AnalysisTime", value, ref _analysisTime);
            }
        }

        /// <summary>
        /// Plain auto-property: no PropertyChanged, no Serialize call, and null until assigned.
        /// </summary>
        public String MethodName { get; set; }

        /// <summary>
        /// Like MethodName: not notified, not serialized, null by default.
        /// </summary>
        public String MethodId { get; set; }

        /// <summary>
        /// Null until a listener subscribes; every notifying setter passes its current value to the
        /// helper.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Serialize
        /// <summary>
        /// Serialize
        /// </summary>
        /// <param name="stream"></param>
        public void Serialize(StreamWrapper stream)
        {
            // The call order is the record layout of 26 fields, starting with the three
            // before-dose flags; reordering, adding or dropping a call shifts every later field.
            // Each call gets a getter and a setter, so incoming values go through the notifying
            // setters.
            stream.AsBool(()=>CheckWashingPortBeforeDose,val=>CheckWashingPortBeforeDose=val);
            stream.AsBool(()=>CheckWashingInjectionPortBeforeDose,val=>CheckWashingInjectionPortBeforeDose=val);
            stream.AsBool(()=>CheckSolventWashingInVialBeforeDose,val=>CheckSolventWashingInVialBeforeDose=val);
            stream.AsByte(()=>WashingPortBeforeDoseNumber,val=>{WashingPortBeforeDoseNumber=val;});
            stream.AsByte(()=>WashingInjectionPortBeforeDoseNumber,val=>{WashingInjectionPortBeforeDoseNumber=val;});
            stream.AsByte(()=>SolventWashingInVialBeforeDoseNumber,val=>{SolventWashingInVialBeforeDoseNumber= val;});
            // AsUInt16 appears three times, for WashingVolume, DilutionCoefficient and
            // AnalysisTime.
            stream.AsUInt16(()=>WashingVolume,val=>WashingVolume=val);
            stream.AsByte(()=>SolventVialNumber,val=>{SolventVialNumber=val;});
            stream.AsByte(()=>VialANumber,val=>{VialANumber=val;});
            stream.AsByte(()=>VialBNumber,val=>{VialBNumber=val;});
            // EndVolume precedes the Dilution flag here although the property is declared after
            // it.
            stream.AsFloat32(()=>EndVolume,val=>EndVolume=val,10f);
            stream.AsBool(()=>Dilution,val=>Dilution=val);
            stream.AsUInt16(()=>DilutionCoefficient,val=>DilutionCoefficient=val);
            stream.AsFloat32(()=>DerivatizationVolume,val=>DerivatizationVolume=val,10f);
            stream.AsBool(()=>Derivatization,val=>Derivatization=val);
            stream.AsByte(()=>ReagentVialNumber,val=>{ReagentVialNumber=val;});
            // VialNumber and SampleVolume come before CheckSampling, reversing their declaration
            // order.
            stream.AsByte(()=>VialNumber,val=>{VialNumber=val;});
            stream.AsFloat32(()=>SampleVolume,val=>SampleVolume=val,10f);
            stream.AsBool(()=>CheckSampling,val=>CheckSampling=val);
            // From here on, each after-dose count precedes its flag.
            stream.AsByte(()=>WashingPortAfterDoseNumber,val=>{WashingPortAfterDoseNumber=val;});
            stream.AsByte(()=>WashingInjectionPortAfterDoseNumber,val=>{WashingInjectionPortAfterDoseNumber=val;});
            stream.AsByte(()=>SolventWashingInVialAfterDoseNumber,val=>{SolventWashingInVialAfterDoseNumber=val;});
            stream.AsBool(()=>CheckWashingPortAfterDose,val=>CheckWashingPortAfterDose=val);
            stream.AsBool(()=>CheckWashingInjectionPortAfterDose,val=>CheckWashingInjectionPortAfterDose=val);
            stream.AsBool(()=>CheckSolventWashingInVialAfterDose,val=>CheckSolventWashingInVialAfterDose=val);
            // Final field; anything appended to the record goes after it.
            stream.AsUInt16(()=>AnalysisTime,val=>AnalysisTime=val);
        }

        #endregion

        /// <summary>
        /// 进样前清洗瓶清洗
        /// </summary>
        private bool _checkWashingPortBeforeDose;

        /// <summary>
        /// 进样瓶清洗
        /// </summary>
        private bool _checkWashingInjectionPortBeforeDose;

        /// <summary>
        /// 进样前瓶内清洗
        /// </summary>
        private bool _checkSolventWashingInVialBeforeDose;

        /// <summary>
        /// 进样前清洗瓶清洗次数
        /// </summary>
        private byte _washingPortBeforeDoseNumber;

        /// <summary>
        /// 进样前进样瓶清洗次数
        /// </summary>
        private byte _washingInjectionPortBeforeDoseNumber;

        /// <summary>
        /// 进样前瓶内清洗次数
        /// </summary>
        private byte _solventWashingInVialBeforeDoseNumber;

        /// <summary>
        /// 清洗体积
        /// </summary>
        private ushort _washingVolume;

        /// <summary>
        /// 瓶罐数
        /// </summary>
        private byte _solventVialNumber;

        /// <summary>
        /// 稀释
        /// </summary>
        private bool _dilution;

        /// <summary>
        /// 稀释样品瓶A
        /// </summary>
        private byte _vialANumber;

        /// <summary>
        /// 稀释样品瓶B
        /// </summary>
        private byte _vialBNumber;

        /// <summary>
        /// 末体积
        /// </summary>
        private float _endVolume;

        /// <summary>
        /// 稀释系数
        /// </summary>
        private ushort _dilutionCoefficient;

        /// <summary>
        /// 衍生化
        /// </summary>
        private bool _derivatization;

        /// <summary>
        /// 衍生化体积
        /// </summary>
        private float _derivatizationVolume;

        /// <summary>
        /// 衍生试剂瓶
        /// </summary>
        private byte _reagentVialNumber;

        /// <summary>
        /// 装样操作
        /// </summary>
        private bool _checkSampling;

        /// <summary>
        /// 装样体积
        /// </summary>
        private float _sampleVolume;

        /// <summary>
        /// 样品瓶号
        /// </summary>
        private byte _vialNumber;

        /// <summary>
        /// 进样后清洗瓶清洗
        /// </summary>
        private byte _washingPortAfterDoseNumber;

        /// <summary>
        /// 进样后进样瓶清洗
        /// </summary>
        private byte _washingInjectionPortAfterDoseNumber;

        /// <summary>
        /// 进样后瓶内清洗
        /// </summary>
        private byte _solventWashingInVialAfterDoseNumber;

        /// <summary>
        /// 进样后清洗瓶清洗
        /// </summary>
        private bool _checkWashingPortAfterDose;

        /// <summary>
        /// 进样后进样瓶清洗
        /// </summary>
        private bool _checkWashingInjectionPortAfterDose;

        /// <summary>
        /// 进样后瓶内清洗
        /// </summary>
        private bool _checkSolventWashingInVialAfterDose;

        /// <summary>
        /// 分析时间
        /// </summary>
        private ushort _analysisTime;

        /// <summary>
        /// 模式选择
        /// </summary>
        private bool _modeFlag;
    }
}
