#region using

using System.Collections.Generic;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;

#endregion

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    /// <summary>
    /// Представляет коллекцию каналов.
    /// </summary>
    public class Analytic3Channels : ChannelsBase
    {
        #region Методы, переопределяемые для участия в конвертации

        /// <summary>
        /// Выполняет конвертацию из <see cref="ElementBase"/> в нативный объект.
        /// </summary>
        /// <param name="target">Не является аргументом.</param>
        /// <param name="parentResult"></param>
        /// <returns>Результат конвертации.</returns>
        protected override object SelfToNative(object target, object parentResult)
        {
            // The collection has no native counterpart of its own; it passes the parent
            // chromatogram through so each channel can attach to it.
            return parentResult;
        }

        /// <summary>
        /// Выполняет конвертацию с <see cref="ElementBase"/> из нативного объекта.
        /// </summary>
        /// <param name="source">Не является аргументом.</param>
        /// <param name="parentResult"></param>
        /// <returns>Результат конвертации.</returns>
        protected override object SelfFromNative(object source, object parentResult)
        {
            // The native chromatogram is passed down unchanged, and each channel reads its own
            // native channel from the sources.
            return parentResult;
        }

        /// <summary>
        /// Возвращает новый экземпляр дочернего класса.
        /// </summary>
        /// <returns>Экземпляр дочернего класса.</returns>
        protected override ElementBase GetNewElement()
        {
            return new Analytic3Channel();
        }

        /// <summary>
        /// Возвращает набор источников (<see cref="ElementBase"/>) с их нативными аналогами.
        /// </summary>
        /// <returns>Набор источников (<see cref="ElementBase"/>) с их нативными аналогами.</returns>
        public override IEnumerable<object> GetSources(object source, object parentResult)
        {
            // Each native channel of the parent chromatogram becomes one source, and each source
            // produces one Analytic3Channel.
            return ((Welnovel.Chromatogram.Model.Chromatogram)parentResult).Channels;
        }

        #endregion
    }
}
