/*
 * Shows one ExtraEditor per item of the bound Extras collection in the panel pnl, optionally
 * narrowed by Filter. Assigning Extras rebinds the collection watcher and rebuilds the panel.
 * Later changes reported by that watcher rebuild it again from scratch, and an editor's Delete
 * request removes its item from Extras.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.ExtrasEditor
{
    public partial class ExtrasEditorBase
    {
        public delegate bool FilterDelegate(Extra extra);

        public static readonly DependencyProperty ExtrasProperty = DependencyProperty.Register(
            "Extras",
            typeof (Extras),
            typeof (ExtrasEditorBase),
            new PropertyMetadata(null,
                                 ExtrasChanged));

        private readonly CollectionBind _collectionBind = new CollectionBind();

        public ExtrasEditorBase()
        {
            InitializeComponent();
            // Subscribed once; each new Extras value is handed to this same watcher through Bind.
            _collectionBind.CollectionChanged += CollectionBindCollectionChanged;
        }

        private static void ExtrasChanged(DependencyObject d,
                                          DependencyPropertyChangedEventArgs e)
        {
            ((ExtrasEditorBase) d).OnExtrasChanged();
        }

        public Extras Extras
        {
            get { return (Extras) GetValue(ExtrasProperty); }
            set { SetValue(ExtrasProperty, value); }
        }

        protected void OnExtrasChanged()
        {
            _collectionBind.Bind(Extras);
            CreateExtras();
        }

        private void CollectionBindCollectionChanged(object sender, EventArgs e)
        {
            CreateExtras();
        }

        private void CreateExtras()
        {
            Extras extras = Extras;

            // Clearing first means every rebuild starts empty, so a null Extras leaves the panel
            // blank.
            pnl.Children.Clear();
            if (extras == null)
            {
                return;
            }

            foreach (Extra extra in extras.Where(IsFilter))
            {
                pnl.Children.Add(CreateExtraEditor(extra));
            }
        }

        private ExtraEditor CreateExtraEditor(Extra extra)
        {
            var control = new ExtraEditor {Extra = extra};

            // The caption is bound to the extra's Name rather than copied once.
            control.SetBinding(ExtraEditor.CaptionProperty, new System.Windows.Data.Binding("Name") { Source = extra });
            control.Delete += EditorDelete;
            return control;
        }

        private void EditorDelete(Extra extra)
        {
            // Only the collection is changed here; the panel is left for the next rebuild.
            Extras.Remove(extra);
        }

        /// <summary>
        /// Changing Filter does not rebuild the panel; it takes effect on the next rebuild.
        /// </summary>
        public FilterDelegate Filter { get; set; }

        protected bool IsFilter(Extra extra)
        {
            return Filter == null ||
                   Filter(extra);
        }
    }
}
