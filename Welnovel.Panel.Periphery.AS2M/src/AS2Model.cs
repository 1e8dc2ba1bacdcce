/*
 * Holds the AS2M methods and vials and keeps each vial's sample volume equal to the sampling stage
 * volume of the method it references. It listens to each method's VolumeChanged and each vial's
 * PropertyChanged to do this. A vial whose MethodId is set to AS2MMethod.NewMethodString triggers
 * creation of a new method through the UI dispatcher. A running analysis number is mapped to a
 * vial and a position within it, and the base persistence is extended with the syringe GUID and
 * the starting channel, in matching order for stream and dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Periphery.AS2M
{
    // Inside Welnovel.* the bare name Logger binds to the namespace Welnovel.Logger; the plugin logs through ASCommon's Logger.
    using Logger = Welnovel.Panel.Periphery.ASCommon.Logger;
    public class AS2Model : ASModel<AS2MMethod, AS2MVial, AS2MStage>
    {
        /// <summary>
        /// Keeps its default of 1 when a loaded stream ends before the optional ChannelStart value.
        /// </summary>
        private int _channelStart = 1;

        /// <summary>
        /// Each handler is removed before it is added so that it is never attached twice.
        /// SubscribeVials and Subscribe(Methods, true) cover items already in the collections when
        /// this constructor body runs.
        /// </summary>
        public AS2Model()
            : base(() => new AS2MMethod(),
                   () => new AS2MVial(),
                   "{9A49A688-DC00-455A-B36B-39D2EC7A2B83}")
        {
            Vials.CollectionChanged -= Vials_CollectionChanged;
            Vials.CollectionChanged += Vials_CollectionChanged;
            SubscribeVials();

            Subscribe(Methods,true);
            Methods.CollectionChanged -= MethodsCollectionChanged;
            Methods.CollectionChanged += MethodsCollectionChanged;
        }

        /// <summary>
        /// Methods that leave the collection lose the volume handler, and methods that enter it
        /// gain it.
        /// </summary>
        private void MethodsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                Subscribe(e.OldItems, false);
            if (e.NewItems != null)
                Subscribe(e.NewItems, true);
        }
        
        private void Subscribe(IList items, bool subscribe)
        {
            foreach (object item in items)
                Subscribe(item as AS2MMethod,subscribe);
        }
        /// <summary>
        /// Removing unconditionally and then adding only when subscribe is true makes repeated
        /// calls leave at most one handler attached.
        /// </summary>
        private void Subscribe(AS2MMethod method, bool subscribe)
        {
            if (method == null) return;
            method.VolumeChanged -= MethodVolumeChanged;
            if (subscribe)
                method.VolumeChanged += MethodVolumeChanged;
        }

        /// <summary>
        /// Copies the new volume into every vial whose MethodId equals the Id of the method that
        /// raised the event.
        /// </summary>
        private void MethodVolumeChanged(object sender, double volume)
        {
            var m = sender as AS2MMethod;
            if (m == null) return;
            foreach (var vial in Vials.Where(a => a.MethodId == m.Id))
                vial.SampleInfo.SampleVolume = volume;
        }

        /// <summary>
        /// Only Add actions are handled; each added vial gets the property handler, removed first
        /// so it is not doubled.
        /// </summary>
        private void Vials_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add) 
            {
                // Добавление флакона, обработка свойство MethodId
                foreach (object item in e.NewItems)
                {
                    var vial = item as ASMethodVial;
                    if (vial == null)
                        return;
                    vial.PropertyChanged -= As2MVialPropertyChanged;
                    vial.PropertyChanged += As2MVialPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Vial numbers must lie in 1..CountVials, and an empty vial list also counts as an error.
        /// With CountVials 60, a number of 0 or 61 sets the error. In a 3D configuration
        /// VialNumber2 is checked against the same range.
        /// </summary>
        public override bool HaveVialNumberError
        {
            get
            {
                bool error = Vials.Count == 0 ||
                             Vials.Any(a => a.VialNumbers.Any(b => b <= 0 || b > ASStatic.Config.CountVials));
                if (!ASStatic.Config.Is3D)
                    return error;
                
                return error ||
                       Vials.Any(a => a.VialNumber2 <= 0 || a.VialNumber2 > ASStatic.Config.CountVials);
            }
        } // Ошибка номеров флаконов

        /// <summary>
        /// VialNumber2 changes re-raise HaveVialNumberError. SampleVolume changes are overwritten
        /// from the method, so a vial's volume follows its method's sampling volume. MethodId
        /// changes either create a new method or resync the volume.
        /// </summary>
        private void As2MVialPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VialNumber2")
            {
                OnPropertyChanged("HaveVialNumberError");
                return;
            }

            if (e.PropertyName == "SampleVolume")
            {
                var vial = sender as ASMethodVial;
                if (vial == null) return;
                SyncVolume(vial);
                return;
            }

            if (e.PropertyName == "MethodId")
            {
                var vial = sender as ASMethodVial;
                if (vial == null) return;
                if (vial.MethodId == AS2MMethod.NewMethodString)
                {
                    // Deferred through the dispatcher so the command runs after the current change
                    // notification has finished. The last method in the collection is taken as the
                    // one just added, assigned to the vial and opened in the mode command.
                    ASStatic.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        AS2MCommands.AddMode.Execute(null);
                        var method = Methods.Last();
                        vial.MethodId = method.Id;
                        AS2MCommands.Mode.Method = method;
                        AS2MCommands.Mode.IsActive = true;
                    }));
                }
                else
                    SyncVolume(vial);
            }
        }

        #region Фабрика
        /// <summary>
        /// Looks the syringe up by GUID; if none is found it returns false and the configured
        /// syringe stays unchanged.
        /// </summary>
        private bool SetSyringe(string guid)
        {
            ASSyringe s = ASStatic.ASSyringes[guid];
            if (s == null) return false;
            ASStatic.Config.Syringe = s;
            return true;
        } // Установка шприца
        #endregion

        #region Расчёт общего количества анализов
        public override int GetCountAnalyses()
        {
            return Vials.Sum(as2MVial => as2MVial.AnalyseCount);
        }
        #endregion

        #region Загрузка и сохранение
        /// <summary>
        /// Walks the vials, subtracting each vial's AnalyseCount until the remainder falls inside
        /// one. With counts 3, 2 and 4, analysis 4 gives a = 4 - 3 = 1 at index 1; since 1 &lt; 2
        /// it is the second position of the second vial. The remainder is stored as
        /// CurrentPosition.
        /// </summary>
        public override ASMethod<AS2MStage> GetMethod(int currentAnalyse)
        {
            int index = 0;
            int a = currentAnalyse;
            foreach (var vial in Vials)
            {
                int analyseCount = vial.AnalyseCount;
                if (a < analyseCount) break;
                a -= analyseCount;
                index++;
            }
            var method = base.GetMethod(index);
            CurrentVial.CurrentPosition = a;
            return method;
        }
        private void SyncAllVolume()
        {
            foreach (var vial in Vials)
                SyncVolume(vial);
        }

        /// <summary>
        /// Does nothing when no method has the vial's MethodId or that method has no sampling
        /// stage.
        /// </summary>
        private void SyncVolume(ASMethodVial vial)
        {
            var method = Methods.FirstOrDefault(a => a.Id == vial.MethodId);
            if (method == null) return;
            if (method.SamplingStage == null) return;
            vial.SampleInfo.SampleVolume = method.SamplingStage.Volume.Value;
        }

        /// <summary>
        /// The cast to BasePropertyChanged throws for a vial that does not derive from it.
        /// </summary>
        private void SubscribeVials()
        {
            foreach (var  vial in Vials)
            {
                var p = (BasePropertyChanged) vial;
                p.PropertyChanged -= As2MVialPropertyChanged;
                p.PropertyChanged += As2MVialPropertyChanged;
            }
        }

        public int ChannelStart
        {
            get { return _channelStart; }
            set
            {
                _channelStart = value;
                OnPropertyChanged("ChannelStart");
            }
        }


        /// <summary>
        /// The syringe is applied first, and ChannelStart is read even when it fails, but the base
        /// data is loaded only when the syringe was found. A missing key or a ChannelStart that is
        /// not a boxed int throws and returns false. Vials are resubscribed and resynced afterwards
        /// because the base load may replace them.
        /// </summary>
        public override bool LoadFromDic(Dictionary<string, object> dic)
        {
            try
            {
                bool result = SetSyringe(dic["Syringe"] as string);
                ChannelStart = (int)dic["ChannelStart"];
                if (result)
                    result = base.LoadFromDic(dic);
                SubscribeVials();
                SyncAllVolume();
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Reads in the order Save writes: base data, syringe GUID, then an optional int
        /// ChannelStart. The inner catch lets data without a trailing ChannelStart still load with
        /// the value unchanged.
        /// </summary>
        public override bool Load(Stream stream)
        {
            try
            {
                bool result = false;
                if (base.Load(stream))
                    result = SetSyringe(stream.ReadString());
                if (result)
                {
                    try
                    {
                        if (stream.Position < stream.Length)
                            ChannelStart = stream.ReadInt();
                    }
                    catch (Exception)
                    {
                    }
                    SubscribeVials();
                    SyncAllVolume();
                }
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override IEnumerable<ISample> GetSamples()
        {
            return Vials;
        }

        /// <summary>
        /// Uses the keys "Syringe" and "ChannelStart" that LoadFromDic reads back.
        /// </summary>
        public override bool SaveToDic(Dictionary<string, object> dic)
        {
            try
            {
                dic["Syringe"] = ASStatic.Config.Syringe.Guid;
                dic["ChannelStart"] = ChannelStart;
                return base.SaveToDic(dic);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool Save(Stream stream)
        {
            try
            {
                // The syringe GUID and ChannelStart are written only after a successful base save;
                // false is returned if the base save fails or an exception occurs.
                if (!base.Save(stream))
                    return false;
                // Must stay in the order Load reads: syringe GUID string, then the ChannelStart
                // int.
                stream.WriteString(ASStatic.Config.Syringe.Guid);
                stream.WriteInt(ChannelStart);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }
        #endregion

        #region Создание потока
        /// <summary>
        /// Сброс потока
        /// </summary>
        public override void ResetAllVialsState(bool interrupt)
        {
            // Every vial gets the same state, Interupt when interrupting, otherwise Normal, and
            // its position is reset to -1.
            ASVial.ProcessingState nextState = interrupt ? ASVial.ProcessingState.Interupt : ASVial.ProcessingState.Normal;
            foreach (var vial in Vials)
            {
                vial.State = nextState;
                vial.CurrentPosition = -1;
            }
        }
        #endregion

        #region Добавить новый флакон

        /// <summary>
        /// The first vial gets fresh sample info and the first method, if any exists. Later vials
        /// copy the last vial's method, sample info and VialNumber2 and take the lowest free vial
        /// number. The volume is synced before the vial is added to the collection.
        /// </summary>
        public void AddNewVial()
        {
            var lastVial = Vials.LastOrDefault();
            var vial = new AS2MVial();

            if (lastVial == null)
            {
                vial = new AS2MVial
                           {
                               SampleInfo = ASStatic.NewSampleInfoEx(ASStatic.Host,null)
                           };
                var method = Methods.FirstOrDefault();
                if (method != null)
                    vial.MethodId = method.Id;
            }
            else
            {
                vial.MethodId = lastVial.MethodId;
                vial.SampleInfo = ASStatic.NewSampleInfoEx(ASStatic.Host,lastVial.SampleInfo);
                vial.SetVialNumbers(new[] { GetFreeNumber() });
                vial.VialNumber2 = lastVial.VialNumber2;
            }
            SyncVolume(vial);
            Vials.Add(vial);
        }

        /// <summary>
        /// Returns the lowest number in 1..CountVials that no vial uses. With CountVials 3 and
        /// vials using 1 and 3, the result is 2. When every number is taken, or an exception is
        /// logged, it falls back to 1.
        /// </summary>
        public int GetFreeNumber()
        {
            try
            {
                int result = 1;
                for (int i = 1; i <= ASStatic.Config.CountVials; i++)
                {
                    if (!Vials.Any(a => a.VialNumbers.Any(b => b == i)))
                    {
                        result = i;
                        break;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, @"public int GetFreeNumber()");
                return 1;
            }
        }
        #endregion
    }
}
