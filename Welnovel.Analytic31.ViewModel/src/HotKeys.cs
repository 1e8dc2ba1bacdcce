/*
 * Maps ten numbered hotkey slots, 0 to 9, to view types. Each slot has its own field and public
 * property, and GetViewType and SetViewType turn a number into the matching property. Every slot
 * starts as NoView.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.ViewModel
{
    /// <summary>
    /// View types may assing to ctrl+NN keys
    /// </summary>
    public class HotKeys
    {
        /// <summary>
        /// Because of this default, an unassigned slot reads back as NoView.
        /// </summary>
        private ViewType _viewType0 = ViewType.NoView;
        private ViewType _viewType1 = ViewType.NoView;
        private ViewType _viewType2 = ViewType.NoView;
        private ViewType _viewType3 = ViewType.NoView;
        private ViewType _viewType4 = ViewType.NoView;
        private ViewType _viewType5 = ViewType.NoView;
        private ViewType _viewType6 = ViewType.NoView;
        private ViewType _viewType7 = ViewType.NoView;
        private ViewType _viewType8 = ViewType.NoView;
        private ViewType _viewType9 = ViewType.NoView;

        /// <summary>
        /// The named properties give direct access to each slot alongside the numbered access
        /// below; a new slot needs a field, a property and a case in both switches.
        /// </summary>
        public ViewType ViewType0
        {
            get { return _viewType0; }
            set { _viewType0 = value; }
        }
        public ViewType ViewType1
        {
            get { return _viewType1; }
            set { _viewType1 = value; }
        }
        public ViewType ViewType2
        {
            get { return _viewType2; }
            set { _viewType2 = value; }
        }
        public ViewType ViewType3
        {
            get { return _viewType3; }
            set { _viewType3 = value; }
        }
        public ViewType ViewType4
        {
            get { return _viewType4; }
            set { _viewType4 = value; }
        }
        public ViewType ViewType5
        {
            get { return _viewType5; }
            set { _viewType5 = value; }
        }
        public ViewType ViewType6
        {
            get { return _viewType6; }
            set { _viewType6 = value; }
        }
        public ViewType ViewType7
        {
            get { return _viewType7; }
            set { _viewType7 = value; }
        }
        public ViewType ViewType8
        {
            get { return _viewType8; }
            set { _viewType8 = value; }
        }
        public ViewType ViewType9
        {
            get { return _viewType9; }
            set { _viewType9 = value; }
        }

        /// <summary>
        /// Numbers outside 0 to 9 return NoView, the same as an unassigned slot, e.g.
        /// GetViewType(10) gives NoView.
        /// </summary>
        public ViewType GetViewType(int number)
        {
            switch (number)
            {
                case 0: return ViewType0;
                case 1: return ViewType1;
                case 2: return ViewType2;
                case 3: return ViewType3;
                case 4: return ViewType4;
                case 5: return ViewType5;
                case 6: return ViewType6;
                case 7: return ViewType7;
                case 8: return ViewType8;
                case 9: return ViewType9;
                default: return ViewType.NoView;
            }
        }

        /// <summary>
        /// Numbers outside 0 to 9 are ignored silently, e.g. SetViewType(-1, x) changes nothing.
        /// </summary>
        public void SetViewType(int number, ViewType viewType)
        {
            switch (number)
            {
                case 0:
                    ViewType0 = viewType;
                    break;
                case 1:
                    ViewType1 = viewType;
                    break;
                case 2:
                    ViewType2 = viewType;
                    break;
                case 3:
                    ViewType3 = viewType;
                    break;
                case 4:
                    ViewType4 = viewType;
                    break;
                case 5:
                    ViewType5 = viewType;
                    break;
                case 6:
                    ViewType6 = viewType;
                    break;
                case 7:
                    ViewType7 = viewType;
                    break;
                case 8:
                    ViewType8 = viewType;
                    break;
                case 9:
                    ViewType9 = viewType;
                    break;
            }
        }
    }
}
