/*
 * Sends or receives three 32-bit values as a twelve-byte body, with one Serialize routine for both
 * directions. Updated is raised only after a read has set all three.
 */
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia
{
    /// <summary>
    /// 向GC请求实时数据
    /// </summary>
    internal class RequestDataFromGcPacket : PacketBase
    {
        protected override byte M { get { return 0x72; } }
        protected override byte P { get { return 0x00; } }
        protected override byte C { get { return 0x84; } }

        public override void Serialize(Wrapper wrapper)
        {
            // Each AsUInt32 handles four bytes, and this order fixes where Request, D1 and D2 sit
            // in the body.
            wrapper.AsUInt32(() => Request, u => Request = u);
            wrapper.AsUInt32(() => D1, u => D1 = u);
            wrapper.AsUInt32(() => D2, u => D2 = u);
            if (wrapper is ReaderWrapper)
            {
                RaiseUpdated();
            }
        }

        /// <summary>
        /// The name passed to SetProperty when Request changes. D1 and D2 follow the same public,
        /// writable pattern.
        /// </summary>
        public string RequestPropertyName = "Request";
        private uint _request;

        /// <summary>
        /// The <see cref="Request" /> property's name.
        /// </summary>
        public uint Request
        {
            get { return _request; }
            set { SetProperty(ref _request, value, RequestPropertyName); }
        }

        public string D1PropertyName = "D1";
        private uint _d1;

        /// <summary>
        /// The <see cref="D1" /> property's name.
        /// </summary>
        public uint D1
        {
            get { return _d1; }
            set { SetProperty(ref _d1, value, D1PropertyName); }
        }

        public string D2PropertyName = "D2";
        private uint _d2;

        /// <summary>
        /// The <see cref="D2" /> property's name.
        /// </summary>
        public uint D2
        {
            get { return _d2; }
            set { SetProperty(ref _d2, value, D2PropertyName); }
        }
    }
}
