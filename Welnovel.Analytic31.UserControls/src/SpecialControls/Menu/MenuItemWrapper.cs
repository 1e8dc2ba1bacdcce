/*
 * Wraps one menu element by its id, holding its sort position and a Visible flag that stays in
 * step with the element's Visibility in both directions. ConnectTo records the element's initial
 * visibility as the default that ResetToDefault restores. ApplySavedInfo copies position and
 * visibility from a deserialized wrapper.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
namespace Welnovel.Analytic31.UserControls.SpecialControls.Menu
{
    public class MenuItemWrapper
        : BasePropertyChanged
    {
        public MenuItemWrapper()
        {
            // A large starting value, so a wrapper that never gets a position sorts after those
            // given smaller positions.
            this.Position = 21032018;
        }

        public string ElementId { get; set; }

        public int Position { get; set; }
        public void ResetToDefault()
        {
            Visible = _defVisible;
        }

        private bool _defVisible;

        public const string VisibleStr = "Visible";
        private bool _visible;
        /// <summary>
        /// Setting it also shows or collapses the connected element, unless that element is
        /// permanent, and raises a change notification in both cases.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                SetupVisibility(value);
                OnPropertyChanged(VisibleStr);

            }
        }

        private bool _isPermanent;
        private UIElement _uiElement;
        private bool _isSetupVisibility;

        /// <summary>
        /// Until this runs, Visible changes nothing on screen. It also subscribes to Visibility
        /// changes so that changes made elsewhere update Visible.
        /// </summary>
        public void ConnectTo(UIElement uiElement)
        {
            _uiElement = uiElement;
            _visible = _defVisible = uiElement.Visibility == Visibility.Visible;
            GuiUtils.Subscribe(UIElement.VisibilityProperty, typeof (UIElement), uiElement, VisibilityChanged, true);
            _isPermanent = MenuAttr.GetIsPermanent(uiElement);
        }

        /// <summary>
        /// Ignores the change this wrapper caused itself in SetupVisibility, so Visible is not
        /// re-read during that update.
        /// </summary>
        private void VisibilityChanged(object sender, System.EventArgs e)
        {
            if (_isSetupVisibility)
            {
                return;
            }
            _visible = ((UIElement) sender).Visibility == Visibility.Visible;
            OnPropertyChanged(VisibleStr);
        }

        public UIElement GetUIElement()
        {
            return _uiElement;
        }

        /// <summary>
        /// The flag is set before the permanent check and cleared in finally, so it is reset on
        /// every path, including the early return.
        /// </summary>
        private void SetupVisibility(bool value)
        {
            try
            {
                _isSetupVisibility = true;
                if (_isPermanent || _uiElement == null)
                {
                    return;
                }
                _uiElement.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
            finally
            {
                _isSetupVisibility = false;
            }
        }

        public void ApplySavedInfo(MenuItemWrapper loadedWrapper)
        {
            if (loadedWrapper == null)
            {
                return;
            }
            this.Position = loadedWrapper.Position;
            this.Visible = loadedWrapper.Visible;
        }
    }
}
