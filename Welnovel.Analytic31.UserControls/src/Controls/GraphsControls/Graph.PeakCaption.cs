/*
 * Builds the peak caption menus and keeps the labels above peaks in step with the shared
 * PeakCaption settings and the group filter. Menu items flip flags on those settings, and every
 * refresh goes through _asyncPeakCaption, which calls SyncShowPeakCaption with one peak or with
 * null for all. The full refresh numbers peaks per channel by apex time, applies group filtering
 * and colors, and switches the curves between their own colors and black. InitPeakCaption must run
 * first, since it creates the runner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    partial class Graph
    {
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Not a problem.")]
        private MenuItem CreatePeakCaptionMenu()
        {
            // Each item reads its checked state once, when the menu is built, and a click flips
            // the matching flag on the project-wide settings.
            var peakCaption = StorageUI.ProjectSettings.PeakCaption;
            var pw = new MenuItem { Header = Properties.Resources.Graph_CreatePeakCaptionMenu_Надпись_над_пиками };
            ItemCollection items = pw.Items;

            items.Add(CreatePeakCaptionSubMenu(Properties.Resources.GraphEx_Number, () => { peakCaption.ShowNumber = !peakCaption.ShowNumber; }, () => peakCaption.ShowNumber));
            items.Add(CreatePeakCaptionSubMenu(Properties.Resources.GraphEx_Время__мин, () => { peakCaption.ShowPeakTopTime = !peakCaption.ShowPeakTopTime; }, () => peakCaption.ShowPeakTopTime));
            items.Add(CreatePeakCaptionSubMenu(Properties.Resources.GraphEx_Индекс, () => { peakCaption.ShowCalculationIndex = !peakCaption.ShowCalculationIndex; }, () => peakCaption.ShowCalculationIndex));
            items.Add(CreatePeakCaptionSubMenu(Properties.Resources.GraphEx_Компонент, () => { peakCaption.ShowComponentName = !peakCaption.ShowComponentName; }, () => peakCaption.ShowComponentName));
            items.Add(CreatePeakCaptionSubMenu(Properties.Resources.GraphEx_Группа, () => { peakCaption.ShowComponentGroup = !peakCaption.ShowComponentGroup; }, () => peakCaption.ShowComponentGroup));
            items.Add(CreatePeakCaptionSubMenu(Properties.Resources.Graph_CreatePeakCaptionMenu_Концентрация, () => { peakCaption.ShowConcentration = !peakCaption.ShowConcentration; }, () => peakCaption.ShowConcentration));
            items.Add(CreatePeakCaptionSubMenu(Properties.Resources.GraphEx_Площадь, () => { peakCaption.ShowArea = !peakCaption.ShowArea; }, () => peakCaption.ShowArea));
            items.Add(CreatePeakCaptionSubMenu(Properties.Resources.GraphEx_Высота, () => { peakCaption.ShowHeight = !peakCaption.ShowHeight; }, () => peakCaption.ShowHeight));

            items.Add(new Separator());

            items.Add(CreatePeakCaptionSubMenu(Properties.Resources.GraphEx_Группы, () => { peakCaption.ShowGroup = !peakCaption.ShowGroup; }, () => peakCaption.ShowGroup));
            return pw;
        }

        private void CreateTriangleCaptionMenu(ContextMenu menu)
        {
            var nist = _nistDataBind.MSDSearchResult;
            var peakCaption = StorageUI.ProjectSettings.PeakCaption;

            if (nist == null)
                return;

            menu.Items.Add(CreatePeakCaptionSubMenu(Properties.Resources.Graph_CreateTriangleCaptionMenu_Надпись_под_треугольниками, () => { peakCaption.ShowTriangleCaption = !peakCaption.ShowTriangleCaption; }, () => peakCaption.ShowTriangleCaption));
        }

        private MenuItem CreatePeakCaptionSubMenu(string text, Action action, Func<bool> defaultState)
        {
            // IsCheckable lets the item toggle its own check mark while action flips the setting.
            // Both start from defaultState, so they match unless the setting changes elsewhere.
            var menuItem = new MenuItem { Header = text, IsCheckable = true, IsChecked = defaultState() };
            menuItem.Click += delegate { action(); };
            return menuItem;
        }

        #region Gui PeakCaption

        private void InitPeakCaption()
        {
            var settings = StorageUI.ProjectSettings;
            // String.Empty registers for every property of PeakCaption, and the weak event manager
            // keeps the settings object from holding this graph alive.
            PropertyChangedEventManager.AddListener(settings.PeakCaption, this, String.Empty);
            _asyncPeakCaption = new AsyncRuner(SyncShowPeakCaption, true, 100);
        }
        #endregion

        #region PeakCaption

        private AsyncRuner _asyncPeakCaption;

        private void PeaksBindPropChanged(object sender, string propertyName)
        {
            // A change of channels needs a full re-render. Otherwise the sender must be a Peak or
            // an owned object with an owning Peak; anything else is ignored.
            if (propertyName == "Channels")
            {
                Render(_chromatogramBind.Chromatogram);
                return;
            }

            var peak = sender as Peak;
            if (peak == null)
            {
                var owned = sender as IOwned;
                if (owned == null)
                    return;
                peak = owned.FindOwner<Peak>();
                if (peak != null)
                    ShowPeakCaption(peak);
                return;
            }
            ShowPeakCaption(peak);
        }

        private IEnumerable<Peak> FilterAndSortPeaks(IEnumerable<Peak> peaks)
        {
            // Peaks without Points are left out, and the rest are ordered by apex time; both
            // refresh paths number peaks in this order, so their numbers agree.
            return peaks.Where(a => a.Points != null).OrderBy(a => a.Points.Top.Time);
        }

        internal void SyncShowPeaksCaption()
        {
            if (UserControlSettings.Settings.PeakCaptionOff || _graph.IsPreview) return;

            var peakCaption = StorageUI.ProjectSettings.PeakCaption;
            // && binds before ||, so ghost mode alone makes this true; for example, ShowGroup off
            // with IsGhostMode true still gives true.
            var groupCanged = peakCaption.ShowGroup && _groupFilter.IsFiltered || _graph.IsGhostMode;
            if (!groupCanged && !IsTagColor)
                ColorChart();

            foreach (var wrapper in _channelWrappers)
            {
                var number = 1;
                wrapper.ClearPeakLabels();
                foreach (var peak in FilterAndSortPeaks(wrapper.Peaks))
                {
                    // In group mode, a label takes its group color, or the channel color when
                    // GetColor returns null. Numbering restarts at 1 for each channel.
                    wrapper.SetPeakLabel(peak, BuildPeakCaption(peakCaption, peak, number++, peakCaption.ShowGroup ? _groupFilter : null),
                        peak.Calculation.Area, groupCanged ? _groupFilter.GetColor(peak) ?? wrapper.Color : wrapper.Color);
                }
            }
            // In group mode the curves are set to black; a later refresh outside group mode
            // restores them through ColorChart unless tag colors are in use.
            if (groupCanged)
                MonochromeChart();
            Redraw(false);
        }

        internal void ShowPeaksCaption()
        {
            _asyncPeakCaption.AsyncExecute(null);
        }

        private string BuildPeakCaption(PeakCaption peakCaption, Peak peak, int number, PeakGroupFilter groupFilter)
        {
            var groupFiltered = false;
            // The caption is stored on the peak before filtering, so a peak hidden by the group
            // filter still keeps its caption.
            var caption = peakCaption.BuildPeakCaption(peak, number);
            peak.SetPeakCaption(caption);
            if (groupFilter != null)
            {
                groupFiltered = groupFilter.IsFiltered;
                if (!groupFilter.IsPeakFiltered(peak))
                    return String.Empty;
            }
            var sb = new StringBuilder(caption);
            if (groupFiltered)
            {
                var channel = peak.FindOwner<Channel>();
                if (channel != null)
                    sb.Append(String.Format("{0}{1}", channel.Name, "\0"));
            }

            return sb.ToString().TrimEnd(' ');
        }

        private void SyncShowPeakCaption(object value)
        {
            var peak = value as Peak;
            // Null, or any value that is not a Peak, means a full refresh of every caption.
            if (peak == null)
            {
                SyncShowPeaksCaption();
                return;
            }

            if (UserControlSettings.Settings.PeakCaptionOff) return;

            var wrapper = _channelWrappers.FirstOrDefault(a => a.Peaks.Contains(peak));
            if (wrapper == null)
                return;
            // The number is one more than the count of sorted peaks before this one, for example 3
            // for the third by apex time. A peak without Points gets the count of all sorted peaks
            // plus one.
            var number = 1 + FilterAndSortPeaks(wrapper.Peaks).TakeWhile(pk => pk != peak).Count();
            // This path applies no group filter and passes no label color.
            wrapper.SetPeakLabel(peak, StorageUI.ProjectSettings.PeakCaption.BuildPeakCaption(peak, number), peak.Calculation.Area);
            Redraw(false);
        }

        private void ShowPeakCaption(Peak peak)
        {
            // While the runner reports IsStarted, null is passed, so the next run refreshes every
            // caption instead of only this peak.
            _asyncPeakCaption.AsyncExecute(_asyncPeakCaption.IsStarted ? null : peak);
        }

        #endregion
    }
}
