using System;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.Calculation;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.Utils;
using System.ComponentModel;
using System.IO;
using Welnovel.Controls.Common;
using Welnovel.A4MSD.ChannelBuilder.RuleDefs;

namespace Welnovel.Analytic31.MSDCompare
{
    public enum MSDCompareChromatogramType
    {
        Calc
    }
    
    public class MSDCompareSettings : BaseSettings
    {
        bool _reCreate;

        public MSDCompareSettings()
        {
            _reCreate = true;
            
            base.Init(a => ((Enum)a).ConvertToString(), new object[]
            {                
                Enum.GetValues(typeof(MSDCompareChromatogramType)),
            });
            Init();
        }
        
        public string TextToSave
        {
            get
            {
                if (Rules != null)
                {
                    using (var ms = new MemoryStream())
                    {
                        RulesUtils.SaveToStream(ms, Rules);
                        ms.Position = 0;
                        return Convert.ToBase64String(ms.ToArray());
                    }
                }
                return string.Empty;
            }
            
            set
            {
                try
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        Init();
                        return;
                    }

                    using (var ms = new MemoryStream(Convert.FromBase64String(value)))
                    {
                        Rules = RulesUtils.LoadFromStream(ms);
                    }
                }
                catch (Exception)
                {
                    Init();
                }
            }
        }

        void Init()
        {
            Rules = RuleDefsUtils.Default();
        }

        [Browsable(false)]
        public RulesDefinition Rules { get; private set; }

        public bool ReCreate 
        {
            get { return _reCreate; } 
            set
            {
                _reCreate = value;
                OnPropertyChanged("ReCreate");
            }
        }

        public override SettingsType SettingsType { get { return SettingsType.Chromatogram; } }

        public override string IdCalculation { get { return MSDCompareExtension.MSDCompareExtensionId; } }
    }
}
