/*
 * Base for an analysis method: an ordered list of stages, each contributing parameters, plus an Id
 * and a Name. Derived types add stages through RegisterStage, which collects their parameters and
 * relays each stage's HaveError change as the method's own. They may number stages and parameters
 * with FillOrder. Save and Load handle Id, Name and then every stage in registration order, so
 * both sides need the same stages in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public abstract class ASMethod<T> : BasePropertyChanged where T : ASStage
    {
        public const string NameStr = "Name";
        public const string HaveErrorStr = "HaveError";

        public string Id { get; private set; }

        public void SetId(string id)
        {
            Id = id;
        }

        public string Name
        {
            get
            {
                return Get<string>(NameStr);
            }
            set
            {
                Set(NameStr, value);
            }
        }

        public List<T> Stages { get; private set; }

        [Browsable(false)]
        public bool IsLoading { get; set; }

        public List<BaseParameter> AllParameters { get; private set; }

        public bool HaveError
        {
            get
            {
                return Stages.Any(a => a.HaveError);
            }
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps one handler per stage even if a stage is
        /// registered twice. Returning the stage lets a derived constructor register it and keep it
        /// in one expression.
        /// </summary>
        protected Tout RegisterStage<Tout>(Tout stage) where Tout : T
        {
            Stages.Add(stage);

            stage.PropertyChanged -= StagePropertyChanged;
            stage.PropertyChanged += StagePropertyChanged;

            AllParameters.AddRange(stage.Parameters);
            
            return stage;
        }

        void StagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == HaveErrorStr)
            {
                OnPropertyChanged(HaveErrorStr);
            }
        }

        /// <summary>
        /// Stages get 100, 200, 300 in argument order, and each stage's parameters follow it: the
        /// second stage is 200 and its parameters are 201, 202 and so on. Numbers stay distinct
        /// only while every stage has at most 99 parameters.
        /// </summary>
        protected void FillOrder(params T[] arr)
        {
            int order = 100;
            foreach(var stage in arr)
            {
                stage.Order = order;
                int s = 1;
                foreach (var par in stage.Parameters)
                {
                    par.Order = order + s++;
                }
                order += 100;
            }
        }

        protected ASMethod()
        {
            AllParameters = new List<BaseParameter>();

            Stages = new List<T>();
            
            Id = Guid.NewGuid().ToString("B");
            Name = ASStatic.DefaultMethodName;
        }

        /// <summary>
        /// The first stage decides the outcome: if it fails, loading stops and the stream is
        /// rewound to its start position. After one success, a later failing stage is disabled and
        /// reading goes on. Exceptions are swallowed, so a throw after a successful stage still
        /// returns true, and a method with no stages always returns false.
        /// </summary>
        public virtual bool Load(Stream stream)
        {
            var position = stream.Position;
            bool res = false;
            try
            {
                Id = stream.ReadString();
                Name = stream.ReadString();
                foreach (var s in Stages)
                {
                    if (!s.Load(stream))
                    {
                        if (!res)
                        {
                            break;
                        }
                        s.IsEnabled = false;
                    }
                    else
                    {
                        res = true;
                    }
                }
            }
            catch (Exception)
            {
            }

            if(res)
            {
                return true;
            }
            stream.Position = position;
            return false;
        }

        public virtual bool Save(Stream stream)
        {
            try
            {
                stream.WriteString(Id);
                stream.WriteString(Name);
                foreach (var s in Stages)
                {
                    s.Save(stream);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
