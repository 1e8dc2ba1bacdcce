/*
 * Wraps the plugin's Extras with typed access to bubble volume, bubble dimensions and syringe oil
 * volume. Each value is stored in Extras under the key of a static descriptor that also carries
 * its default. Getters parse the stored value's text, and setters write straight back. Setting
 * either bubble dimension recomputes and overwrites the bubble volume.
 */
using System.ComponentModel;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.GasAccounting.Process
{
    public class GasAccountingSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The default 0.065 equals the volume derived from the default sizes: 0.52 × 0.5 × 0.5² =
        /// 0.065.
        /// </summary>
        private static readonly Extra AmountGasBubleExtra = new Extra
        {
            Key = "AmountGasBubleExtra",
            Name = "Объем газового пузырька",
            Value = 0.065
        };

        private static readonly Extra BiggerSizeBubleExtra = new Extra
        {
            Key = "BiggerSizeBubleExtra",
            Name = "Больший продольный размер газового пузырька",
            Value = 0.5
        };

        private static readonly Extra LesserSizeBubleExtra = new Extra
        {
            Key = "LesserSizeBubleExtra",
            Name = "Меньший поперечный размер газового пузырька",
            Value = 0.5
        };

        private static readonly Extra AmountOilExtra = new Extra
        {
            Key = "AmountOilExtra",
            Name = "Объем масла в шприце",
            Value = 10
        };

        /// <summary>
        /// Every descriptor is passed to Extras.Item before any property is read; the getters look
        /// their entries up through the same descriptors.
        /// </summary>
        public GasAccountingSettings(Extras extras)
        {
            Extras = extras;
            Extras.Item(AmountGasBubleExtra);
            Extras.Item(AmountOilExtra);
            Extras.Item(BiggerSizeBubleExtra);
            Extras.Item(LesserSizeBubleExtra);
        }

        public double AmountGasBuble
        {
            get
            {
                // double.Parse on ToString uses the current culture, so stored text with a
                // different decimal separator may fail to parse or parse differently.
                return double.Parse(Extras.Item(AmountGasBubleExtra).Value.ToString());
            }
            set
            {
                Extras.Item(AmountGasBubleExtra).Value = value;
                PropertyChanged.Raise(this, "AmountGasBuble");
            }
        }

        public double BiggerSizeBuble
        {
            get { return double.Parse(Extras.Item(BiggerSizeBubleExtra).Value.ToString()); }
            set
            {
                Extras.Item(BiggerSizeBubleExtra).Value = value;
                // Combines the new length with the stored width. AmountGasBuble's setter then
                // raises the change notification, so the size setters raise none of their own.
                AmountGasBuble = 0.52 * BiggerSizeBuble * System.Math.Pow(LesserSizeBuble, 2);
            }
        }

        public double LesserSizeBuble
        {
            get { return double.Parse(Extras.Item(LesserSizeBubleExtra).Value.ToString()); }
            set
            {
                Extras.Item(LesserSizeBubleExtra).Value = value;
                AmountGasBuble = 0.52 * BiggerSizeBuble * System.Math.Pow(LesserSizeBuble, 2);
            }

        }

        protected Extras Extras { get; private set; }

        public double AmountOil
        {
            get { return double.Parse(Extras.Item(AmountOilExtra).Value.ToString()); }
            set
            {
                // No change notification is raised here, unlike AmountGasBuble.
                Extras.Item(AmountOilExtra).Value = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
