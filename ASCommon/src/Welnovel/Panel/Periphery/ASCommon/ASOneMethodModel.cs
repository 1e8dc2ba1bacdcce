/*
 * Model where all vials share one method. Both saved forms store the Guid, then the vials, then
 * the method. Each load starts from Init, so a failed load leaves a fresh method and an empty vial
 * list rather than partial data. Loads are bracketed by the virtual BeginUpdate and EndUpdate
 * hooks, and the loaded method is assigned only at the end. MethodChanged and the Method
 * notification therefore fire once per successful load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public abstract class ASOneMethodModel<TStages, TMethod, TVial> : ASBaseModel<TStages>, ISequence
        where TStages : ASStage
        where TMethod : ASMethod<TStages>
        where TVial : ASVial
    {
        private readonly Func<TMethod> _constructorMethod;
        private readonly Func<TVial> _constructorVial;

        private TMethod _method;
        public TMethod Method
        {
            get
            {
                return _method;
            }
            // MethodChanged runs before the property notification, so overrides see the new method
            // before listeners do.
            private set
            {
                _method = value;
                MethodChanged();
                OnPropertyChanged("Method");
            }
        }
        protected virtual void MethodChanged()
        {

        }

        public ObservableCollection<TVial> Vials { get; private set; }
        
        protected ASOneMethodModel(Func<TMethod> constructorMethod, Func<TVial> constructorVial, [Localizable(false)] string guid)
            : base(guid)
        {
            _constructorMethod = constructorMethod;
            _constructorVial = constructorVial;
            Init();
        }

        /// <summary>
        /// Builds a new Vials collection instead of clearing the old one, so anything still holding
        /// the previous collection keeps its old contents. Assigning Method here also runs
        /// MethodChanged.
        /// </summary>
        protected void Init()
        {
            Method = _constructorMethod();
            Vials = new ObservableCollection<TVial>();
        }

        public override bool SaveToDic(Dictionary<string, object> dic)
        {
            try
            {
                dic["Guid"] = Guid;
                dic["VialsCount"] = Vials.Count;
                int i = 0;
                foreach (var vial in Vials)
                {
                    XMLHelper.SaveVial(vial, i++, dic);
                }
                XMLHelper.SaveMethod(Method, 0, dic);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public override bool Save(Stream stream)
        {
            try
            {
                stream.WriteString(Guid);
                stream.WriteCount(Vials.Count);
                foreach (var vial in Vials)
                {
                    vial.Save(stream);
                }
                Method.Save(stream);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public virtual void BeginUpdate()
        {

        }

        public virtual void EndUpdate()
        {

        }

        /// <summary>
        /// The finally block runs EndUpdate on every exit, including the Guid mismatch. Returning
        /// false there leaves the state that Init just created.
        /// </summary>
        public override bool LoadFromDic(Dictionary<string, object> dic)
        {
            try
            {
                Init();
                BeginUpdate();

                if (dic["Guid"] as string != Guid)
                {
                    return false;
                }
                // The cast unboxes, so the count must be stored as an int, as SaveToDic writes it;
                // anything else throws and the load returns false.
                int vialsCount = (int)dic["VialsCount"];
                Vials.Clear();
                for (int i = 0; i < vialsCount; i++)
                {
                    TVial vial = _constructorVial();
                    XMLHelper.LoadVial(vial, i, dic);
                    Vials.Add(vial);
                }
                var method = _constructorMethod();
                XMLHelper.LoadMethod(method, 0, dic);
                Method = method;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                EndUpdate();

            }

            return true;
        }
        

        /// <summary>
        /// Unlike LoadFromDic, this calls EndUpdate explicitly on each path. A method Load that
        /// reports failure is turned into an exception, so the catch runs Init again and discards
        /// vials already read.
        /// </summary>
        public override bool Load(Stream stream)
        {
            try
            {
                Init();
                BeginUpdate();
                if (Guid != stream.ReadString())
                {
                    EndUpdate();
                    return false;
                }
                var count = stream.ReadCount();
                for (int i = 0; i < count; i++)
                {
                    TVial vial = _constructorVial();
                    vial.Load(stream);
                    Vials.Add(vial);
                }


                var method = _constructorMethod();
                if (method.Load(stream))
                {
                    Method = method;
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                Init();
                EndUpdate();
                return false;
            }
            EndUpdate();
            return true;
        }

        public IEnumerable<ISample> Samples
        {
            get { return Vials; }
        }
    }
}
