using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.AS2M.Properties;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M
{
    /// <summary>
    /// Пробоподготовка: переносы объёма из одной виалы в другую (части), с задержкой после отбора.
    /// Виалы задаются номером или буквой специальной виалы A-D.
    /// </summary>
    [DataContract]
    public class SamplePreparationStage : Stage
    {
        public SamplePreparationStage()
        {
            Title = Resources.SamplePreparationStage_SamplePreparationStage_Пробоподготовка;
            Parts = new ObservableCollection<SamplePreparationPart>();
        }

        public const string DelayStr = "Delay";

        private double _delay;

        [PropertyOrder(10)]
        [DataMember]
        public double Delay
        {
            get { return _delay; }
            set { SetProperty(ref _delay, value, DelayStr); }
        }

        [Hide]
        [DataMember]
        public ObservableCollection<SamplePreparationPart> Parts { get; private set; }

        /// <summary>
        /// Виалы, из которых и в которые можно переносить.
        /// </summary>
        [Hide]
        public string[] Vials
        {
            get { return new[] { "A", "B", "C", "D" }.Concat(Enumerable.Range(1, 99).Select(a => a.ToString())).ToArray(); }
        }

        public void AddNewPart()
        {
            Parts.Add(new SamplePreparationPart());
            OnPropertyChanged("Parts");
        }

        /// <summary>
        /// Без указанной части удаляется последняя.
        /// </summary>
        public void RemovePart(SamplePreparationPart part)
        {
            if (part == null)
                part = Parts.LastOrDefault();
            if (part != null && Parts.Remove(part))
                OnPropertyChanged("Parts");
        }

        public override StageType StageType
        {
            get { return StageType.SamplePreparation; }
        }
    }

    /// <summary>
    /// Перенос Volume мкл из виалы From в виалу To; отрицательный объём - перенос обратно.
    /// </summary>
    [DataContract]
    public class SamplePreparationPart : BasePropertyChanged
    {
        private string _from = "A";
        private string _to = "1";
        private double _volume;

        [DataMember]
        public string From
        {
            get { return _from; }
            set { SetProperty(ref _from, value); }
        }

        [DataMember]
        public string To
        {
            get { return _to; }
            set { SetProperty(ref _to, value); }
        }

        [DataMember]
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }
    }
}
