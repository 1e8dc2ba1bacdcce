/*
 * Pairs a plan file with the index the Modbus master uses to select it, and raises change
 * notifications when either is edited.
 */
using Welnovel.ModBus.Slave.Helpers;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class SchedulerItem : ModBusNotifyPropertyChanged
    {
        public const string FilePropertyName = "File";
        private string _file;
        public string File
        {
            get => _file;
            set => SetProperty(ref _file, value, FilePropertyName);
        }

        public const string IndexPropertyName = "Index";
        private int _index;
        public int Index
        {
            get => _index;
            set
            {
                // The index is clamped to 0..32767, the non-negative range of a short, so it
                // always fits the register that selects a plan. For example, -5 becomes 0 and
                // 40000 becomes 32767.
                value = System.Math.Max(0, value);
                value = System.Math.Min(value, 32767);
                SetProperty(ref _index, value, IndexPropertyName);
            }
        }
    }
}
