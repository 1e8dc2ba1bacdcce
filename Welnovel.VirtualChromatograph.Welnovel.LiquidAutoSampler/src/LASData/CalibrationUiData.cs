/*
 * Holds a calibration command's identifier and display name as two plain settable properties,
 * exposed through the ICalibrationUiData interface.
 */
using System;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    public class CalibrationUiData : ICalibrationUiData
    {
        public CommandId Id { get; set; }
        public String Name { get; set; }
    }
}
