/*
 * Declares the settings, master and sampler-work objects that a plugin control is given; Sequence
 * backs all three with dependency properties.
 */
using Welnovel.Panel.Periphery.Common;

namespace LiquidAutosampler
{
    /// <summary>
    /// Select settings for control usage.
    /// </summary>
    interface ISettingsPluginControl
    {
        Settings Settings
        {
            get;
            set;
        }

        IPeripheryPluginMaster Master
        {
            get;
            set;
        }

        SamplerWork SamplerWork 
        { 
            get; 
            set; 
        }
    }
}
