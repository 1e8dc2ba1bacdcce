/*
 * Gives a parameter a one-button editor. GetEditor builds a Button that shows the subclass's
 * caption and carries the Param as its DataContext. Its Click handler passes that Param to the
 * subclass's OnClick. Each subclass here sets only the plugin Id and caption, and its OnClick
 * flips the parameter's boolean Assigned value, so every press toggles that flag. The edit takes
 * effect on the click itself, which is why StoreParam does nothing and the displayed value is just
 * the caption.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.UI.ExtControls.Common;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.Common
{
    /// <summary>
    /// Base for one-button parameter editors; a subclass supplies the Id, the caption and the click
    /// action.
    /// </summary>
    public abstract class ButtonCommand: ISimpleExtEdit, IPluginMetadata
    {
        public abstract string Id { get; }
        protected abstract string Name { get; }

        public object GetEditor(Param param)
        {
            // The Param rides on DataContext, so the one shared ButtonClick handler can tell which
            // parameter a button belongs to without a field per button.
            var button = new Button{Content = Name, DataContext = param};
            button.Click += ButtonClick;
            return button;
        }

        protected void ButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Only Button senders are handled; if the DataContext is not a Param, OnClick receives
            // null.
            var button = sender as Button;
            if (button == null)
                return;
            OnClick(button.DataContext as Param);
        }

        protected abstract void OnClick(Param param);

        /// <summary>
        /// Nothing to store here, because OnClick has already written Assigned when the button was
        /// pressed.
        /// </summary>
        public void StoreParam(object editor, Param param)
        {
        }

        public string GetVisualValue(Param param)
        {
            return Name;
        }
    }

    public class EasySepRunCalibration : ButtonCommand
    {
        public override string Id { get { return "Welnovel.VirtualChromatograph.EasySep.UVD_StartCalibration"; } }
        protected override string Name { get { return "Начать калибровку"; } }

        protected override void OnClick(Param param)
        {
            // If Assigned reads true, false is written, and the reverse; two presses restore the
            // original value.
            var val = !param.GetValue<bool>(p => p.Assigned);
            param.Assigned = val;
        }
    }
    public class EasySepRunDarkCalibration : ButtonCommand
    {
        public override string Id { get { return "Welnovel.VirtualChromatograph.EasySep.UVD_StartDarkCalibration"; } }
        protected override string Name { get { return "Начать калибровку по темновому току"; } }

        protected override void OnClick(Param param)
        {
            var val = !param.GetValue<bool>(p => p.Assigned);
            param.Assigned = val;
        }
    }
    public class WelnovelUvdRunDarkCalibration : ButtonCommand
    {
        public override string Id { get { return "UVD_StartDarkCalibration"; } }
        protected override string Name { get { return "Начать калибровку по темновому току"; } }

        protected override void OnClick(Param param)
        {
            var val = !param.GetValue<bool>(p => p.Assigned);
            param.Assigned = val;
        }
    }
    public class WelnovelUvdRunCalibration : ButtonCommand
    {
        public override string Id { get { return "UVD_StartCalibration"; } }
        protected override string Name { get { return "Начать калибровку"; } }

        protected override void OnClick(Param param)
        {
            var val = !param.GetValue<bool>(p => p.Assigned);
            param.Assigned = val;
        }
    }
    public class WelnovelUvdZero : ButtonCommand
    {
        /// <summary>
        /// This Id has no dotted prefix, unlike the EasySep commands; the two sets of commands
        /// differ only by Id and caption.
        /// </summary>
        public override string Id { get { return "UVD_Zero"; } }
        protected override string Name { get { return "Zero"; } }

        protected override void OnClick(Param param)
        {
            var val = !param.GetValue<bool>(p => p.Assigned);
            param.Assigned = val;
        }
    }
    public class EasySepRunAutoCHecking : ButtonCommand
    {
        public override string Id { get { return "Welnovel.VirtualChromatograph.EasySep.UVD_StartAutoChecking"; } }
        protected override string Name { get { return "Начать автоматическую проверку"; } }

        protected override void OnClick(Param param)
        {
            var val = !param.GetValue<bool>(p => p.Assigned);
            param.Assigned = val;
        }
    }

    public class EasySepResetLamp : ButtonCommand
    {
        public override string Id { get { return "Welnovel.VirtualChromatograph.EasySep.UVD_ResetLamp"; } }
        protected override string Name { get { return "Сбросить время"; } }

        protected override void OnClick(Param param)
        {
            var val = !param.GetValue<bool>(p => p.Assigned);
            param.Assigned = val;
        }
    }


}
