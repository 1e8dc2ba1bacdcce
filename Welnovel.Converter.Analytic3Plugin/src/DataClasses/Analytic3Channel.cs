/*
 * Converts a channel in both directions between the converter model and the native Channel of a
 * chromatogram. Both directions require the root element to be an Analytic3Chromatogram and use
 * that root's dictionaries, so one native channel maps to one element. Saving reuses a native
 * channel already registered for DetectorIdRef. Loading reuses an id already assigned to a native
 * channel. Failures are reported through the logger and yield null, and the class also supplies
 * the channel-specific details and peaks instances.
 */
#region using

using System;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;

#endregion

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    /// <summary>
    /// Представляет канал.
    /// </summary>
    public class Analytic3Channel : ChannelBase
    {
        #region Свойства для ссылок на свойства собственного класса

        /// <summary>
        /// Получает дополнительные данные.
        /// </summary>
        public Analytic3Extras Extras { get { return _extras ?? (_extras = new Analytic3Extras()); } }


        /// <summary>
        /// Created on first read of Extras.
        /// </summary>
        private Analytic3Extras _extras;

        #endregion

        #region Методы, переопределяемые для участия в конвертации

        /// <summary>
        /// Выполняет конвертацию из <see cref="ElementBase"/> в нативный объект.
        /// </summary>
        /// <param name="target">Не является аргументом.</param>
        /// <param name="parentResult"></param>
        /// <returns>Результат конвертации.</returns>
        protected override object SelfToNative(object target, object parentResult)
        {
            try
            {
                var root = GetRoot(this);
                if (!(root is Analytic3Chromatogram)) throw new Exception("Root must be Analytic3Chromatogram.");
                var dictionaries = ((Analytic3Chromatogram)root).SavingDictionaries;
                // parentResult is the native chromatogram produced by the parent conversion. A new
                // channel is appended to its Channels only when none is registered for this
                // DetectorIdRef.
                var chromatogram = (Welnovel.Chromatogram.Model.Chromatogram)parentResult;
                Channel nativeChannel = null;
                // Example: two elements sharing one DetectorIdRef write into the same native
                // channel, and the second overwrites the first one's fields.
                if (dictionaries.Channels.ContainsKey(DetectorIdRef)) nativeChannel = dictionaries.Channels[DetectorIdRef];
                else
                {
                    nativeChannel = new Channel();
                    chromatogram.Channels.Add(nativeChannel);
                    dictionaries.Channels.Add(DetectorIdRef, nativeChannel);
                }
                nativeChannel.Samples.Data = Samples;
                nativeChannel.Name = Name;
                nativeChannel.ResponseUnit = Unit;
                nativeChannel.IsIntegrable = IsIntegrable;
                nativeChannel.IsPermanent = true;
                // Frequency is written only when it is set; a null leaves the native channel's
                // current frequency as it is.
                if (Frequency != null) nativeChannel.Samples.Frequency = (double)Frequency;
                return nativeChannel;
            }
            catch (Exception e) { EventsLogger.Current.ErrorMessage(this, e, "{B52621FD-0D8B-4EC9-9A3F-B503D1949C69}", false); }
            return null;
        }

        /// <summary>
        /// Выполняет конвертацию с <see cref="ElementBase"/> из нативного объекта.
        /// </summary>
        /// <param name="source">Не является аргументом.</param>
        /// <param name="parentResult"></param>
        /// <returns>Результат конвертации.</returns>
        protected override object SelfFromNative(object source, object parentResult)
        {
            try
            {
                var root=GetRoot(this);
                if (!(root is Analytic3Chromatogram)) throw new Exception("Root must be Analytic3Chromatogram.");
                var dictionaries = ((Analytic3Chromatogram) root).LoadingDictionaries;
                // Here parentResult is the native channel being read, and it doubles as the key
                // for the loading dictionary.
                var nativeChannel = (Channel) parentResult;
                if (dictionaries.Channels.ContainsKey(nativeChannel)) Id = dictionaries.Channels[nativeChannel];
                else
                {
                    Id = GetNewId();
                    dictionaries.Channels.Add(nativeChannel, Id);
                }
                // The detector id comes from DetectorsHelper by channel name, and falls back to
                // this element's id when that lookup gives null.
                var detectorId = DetectorsHelper.GetId(nativeChannel.Name) ?? Id;
                
                DetectorIdRef = detectorId;
                DetectorIdRef = detectorId;
                // Samples are copied into a new array sized to the native data count, so the
                // element keeps its own buffer.
                SamplesCount = nativeChannel.Samples.Data.Count;
                Samples = new double[SamplesCount];
                nativeChannel.Samples.Data.CopyTo(Samples, 0);
                Name = nativeChannel.Name;
                Unit = nativeChannel.ResponseUnit;
                IsIntegrable = nativeChannel.IsIntegrable;
                Frequency = nativeChannel.Samples.Frequency;
                // Color is taken from the native Extras entry "Color" when that entry is present,
                // and is null otherwise.
                Color = nativeChannel.Extras["Color"] == null ? (int?)null : (int)nativeChannel.Extras["Color"].Value;
                return nativeChannel;
            }
            catch (Exception e) { EventsLogger.Current.ErrorMessage(this, e, "{4C6AD6BA-7C61-4DBD-861D-52F1E84BF3AA}", false); }
            return null;
        }

        /// <summary>
        /// Возвращает новый экземпляр дочернего класса для хранения специфичной информации.
        /// </summary>
        /// <returns>Экземпляр дочернего класса для хранения специфичной информации.</returns>
        protected override SpecificBase GetChannelSpecificInstance()
        {
            return new Analytic3ChannelSpecific();
        }

        /// <summary>
        /// Возвращает новый экземпляр дочернего класса для хранения расчетных пиков.
        /// </summary>
        /// <returns>Экземпляр дочернего класса для хранения расчетных пиков.</returns>
        protected override PeaksBase GetPeaksInstance()
        {
            return new Analytic3Peaks();
        }

        #endregion
    }
}
