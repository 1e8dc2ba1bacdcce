/*
 * Model for several methods and a list of vials, where each vial names its method by MethodId.
 * Default sets up the minimal state of one method and one vial bound to it. Each load path falls
 * back to Default on a Guid mismatch, an exception or an empty vial list. Both saved forms store
 * the Guid, then the methods, then the vials. After loading, CheckAllVials moves any vial whose
 * MethodId matches no method onto the first method. Changes to the vial collection, to a vial's
 * VialNumber, or to CountVials raise a HaveVialNumberError notification so bound views query the
 * check again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Serialization;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public abstract class ASModel<TMethod, TVial, TStage> : ASBaseModel<TStage>, ISequence
        where TMethod : ASMethod<TStage>
        where TVial : ASMethodVial
        where TStage : ASStage
    {
        public const string HaveVialNumberErrorStr = "HaveVialNumberError";

        protected TMethod CurrentMethod { get; set; }

        public ObservableCollection<TMethod> Methods { get; private set; }

        public ObservableCollection<TVial> Vials { get; private set; }


        private TVial _currentVial;

        public TVial CurrentVial
        {
            get
            {
                return _currentVial;
            }
            set
            {
                _currentVial = value;
                OnPropertyChanged("CurrentVial");
            }
        }

        protected ASModel(Func<TMethod> methodConstructor, Func<TVial> vialConstructor, [Localizable(false)] string guid)
            : base(guid)
        {
            Vials = new ObservableCollection<TVial>();
            Vials.CollectionChanged += VialsCollectionChanged;

            Methods = new ObservableCollection<TMethod>();
            _vialConstructor = vialConstructor;
            _methodConstructor = methodConstructor;
            ASStatic.AddConfigBinding("CountVials", this, ASModel<TMethod, TVial, TStage>.CountVialsProperty, null);

            // Default gives the new model its first method and vial.
            Default();
        }

        private readonly Func<TVial> _vialConstructor;
        private readonly Func<TMethod> _methodConstructor;

        /// <summary>
        /// Only added vials are subscribed, unsubscribing first so a vial added again keeps one
        /// handler. Remove and Reset (raised by Clear) just send the notification. An added item
        /// that is not an ASMethodVial ends the handler before the notification is sent.
        /// </summary>
        void VialsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    var vial = item as ASMethodVial;
                    if(vial == null)
                    {
                        return;
                    }
                    vial.PropertyChanged -= VialPropertyChanged;
                    vial.PropertyChanged += VialPropertyChanged;
                }
            }
            OnPropertyChanged(HaveVialNumberErrorStr);
        }

        void VialPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "VialNumber")
            {
                OnPropertyChanged(HaveVialNumberErrorStr);
            }
        }

        /// <summary>
        /// MethodId is set before the vial enters Vials, so the new vial already points at the only
        /// method. SampleInfo is filled only when ASStatic.Host exists.
        /// </summary>
        protected void Default()
        {
            Vials.Clear();
            Methods.Clear();
            CurrentMethod = _methodConstructor();
            Methods.Add(CurrentMethod);
            CurrentVial = _vialConstructor();
            if (ASStatic.Host != null)
            {
                CurrentVial.SampleInfo = ASStatic.NewSampleInfoEx(ASStatic.Host, null);
            }
            CurrentVial.MethodId = CurrentMethod.Id;
            Vials.Add(CurrentVial);
        }

        public override int GetCountAnalyses()
        {
            return Vials.Count;
        }

        public override void ResetAllVialsState(bool interrupt)
        {
            ASVial.ProcessingState state = interrupt
                                               ? ASVial.ProcessingState.Interrupted
                                               : ASVial.ProcessingState.None;

            foreach (var vial in Vials)
            {
                vial.State = state;
            }
        }
        
        /// <summary>
        /// vialNumber is a zero-based index into Vials, not the VialNumber property. The lookup
        /// also makes that vial current, and First throws InvalidOperationException if no method
        /// has its MethodId.
        /// </summary>
        public virtual ASMethod<TStage> GetMethod(int vialNumber)
        {
            CurrentVial = Vials[vialNumber];
            var methodId = CurrentVial.MethodId;
            return Methods.First(a => a.Id == methodId);
        }

        public override ASMethod<TStage> GetCurrentMethod()
        {
            return CurrentMethod;
        }

        /// <summary>
        /// The first remaining method becomes current, and vials that pointed at the removed method
        /// move to it. Removing the last method makes First throw InvalidOperationException.
        /// </summary>
        public TMethod RemoveMethod(TMethod method)
        {
            Methods.Remove(method);
            CurrentMethod = Methods.First();
            CheckAllVials();
            return CurrentMethod;
        }

        /// <summary>
        /// Any vial whose MethodId matches no method gets the current method's Id; vials with valid
        /// ids are left alone.
        /// </summary>
        protected void CheckAllVials()
        {
            var id = CurrentMethod.Id;
            foreach (var vial in Vials)
            {
                var asMethodVial = vial;
                if (!Methods.Any(a => a.Id == asMethodVial.MethodId))
                {
                    asMethodVial.MethodId = id;
                }
            }
        }

        /// <summary>
        /// Counts are written beside the per-index entries so LoadFromDic knows how many indices to
        /// read back through XMLHelper. They are boxed ints, which LoadFromDic unboxes with a cast.
        /// </summary>
        public override bool SaveToDic(Dictionary<string, object> dic)
        {
            dic["Guid"] = Guid;
            dic["MethodsCount"] = Methods.Count;
            int med = 0;
            foreach (var m in Methods)
            {
                XMLHelper.SaveMethod(m, med++, dic);
            }
            dic["VialsCount"] = Vials.Count;
            med = 0;
            foreach (var vial in Vials)
            {
                XMLHelper.SaveVial(vial, med++, dic);
            }
            return true;
        }

        /// <summary>
        /// A Guid mismatch resets to Default and returns false. A missing key, a count stored as
        /// anything but an int, or zero methods (First throws) lands in the catch, which also
        /// resets. On success every vial's State becomes None.
        /// </summary>
        public override bool LoadFromDic(Dictionary<string, object> dic)
        {
            try
            {
                if (dic["Guid"] as string != Guid)
                {
                    Default();
                    return false;
                }
                int countMed = (int)dic["MethodsCount"];

                Methods.Clear();
                for (int i = 0; i < countMed; i++)
                {
                    TMethod method = _methodConstructor();
                    XMLHelper.LoadMethod(method, i, dic);
                    Methods.Add(method);
                }
                countMed = (int)dic["VialsCount"];

                Vials.Clear();
                for (int i = 0; i < countMed; i++)
                {
                    TVial vial = _vialConstructor();
                    XMLHelper.LoadVial(vial, i, dic);
                    Vials.Add(vial);
                }
                CurrentMethod = Methods.First();
                CheckAllVials();
            }
            catch (Exception)
            {
                ResetAllVialsState(false);
                Default();
                return false;
            }

            // A load that has methods but no vials is replaced wholesale by Default, which
            // discards the loaded methods too.
            if (Vials.Count == 0)
            {
                Default();
            }
            else
            {
                CurrentVial = Vials.First();
            }

            ResetAllVialsState(false);
            return true;
        }

        /// <summary>
        /// Reads the layout Save writes: Guid, method count and methods, then vial count and vials.
        /// Failures are handled the same way as in LoadFromDic.
        /// </summary>
        public override bool Load(Stream stream)
        {
            try
            {
                if (Guid != stream.ReadString())
                {
                    Default();
                    return false;
                }
                var countMed = stream.ReadCount();
                Methods.Clear();
                for (int i = 0; i < countMed; i++)
                {
                    TMethod method = _methodConstructor();
                    method.Load(stream);
                    Methods.Add(method);
                }
                countMed = stream.ReadCount();
                Vials.Clear();
                for (int i = 0; i < countMed; i++)
                {
                    TVial vial = _vialConstructor();
                    vial.Load(stream);
                    Vials.Add(vial);
                }
                CurrentMethod = Methods.First();
                CheckAllVials();
            }
            catch (Exception)
            {
                ResetAllVialsState(false);
                Default();
                return false;
            }

            if (Vials.Count == 0)
            {
                Default();
            }
            else
            {
                CurrentVial = Vials.First();
            }
            ResetAllVialsState(false);
            return true;
        }

        /// <summary>
        /// Defaults to 0; each change calls the instance's virtual CountVialsChanged.
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty CountVialsProperty =
            DependencyProperty.Register("CountVials", typeof(int), typeof(ASModel<TMethod, TVial, TStage>),
            new PropertyMetadata(0, CountVialsChanged));

        static void CountVialsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ASModel<TMethod, TVial, TStage>)d).CountVialsChanged();
        }

        protected virtual void CountVialsChanged()
        {
            OnPropertyChanged(HaveVialNumberErrorStr);
        }

        public int CountVials
        {
            get { return (int)GetValue(CountVialsProperty); }
            set { SetValue(CountVialsProperty, value); }
        }

        /// <summary>
        /// Field order must match Load, which reads the same sequence with ReadString and
        /// ReadCount.
        /// </summary>
        public override bool Save(Stream stream)
        {
            try
            {
                stream.WriteString(Guid);
                stream.WriteCount(Methods.Count);
                foreach (var m in Methods)
                {
                    m.Save(stream);
                }
                stream.WriteCount(Vials.Count);
                foreach (var vial in Vials)
                {
                    vial.Save(stream);
                }


            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty vial list counts as an error. Valid numbers run from 1 to
        /// ASStatic.Config.CountVials; with a limit of 10, vials numbered 0 or 11 are flagged,
        /// while 1 and 10 are not.
        /// </summary>
        public virtual bool HaveVialNumberError
        {
            get
            {
                if (Vials.Count == 0)
                {
                    return true;
                }

                return Vials.Any(
                    a => a.VialNumber <= 0 || a.VialNumber > ASStatic.Config.CountVials);

            }
        }

        /// <summary>
        /// Only methods that some vial references are checked. A vial whose MethodId matches no
        /// method counts as an error, as does a referenced method with any stage in error.
        /// </summary>
        public virtual bool HaveAnyErrors
        {
            get
            {
                if (HaveVialNumberError)
                {
                    return true;
                }
                foreach (var vial in Vials)
                {
                    var m = Methods.FirstOrDefault(a => a.Id == vial.MethodId);
                    if (m == null)
                    {
                        return true;
                    }
                    if (m.HaveError)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public IEnumerable<ISample> Samples
        {
            get
            {
                return Vials;
            }
        }

    }
}
