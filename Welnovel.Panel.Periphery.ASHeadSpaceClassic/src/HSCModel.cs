/*
 * Holds one method and a fixed set of four vials, and reports whether any vial exceeds the
 * method's syringe volume or analysis interval. Construction and both load paths run CheckInit,
 * which rebuilds or renumbers the vials and attaches change handlers to the vials and to three
 * method parameters. Those handlers raise HaveVialError and HaveError notifications. When double
 * injection is on, vials work as adjacent pairs (0 with 1, 2 with 3): enabling one enables its
 * partner, analyses are counted per pair, and GetVial steps over partners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Periphery.ASCommon;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Welnovel.Panel.Periphery.ASHeadSpaceClassic
{
	public class HSCModel: ASOneMethodModel<ASStage, HSCMethod,HSCVial>
	{
		public HSCModel()
			: base(() => new HSCMethod(), () => new HSCVial(), "{AF58CEF7-48DD-4EFB-AEEB-C35D75227FB0}")
		{
			// Makes sure the four vials exist, are numbered and are wired to change handlers
			// before the model is used.
			CheckInit();
		}

		public int CountVials{get{return 4;}}

		public const string HaveVialErrorStr = "HaveVialError";
		public bool HaveVialError
		{
			get 
			{
				// Equal values pass; only a volume or time strictly above the limit counts as an
				// error.
				return Vials.Any(a =>
					a.Volume > Method.SyringeParam.SyringeVolume.Value
					|| a.AnalyseTime > Method.Parameters.AnalyseInterval.Value
					);
			}
		}

		public const string HaveErrorStr = "HaveError";
		public bool HaveError
		{
			get { return HaveVialError; }
		}

		private void vial_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Volume" || e.PropertyName == "AnalyseTime")
			{
				OnPropertyChanged(HaveVialErrorStr);
				OnPropertyChanged(HaveErrorStr);
			}
			if (e.PropertyName == "IsEnabled")
			{
				// Setting the partner's IsEnabled raises this handler again, so without the flag
				// the change would bounce back and forth between the two vials.
				if (_blockIsEnabledChange)
                    return;
                _blockIsEnabledChange = true;
                if (Method.Parameters.DoubleInjection.Value){
                    var vial = sender as HSCVial;
                    if (vial != null){
                        var idx = Vials.IndexOf(sender as HSCVial);
                        // Partner of a pair: index 0 gives 1, 1 gives 0, 3 gives 2.
                        var idx_add = idx % 2 == 0 ? idx + 1 : idx - 1;
                        Vials[idx_add].IsEnabled = vial.IsEnabled;
                    }
                }
                _blockIsEnabledChange = false;
			}
		}

		private bool _blockIsEnabledChange;

		public override ASMethod<ASStage> GetCurrentMethod(){
			return Method; 
		}

		public override int GetCountAnalyses()
        {
            var count_analyses = Vials.Count(hscVial => hscVial.IsEnabled);
            if(!Method.Parameters.DoubleInjection.Value)
                return count_analyses;
            // Each enabled pair is one analysis, so 4 enabled vials give 2; integer division drops
            // an odd remainder.
            return count_analyses / 2;
		}

		public ASVial GetVial(int currentAnalyse)
		{
			// Counts currentAnalyse down over enabled vials and returns null once it passes the
			// last one; e.g. without double injection and vials 0, 2 and 3 enabled, currentAnalyse
			// 1 returns Vials[2].
			int ca = currentAnalyse;
			for (int i = 0; i < CountVials; i++)
			{
				var v = Vials[i];
				if (v.IsEnabled)
				{
					if (ca == 0) return v;
					ca--;
				}
                // Skips the odd partner so only vials 0 and 2 are checked; with all four enabled,
                // currentAnalyse 1 returns Vials[2] and 2 returns null.
                if (Method.Parameters.DoubleInjection.Value)
                    i++;
			}
			return null;
		}

		public override bool LoadFromDic(Dictionary<string, object> dic)
		{
			var res = base.LoadFromDic(dic);
			// Rerun after the base load so the loaded vials and method get numbering and handlers.
			CheckInit();
			return res;
		}

		public override bool Load(Stream stream)
		{
			var res = base.Load(stream);
			CheckInit();
			return res;
		}

		public override IEnumerable<Common.ISample> GetSamples()
		{
			return Vials;
		}

		private void CheckInit()
		{
			// A list of any other length is discarded and replaced by four new vials, each with
			// new sample info.
			if (Vials.Count != CountVials)
			{
				Vials.Clear();
				for (int i = 0; i < CountVials; i++)
				{
					var vial = new HSCVial() { VialNumber = i + 1, SampleInfo = ASStatic.NewSampleInfoEx(ASStatic.Host, null) };
					Vials.Add(vial);
				}
			}
            
			int n = 1;
			foreach (var vial in Vials)
			{
				// Removing before adding leaves exactly one subscription however often CheckInit
				// runs.
				vial.PropertyChanged -= vial_PropertyChanged;
				vial.PropertyChanged += vial_PropertyChanged;
				vial.VialNumber = n++;
			}

			if (Method != null)
			{
				Method.SyringeParam.SyringeVolume.PropertyChanged -= CryticalParamChanged;
				Method.SyringeParam.SyringeVolume.PropertyChanged += CryticalParamChanged;
				Method.Parameters.AnalyseInterval.PropertyChanged -= CryticalParamChanged;
				Method.Parameters.AnalyseInterval.PropertyChanged += CryticalParamChanged;
                Method.Parameters.DoubleInjection.PropertyChanged -= DoubleInjection_PropertyChanged;
                Method.Parameters.DoubleInjection.PropertyChanged += DoubleInjection_PropertyChanged;
			}

            CheckDoubleInjection();
        }

        void DoubleInjection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckDoubleInjection();
        }

        private void CheckDoubleInjection()
        {
            // Copies each even vial's state onto the next odd one, e.g. [true,false,false,true]
            // becomes [true,true,false,false]; the flag keeps vial_PropertyChanged from mirroring
            // these writes back.
            if(Method.Parameters.DoubleInjection.Value){
                _blockIsEnabledChange = true;
                var idx = 0;
                var enabled = false;
                foreach (var hscVial in Vials){
                    if (idx%2 == 0){
                        enabled = hscVial.IsEnabled;
                    } else {
                        hscVial.IsEnabled = enabled;
                    }
                    idx++;
                }
                _blockIsEnabledChange = false;
            }
        }

        /// <summary>
        /// A new syringe volume or analysis interval can change HaveVialError without any vial
        /// changing.
        /// </summary>
        private void CryticalParamChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(HaveVialErrorStr);
            OnPropertyChanged(HaveErrorStr);
        }
	}
}
