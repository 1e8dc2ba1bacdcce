using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Класс-обертка для <see cref="Welnovel.Chromatogram.Model.Channel"/>. Добавляет свойства Tag
    /// </summary>
    public class ChannelWrapperTag : ChannelWrapper
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public ChannelWrapperTag(Channel channel) : base(channel)
        {
           
        }

        /// <summary>
        /// Объект для хранения данных
        /// </summary>
        public object Tag { get; set; }
    }
}
