/*
 * Describes the sampling stage that Engine offers and executes: a fixed display name, an
 * observable Status text and a stage id made from Plugin.ID and a fixed suffix.
 */
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.Helpers;

namespace ZensaTia.Peripheral
{
    internal class SamplerStage : NotifyPropertyChanged, IPanelStage
    {
        public Engine Engine { get; set; }
        private readonly string _name;

        public SamplerStage(Engine engine, string name)
        {
            Engine = engine;
            _name = name;
        }

        public string Name { get { return _name; } }
        public const string StatusPropertyName = "Status";

        private string _status;
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                SetProperty(ref _status, value, StatusPropertyName);
            }
        }

        public string StageId
        {
            // Every instance returns the same id, since it depends only on Plugin.ID.
            get { return Plugin.ID + "_Sampling"; }
        }
    }
}
