using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASAN
{
    /// <summary>
    /// Методика по ГОСТ Р 55065-2012
    /// </summary>
    public class ANMethod : BaseASMethod<ANConfig>
    {
        /// <summary>
        /// Методика по ГОСТ Р 55065-2012
        /// </summary>
        public ANMethod()
        {
            // Registers the vial enums as array types, before Init runs, so methods holding them
            // can be serialized.
            AddArrayType(typeof(WaterWashVials));
            AddArrayType(typeof(LiquidMixVials));
        }

        /// <summary>
        /// Инициализация дополнительных парамеров
        /// </summary>
        protected override void Init()
        {
            // Stages are rebuilt from scratch, so a repeated Init drops the old stage objects.
            Stages = new ObservableCollection<Stage>();
            Common = AddToStages(new CommonParam());
            Shaker = AddToStages(new ShakerParam());

            // The order of AddToStages is the order of the stages in the method: mix, purge,
            // sample, inject, wash, purge.
            LiquidMix = AddToStages(new LiquidMix());
            BlowdownBefore = AddToStages(new BlowdownBeforeAN());
            Sampling = AddToStages(new SamplingAN());
            Injection = AddToStages(new InjectionAN());
            WaterWash = AddToStages(new WaterWash());
            BlowdownAfter = AddToStages(new BlowdownAfterAN());

            // Rules read the stage properties, so they must be created after every stage exists
            // and before CorrectAll runs.
            CreateRules();
            CorrectAll();
        }

        /// <summary>
        /// Получить объём пробы
        /// </summary>
        public override double GetSamplingVolume()
        {
            // The sample volume comes only from the sampling stage; mixing and wash volumes are
            // not included.
            return Sampling.Volume;
        }

        /// <summary>
        /// Общие для всех технологий настройки
        /// </summary>
        public CommonParam Common { get; private set; }

        /// <summary>
        /// Встряхиватель
        /// </summary>
        public ShakerParam Shaker { get; private set; }

        /// <summary>
        /// Смешивание жидкостей
        /// </summary>
        public LiquidMix LiquidMix { get; private set; }

        /// <summary>
        /// Продувка пробоотборника перед забором пробы
        /// </summary>
        public BlowdownBeforeAN BlowdownBefore { get; private set; }

        /// <summary>
        /// Забор пробы в шприц
        /// </summary>
        public SamplingAN Sampling { get; private set; }

        /// <summary>
        /// Ввод в испаритель хроматографа
        /// </summary>
        public InjectionAN Injection { get; private set; }

        /// <summary>
        /// Промывка шприца водой
        /// </summary>
        public WaterWash WaterWash { get; private set; }

        /// <summary>
        /// Продувка пробоотборника после забора пробы
        /// </summary>
        public BlowdownAfterAN BlowdownAfter { get; private set; }

        /// <summary>
        /// Создаёт дополнительные зависимости настроек друг от друга
        /// </summary>
        protected virtual void CreateRules()
        {
            // Old rules are cleared first so that rebuilding after a syringe change does not stack
            // duplicate rules.
            ClearRules();
            // Volumes of these four stages are tied to the syringe; injection and the after-purge
            // are not constrained here.
            AddVolumeRules(BlowdownBefore, Sampling, LiquidMix, WaterWash);
        }

        protected override void SubObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Cворачивание объекта-свойства вызывает ошибки...
            if (Stage.IsTechnicProperty(e.PropertyName))
                return;

            // Both checks run off the event thread, autocorrection first so the validity check
            // sees corrected values.
            AsyncExecute(() =>
            {
                CheckAutoCorrectParameters();
                CheckParameters(false);
            });
        }

        protected override void OnWeakPropertyChanged(object sender, EventArgs e) 
        {
            var propertyChangedEventArgs = e as PropertyChangedEventArgs;
            // Only a syringe change rebuilds the volume rules, since their limits depend on it;
            // other weak events are ignored.
            if (propertyChangedEventArgs != null && propertyChangedEventArgs.PropertyName == "Syringe")
            {
                CreateRules();
                CheckParameters(false);
            }            
        }
    }
}
