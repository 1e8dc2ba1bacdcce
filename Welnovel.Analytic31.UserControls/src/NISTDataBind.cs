/*
 * Follows the MSDSearchResultFiltered property of an IAnalytic31View in the MSDSearchResult
 * dependency property, raising Changed with that path for each new result. Each result is also
 * hooked for TrianglesChanged, which is raised again without arguments as TranglesChanged. Bind
 * also subscribes to the source object's own PropertyChanged, so view property changes reach
 * BindPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Welnovel.A4MSD.SearchResult;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls
{
    public class NISTDataBind : BaseBind
    {
        public const string MSDSearchResultPath = "MSDSearchResultFiltered";
        public static readonly DependencyProperty MSDSearchResultProperty =
            DependencyProperty.Register("MSDSearchResult", typeof (MSDSearchResult), typeof (NISTDataBind),
                new PropertyMetadata(null, MSDSearchResultChanged));

        private static void MSDSearchResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (NISTDataBind) d;
            instance.SubscribeToTriangles(e.NewValue as MSDSearchResult);
            instance.CallChanged(e.NewValue, MSDSearchResultPath);
        }

        public MSDSearchResult MSDSearchResult
        {
            get { return (MSDSearchResult) GetValue(MSDSearchResultProperty); }
            set { SetValue(MSDSearchResultProperty, value); }
        }

        private void SubscribeToTriangles(MSDSearchResult msdSearchResult)
        {
            if (msdSearchResult == null)
                return;
            // Unhooking first means a result assigned again is still hooked only once.
            msdSearchResult.TrianglesChanged -= msdSearchResult_TrianglesChanged;
            msdSearchResult.TrianglesChanged += msdSearchResult_TrianglesChanged;
        }

        public event Action TranglesChanged;
        private void OnTrianglesChanged()
        {
            var handler = TranglesChanged;
            if (handler != null) handler();
        }

        private void msdSearchResult_TrianglesChanged(object obj)
        {
            OnTrianglesChanged();
        }

        public override void Bind(object source)
        {
            object _source = source;
            // OneWay: the view's value flows into this object, never back.
            if ( _source is IAnalytic31View )
                BindingOperations.SetBinding( this, MSDSearchResultProperty, new System.Windows.Data.Binding(MSDSearchResultPath) {Source= _source, Mode = System.Windows.Data.BindingMode.OneWay });
            else
            {
                System.Windows.Data.BindingOperations.ClearAllBindings( this );
                // An explicit null leaves the property empty whatever value the cleared binding
                // had left.
                this.MSDSearchResult = null;
            }
            // A source that doesn't implement INotifyPropertyChanged, or null, is skipped by
            // Subscribe.
            Subscribe( source as INotifyPropertyChanged );
        }
    }
}
