// ReSharper disable CheckNamespace

namespace Welnovel.AnalogTransmitter
// ReSharper restore CheckNamespace
{
    using Logs;

    using System.Xml.Serialization;

    using Converter.Logger;

    public partial class DigitalDeviceChannel
    {
        /// <summary>
        /// Состояние выхода
        /// </summary>
        private bool _digOut;
            
        /// <summary>
        /// Цифровой комментарий
        /// </summary>
        public const string DiCommentPropertyName = "DiComment";

        /// <summary>
        /// The text for the channel's digital input.
        /// </summary>
        private string _diComment;

        /// <summary>
        /// Цифровой комментарий
        /// </summary>
        public string DiComment
        {
            get { return _diComment; }
            set { SetProperty(ref _diComment, value, DiCommentPropertyName); }
        }
        /// <summary>
        /// Цифровой выходной комментарий
        /// </summary>
        public const string DoCommentPropertyName = "DoComment";

        /// <summary>
        /// The text for the channel's digital output, separate from DiComment.
        /// </summary>
        private string _doComment;

        /// <summary>
        /// Цифровой выходной комментарий
        /// </summary>
        public string DoComment
        {
            get { return _doComment; }
            set { SetProperty(ref _doComment, value, DoCommentPropertyName); }
        }
    }
}
