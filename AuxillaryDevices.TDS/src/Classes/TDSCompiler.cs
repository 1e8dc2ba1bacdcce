/*
 * Turns the model's current vial and its method into the byte array of a cadr. Compile flattens
 * the parameters of all the method's stages into one list and appends header values taken from the
 * vial. It then picks the cadr class matching the method type, lets that cadr read the list and
 * returns its WorkArray. Which ids end up in the result depends on the chosen cadr class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Welnovel.Common.CadrWrapper;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.TDS.Classes
{
    /// <summary>
    /// Компилятор параметров хроматографа ТермоДесорбционная система.
    /// </summary>
    public static class TDSCompiler
    {
        /// <summary>
        /// Длина имени.
        /// </summary>
        public const int NameLength = 15;
        /// <summary>
        /// Получить имя.
        /// </summary>
        private static string GetNameStr(TDSVial vial)
        {
            return "ADM";
        }

        /// <summary>
        /// Pads the ASCII bytes of the name with zeros up to NameLength, so a three-byte name
        /// becomes 15 bytes with indices 3 to 14 set to zero. A name of 15 bytes or more is
        /// returned at its own length.
        /// </summary>
        private static byte[] GetName(TDSVial vial)
        {
            var name = GetNameStr(vial);
            var result = System.Text.Encoding.ASCII.GetBytes(name);
            var length = result.Length;
            if (length < NameLength)
            {
                Array.Resize(ref result, NameLength);
                for (; length < NameLength; length++)
                {
                    result[length] = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// A disabled parameter yields 0 whatever its stored value is.
        /// </summary>
        private static float GetValue(Parameter<double> param, bool isEnabled)
        {
            if (!isEnabled)
            {
                return 0;
            }
            return (float)param.Value;
        }

        /// <summary>
        /// Multiplies by 10 and casts, which drops the remainder toward zero: 12.37 becomes 123.7
        /// and then 123.
        /// </summary>
        private static short ToS10(this double value)
        {
            return (short)(value * 10);
        }

        private static short ToS10(this Parameter<double> value)
        {
            return value.Value.ToS10();
        }

        /// <summary>
        /// Casts without a range check, so in the default unchecked context 300 becomes 44.
        /// </summary>
        private static byte ToByte(this int value)
        {
            return (byte)value;
        }

        private static byte ToByte(this Parameter<int> value)
        {
            return value.Value.ToByte();
        }

        /// <summary>
        /// Конвертировать в кадр хроматографа.
        /// </summary>
        public static byte[] Compile(TDSModel model)
        {
            var vial = model.CurrentVial;
            // First throws InvalidOperationException if no method has the vial's MethodId.
            var method = model.Methods.First(a => a.Id == vial.MethodId);
            var list = method.GetStages().SelectMany(tdsStage => tdsStage.Parameters).Cast<IParameter>().ToList();
            // These appended values supply the header that every cadr class begins with.
            // ChromAnalyseTime is declared only by the analysis cadr.
            AddToParamList(list, new FixedAnsiStringParameter(MethodParamId.MethodName, NameLength).Init(), GetNameStr(vial));
            AddToParamList(list, new ByteIntParameter(MethodParamId.VialNumber).Init(), vial.VialNumber);
            AddToParamList(list, new ByteIntParameter(MethodParamId.VialNumberReserv).Init(), vial.VialNumberReserv);
            AddToParamList(list, new UIntParameter(MethodParamId.VialId).Init(), uint.MaxValue);
            AddToParamList(list, new FloatParameter(MethodParamId.ChromAnalyseTime).Init(), (float)vial.SampleInfo.AnalysisTime);
            AddToParamList(list, new ShortEnumParameter<MethodType>(MethodParamId.CadrType).Init(), method.Type);


            Cadr cadr = null;
            // The method type alone selects the layout, and an unknown type throws before any
            // array is built.
            switch (method.Type)
            {
                case MethodType.Analysis:
                    cadr = new TDSAnalyseCadr();
                    break;
                case MethodType.Conditioning:
                    cadr = new TDSConditionCadr();
                    break;
                case MethodType.Clean:
                    cadr = new TDSCleanCadr();
                    break;
                case MethodType.TestClean:
                    cadr = new TDSTestCadr();
                    break;
                default:
                    throw new Exception(String.Format("Неизвестный тип кадра \"{0}\"", method.Type));
            }
            cadr.GetValuesFromCollection(list);
            return cadr.WorkArray;
        }

        private static void AddToParamList(List<IParameter> list, IParameter parameter, object value)
        {
            parameter.ObjectValue = value;
            list.Add(parameter);
        }

    }
}
