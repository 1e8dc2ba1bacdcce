/*
 * Serializable settings of this plugin on top of the shared passive-periphery settings. They hold
 * the expected spacing between analysis starts and its tolerance, the selected template, the mode
 * text returned by GetModePart, and the switch that turns on the overdue check.
 */
using System;
using PassivePeripheryCommon;
using PassivePeripheryCommon.UserControls;

namespace Welnovel.Panel.Periphery.ThirdPartyPlugin
{
    [Serializable]
    public class ThirdPartyPluginSettings : PassivePeripherySettings
    {

        /// <summary>
        /// Minutes between the expected starts of consecutive analyses; IntervalTolerance is in
        /// minutes as well.
        /// </summary>
        private double _interval = 1.0;
        public double Interval
        {
            get { return _interval; }
            set {  _interval = value; }
        }

        private double _intervalTolerance = 0.1;
        public double IntervalTolerance
        {
            get { return _intervalTolerance; }
            set { SetProperty(ref _intervalTolerance, value, "IntervalTolerance"); }
        }


        private string _modeTemplate;
        public string ModeTemplate
        {
            get { return _modeTemplate; }
            set { SetProperty(ref _modeTemplate,value,"ModeTemplate"); }
        }

        private string _textMode;
        public string TextMode
        {
            get { return _textMode; }
            set { SetProperty(ref _textMode,value,"TextMode"); }
        }

        private bool _checkInterval;
        public bool CheckInterval
        {
            get { return _checkInterval; }
            set { SetProperty(ref _checkInterval, value, "CheckInterval"); }
        }
    }
}
