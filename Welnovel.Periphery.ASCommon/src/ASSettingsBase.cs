/*
 * Holds the autosampler method and the optional sample preparation that a device is set to, each
 * looked up by id in its storage. It listens weakly to storage change events and to property
 * changes on the method and its relevant stages. Any such event reloads the selection or
 * recomputes the sampling volume through SetupVolume. The selection is saved and restored as a
 * mode string of the form "methodId|preparationId".
 */
using System;
using System.Windows;
using System.Linq;
using Welnovel.Analytic31.CommonClasses.UI;
using System.ComponentModel;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon
{
    public class ASSettingsBase<M, S, C> : PeripherySettingsBase, IWeakEventListener
        where M : BaseASMethod<C>, new()
        where S : BaseASMethod<C>, new()
        where C : BaseASConfig
    {
        /// <summary>
        /// Метод автосамплера
        /// </summary>
        private M _method;

        /// <summary>
        /// Подготовка автосамплера
        /// </summary>
        private S _samplePreparation;

        public ASSettingsBase(ASMethodStorage<M> methodStorage, ASMethodStorage<S> samplePreparationStorage)
        {
            ASMethodStorage = methodStorage;
            // ASMethodStorage must be assigned first, because UpdateMethod reads it; the Method
            // setter then subscribes and computes the volume.
            UpdateMethod(null);
            // Removing before adding keeps this listener registered at most once per storage.
            MethodsChangedEventManager.RemoveListener(ASMethodStorage, this);
            MethodsChangedEventManager.AddListener(ASMethodStorage, this);

            // Set before UpdateSamplePreparation, which returns early while it is false.
            HaveSamplePreparation = samplePreparationStorage != null;
            if (HaveSamplePreparation)
            {
                ASSamplePreparationStorage = samplePreparationStorage;
                UpdateSamplePreparation(null);
                MethodsChangedEventManager.RemoveListener(ASSamplePreparationStorage, this);
                MethodsChangedEventManager.AddListener(ASSamplePreparationStorage, this);
            }
        }

        [Browsable(false)]
        public bool HaveSamplePreparation { get; private set; }

        protected void UpdateMethod(String id)
        {
            Method = ASMethodStorage.GetMethod(id);
        }

        protected void SubscibeToMethod(M met)
        {
            if (met != null)
            {
                Subscribe(met);
                // Only CommonParameters stages and stages flagged with VialNumber are watched, so
                // their property changes reach ReceiveWeakEvent; the method itself is watched for
                // a replaced Stages list.
                foreach (var stage in met.Stages.Where(
                    a => a is CommonParameters || a.StageType.HasFlag(StageType.VialNumber)))
                {
                    Subscribe(stage);
                }
            }
        }

        protected void UpdateSamplePreparation(String id)
        {
            if (!HaveSamplePreparation)
                return;

            SamplePreparation = ASSamplePreparationStorage.GetMethod(id);
        }

        protected void UpdateVolume()
        {
            if (Method == null)
            {
                // With no method selected, the volume is set to NaN.
                SetupVolume(Double.NaN);
                return;
            }
            SetupVolume(Method.GetSamplingVolume());
        }

        private void Subscribe(INotifyPropertyChanged propertyChanged)
        {
            if (propertyChanged == null)
            {
                return;
            }
            // An empty property name registers for changes to every property of the source.
            PropertyChangedEventManager.RemoveListener(propertyChanged, this, "");
            PropertyChangedEventManager.AddListener(propertyChanged, this, "");
        }

        [Browsable(false)]
        public ASMethodStorage<M> ASMethodStorage { get; private set; }

        [Browsable(false)]
        public ASMethodStorage<S> ASSamplePreparationStorage { get; private set; }

        /// <summary>
        /// Метод автосамплера
        /// </summary>
        [Browsable(false)]
        public M Method
        {
            get { return _method; }
            set
            {
                // The field is assigned before UpdateVolume, which reads Method, and the change is
                // announced last.
                _method = value;
                SubscibeToMethod(value);
                UpdateVolume();
                OnPropertyChanged("Method");
            }
        }

        [Browsable(false)]
        public String MethoId
        {
            get { return Method != null ? Method.Id : string.Empty; }
        }

        /// <summary>
        /// Подготовка автосамплера
        /// </summary>
        [Browsable(false)]
        public S SamplePreparation
        {
            get { return _samplePreparation; }
            set
            {
                _samplePreparation = value;
                OnPropertyChanged("SamplePreparation");
            }
        }

        [Browsable(false)]
        public String SamplePreparationId
        {
            get { return SamplePreparation != null ? SamplePreparation.Id : string.Empty; }
        }

        protected override string GetModeState()
        {
            if (!HaveSamplePreparation)
                return MethoId;

            // For example "m1|p2"; without a sample preparation only "m1" is stored.
            return MethoId + '|' + SamplePreparationId;
        }

        protected override void SetModeState(string value)
        {
            // Parse pads to two entries, so a stored "m1" gives ["m1", null], and a null
            // preparation id is ignored when there is no preparation storage.
            var parsed = Parse(value, 2);
            UpdateMethod(parsed[0]);
            UpdateSamplePreparation(parsed[1]);
        }

        protected String[] Parse(String modeString, int count)
        {
            // A null or empty string gives count nulls; extra parts such as in "a|b|c" are kept,
            // and the caller ignores them.
            if (String.IsNullOrEmpty(modeString))
                return new String[count];

            var parsed = modeString.Split('|').ToArray();
            if (parsed.Length < count)
            {
                Array.Resize(ref parsed, count);
            }

            return parsed;
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Property changes come from the watched method or stages: a new Stages list is
            // watched again and the volume recomputed, and a Volume change only recomputes. Any
            // other event is a storage change.
            if (managerType == typeof(PropertyChangedEventManager))
            {
                // A stage is not an M, so a stage's Volume change goes to the second branch.
                var method = sender as M;
                if (method != null && ((PropertyChangedEventArgs)e).PropertyName == @"Stages")
                {
                    SubscibeToMethod(method);
                    UpdateVolume();
                }
                else if (((PropertyChangedEventArgs)e).PropertyName == @"Volume")
                {
                    UpdateVolume();
                }
            }
            else if (sender == ASSamplePreparationStorage)
            {
                // The preparation is reloaded by its current id, so an edited or replaced instance
                // is picked up.
                UpdateSamplePreparation(SamplePreparationId);
            }
            else
            {
                // Any other storage event reloads the method by its current id, or by null when
                // none is selected.
                UpdateMethod(Method == null ? null : Method.Id);
            }
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + MethodHelper.MethodToString(Method);
        }
    }
}
