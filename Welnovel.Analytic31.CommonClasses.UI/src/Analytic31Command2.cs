/*
 * A command with two stages. A condition chooses between two sets of icon, disabled icon and hint,
 * and re-evaluating it on Refresh swaps what the UI shows. The base hint starts null, so display
 * values appear only once InitProps runs through SetupIcons, SetSecondStageParam or Refresh.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    public class Analytic31Command2: Analytic31Command
    {
        private readonly string _hint1;
        private readonly string _hint2;
        private Func<bool> _getIsSecondStage;
        private Brush _icon;
        private Brush _icon2;
        private Brush _disabledIcon;
        private Brush _disabledIcon2;

        public Analytic31Command2(Action<object> executed, Predicate<object> canExecute, string hint1, string hint2)
            : base(executed, canExecute, null)
        {
            _hint1 = hint1;
            _hint2 = hint2;
        }

        public string Hint1
        {
            get { return _hint1; }
        }

        public string Hint2
        {
            get { return _hint2; }
        }

        /// <summary>
        /// The disabled brushes are loaded first, because the two-argument overload ends with
        /// InitProps, which applies them.
        /// </summary>
        public void SetupIcons(string icon, string disabledIcon, string icon2, string disabledIcon2)
        {
            _disabledIcon = GuiUtils.GetBrush(disabledIcon, true);
            _disabledIcon2 = GuiUtils.GetBrush(disabledIcon2, true);
            SetupIcons(icon, icon2);
        }

        [Localizable(false)]
        public void SetupIcons(string icon, string icon2)
        {
            _icon = GuiUtils.GetBrush(icon, true);
            _icon2 = GuiUtils.GetBrush(icon2, true);
            InitProps();
        }

        public void SetSecondStageParam(Func<bool> getIsSecondStage, string icon2, string disabledIcon2)
        {
            // Whatever Icon and DisabledIcon the base holds right now become the first-stage pair,
            // so they must be assigned before this call.
            _icon = Icon;
            _disabledIcon = DisabledIcon;
            _icon2 = GuiUtils.GetBrush(icon2, true);
            _disabledIcon2 = GuiUtils.GetBrush(disabledIcon2, true);
            _getIsSecondStage = getIsSecondStage;
            InitProps();
        }

        public void SetSecondStage(Func<bool> getIsSecondStage)
        {
            _getIsSecondStage = getIsSecondStage;
        }

        /// <summary>
        /// Needs _getIsSecondStage to be set. A true result applies icon2, disabledIcon2 and hint2,
        /// and false applies the first set. Hint and Text always get the same string.
        /// </summary>
        private void InitProps()
        {
            if (_getIsSecondStage())
            {
                Icon = _icon2;
                DisabledIcon = _disabledIcon2;
                Hint = Text = _hint2;
            }
            else
            {
                Icon = _icon;
                DisabledIcon = _disabledIcon;
                Hint = Text = _hint1;
            }
        }

        /// <summary>
        /// The stage display is updated before CanExecuteChanged is raised, so listeners already
        /// see the new hint and icon.
        /// </summary>
        public override void Refresh()
        {
            InitProps();
            //устанавливаем хинт, Icon
            CallRefresh();
        }
    }
}
