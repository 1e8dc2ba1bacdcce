/*
 * Provides a WPF editor for a table of rows, each holding a time, an integer wavelength and a zero
 * flag, which is stored in a Param's Assigned value as a flat list of doubles, three per row.
 * GetEditor builds a new control whose EasySepUvdParams collection is read from the Param. After
 * that the collection writes itself back to the same Param on every add, remove or row edit, so
 * StoreParam repeats a write that has already happened. The three subclasses at the end reuse the
 * whole editor and change only the Id they report.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;
using Welnovel.Panel.UI.ExtControls.Common.UserControls;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    ///     Interaction logic for EasySepUVD.xaml
    /// </summary>
    public partial class EasySepUVD : UserControl, IExtEdit, IPluginMetadata
    {
        private const string ID = "Welnovel.VirtualChromatograph.EasySep.UVD_Program";

        public static readonly DependencyProperty ParamsProperty = DependencyProperty.Register(
            "Params", typeof(EasySepUvdParams), typeof(EasySepUVD), new PropertyMetadata(default(EasySepUvdParams)));

        public EasySepUvdParams Params
        {
            get { return (EasySepUvdParams) GetValue(ParamsProperty); }
            set { SetValue(ParamsProperty, value); }
        }

        public EasySepUVD()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Virtual so each subclass can report the same editor under its own Id.
        /// </summary>
        public virtual string Id => ID;

        /// <summary>
        /// Returns a new control rather than this instance, so each call gets its own row
        /// collection bound to the given Param.
        /// </summary>
        public object GetEditor(Param contextParam, string version)
        {
            return new EasySepUVD
            {
                DataContext = contextParam,
                Params = new EasySepUvdParams(contextParam)
            };
        }

        public void StoreParam(object editor, Param param)
        {
            // Any editor that is not an EasySepUVD, including null, is ignored and the Param is
            // left unchanged.
            if (!(editor is EasySepUVD ctrl))
                return;
            ctrl.Params.ToParam(param);
        }

        public string GetVisualValue(Param param)
        {
            // Fewer than two assigned values yields null, so nothing is shown.
            var values = param.GetValues<double>(p => p.Assigned)?.ToArray();
            if (values == null || values.Length < 2)
                return null;
            // Takes the middle value of each triple, which ToParam fills from WaveLength; for
            // [0.5, 254, 0, 2, 280, 1] the result is "254; 280".
            var times = values.Where((t, i) => i % 3 == 1).Select(t => t.ToString()).ToList();
            return string.Join("; ", times);
        }

        private void OnAdd(object sender, EventArgs e)
        {
            // A new row starts with time 0, wavelength 0 and Zero false; the collection's change
            // handler writes it to the Param at once.
            Params.Add(new EasySepUvdParam());
        }

        private void OnDelete(object sender, EventArgs e)
        {
            // At least one row is kept, and rows are always removed from the end of the list.
            if (Params.Count <= 1)
                return;
            Params.RemoveAt(Params.Count - 1);
        }
    }

    public class EasySepUvdParam : NotifyPropertyChanged
    {
        private double _time;
        private int _waveLength;
        private bool _zero;

        public double Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }

        public int WaveLength
        {
            get { return _waveLength; }
            set { SetProperty(ref _waveLength, value); }
        }

        public bool Zero
        {
            get { return _zero; }
            set { SetProperty(ref _zero, value); }
        }
    }

    /// <summary>
    /// Keeps its Param in step with the collection; any structural change or row property change
    /// rewrites Param.Assigned through ToParam.
    /// </summary>
    public class EasySepUvdParams : ObservableCollection<EasySepUvdParam>
    {
        private readonly Param _param;

        /// <summary>
        /// Writes first, then subscribes new rows and unsubscribes removed ones, so later edits to
        /// added rows are synced and removed rows no longer write back.
        /// </summary>
        private void SelfCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ToParam(_param);
            if (e.NewItems != null)
            {
                var items = e.NewItems.OfType<EasySepUvdParam>();
                foreach (var prop in items)
                    prop.PropertyChanged += ItemChanged;
            }
            if (e.OldItems != null)
            {
                var items = e.OldItems.OfType<EasySepUvdParam>();
                foreach (var prop in items)
                    prop.PropertyChanged -= ItemChanged;
            }
        }

        private void ItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ToParam(_param);
        }

        public EasySepUvdParams(Param param)
        {
            _param = param;
            // With a null Param the collection stays empty and no handlers are attached.
            if (param == null)
                return;

            var enumerable = param.Assigned as System.Collections.IEnumerable;
            if (enumerable != null)
            {
                var valuesObject = enumerable.OfType<object>().Select(Convert.ToDouble).ToArray();
                // Leftover values that do not fill a whole triple are dropped; 7 values give 2
                // rows and the seventh is ignored.
                var count = valuesObject.Length / 3;
                for (var index = 0; index < count; index++)
                {
                    var objects = new double[3];
                    Array.Copy(valuesObject, index * 3, objects, 0, 3);
                    var uvdParam = new EasySepUvdParam
                    {
                        Time = objects[0],
                        WaveLength = Convert.ToInt32(objects[1]),
                        Zero = objects[2] > 0.0
                    };
                    Add(uvdParam);
                }
            }
            // Rows loaded above get handlers here, and the collection handler is attached only
            // afterwards, so loading does not write back to the Param.
            foreach (var item in this)
                item.PropertyChanged += ItemChanged;
            CollectionChanged += SelfCollectionChanged;
        }

        /// <summary>
        /// Replaces Assigned with a new list; an empty collection gives an empty list rather than
        /// null.
        /// </summary>
        public void ToParam(Param param)
        {
            if (param == null)
                return;
            var values = new System.Collections.Generic.List<double>();
            foreach (var step in Items)
            {
                values.Add(step.Time);
                values.Add(step.WaveLength);
                values.Add(step.Zero ? 1 : 0);
            }
            param.Assigned = values;
        }
    }

    public class WelnovelUvd : EasySepUVD
    {
        private const string ID = "UVD_Program";

        public override string Id => ID;
    }

    public class WelnovelSfd1 : EasySepUVD
    {
        private const string ID = "WelnovelSfd_ProgramI";

        public override string Id => ID;
    }

    public class WelnovelSfd2 : EasySepUVD
    {
        private const string ID = "WelnovelSfd_ProgramII";

        public override string Id => ID;
    }
}
