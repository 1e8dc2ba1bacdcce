namespace Export2CSV.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Export2CSV.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ErrorCopyToLims
        {
            get
            {
                return ResourceManager.GetString("ErrorCopyToLims", resourceCulture);
            }
        }

        internal static string ErrorEmptyFileName
        {
            get
            {
                return ResourceManager.GetString("ErrorEmptyFileName", resourceCulture);
            }
        }

        internal static string ErrorNotSetOutputFile
        {
            get
            {
                return ResourceManager.GetString("ErrorNotSetOutputFile", resourceCulture);
            }
        }

        internal static string ErrorSaveFile
        {
            get
            {
                return ResourceManager.GetString("ErrorSaveFile", resourceCulture);
            }
        }

        internal static string ExportFormat_Csv
        {
            get
            {
                return ResourceManager.GetString("ExportFormat_Csv", resourceCulture);
            }
        }

        internal static string ExportFormat_Txt
        {
            get
            {
                return ResourceManager.GetString("ExportFormat_Txt", resourceCulture);
            }
        }

        internal static string InfoNotSetLimsFolder
        {
            get
            {
                return ResourceManager.GetString("InfoNotSetLimsFolder", resourceCulture);
            }
        }

        internal static string ParamAccuracy
        {
            get
            {
                return ResourceManager.GetString("ParamAccuracy", resourceCulture);
            }
        }

        internal static string ParamAccuracyStandard
        {
            get
            {
                return ResourceManager.GetString("ParamAccuracyStandard", resourceCulture);
            }
        }

        internal static string ParamArea
        {
            get
            {
                return ResourceManager.GetString("ParamArea", resourceCulture);
            }
        }

        internal static string ParamAreaPercent
        {
            get
            {
                return ResourceManager.GetString("ParamAreaPercent", resourceCulture);
            }
        }

        internal static string ParamAsymmetry
        {
            get
            {
                return ResourceManager.GetString("ParamAsymmetry", resourceCulture);
            }
        }

        internal static string ParamChannel
        {
            get
            {
                return ResourceManager.GetString("ParamChannel", resourceCulture);
            }
        }

        internal static string ParamConcentration
        {
            get
            {
                return ResourceManager.GetString("ParamConcentration", resourceCulture);
            }
        }

        internal static string ParamConcentrationStandard
        {
            get
            {
                return ResourceManager.GetString("ParamConcentrationStandard", resourceCulture);
            }
        }

        internal static string ParamDetector
        {
            get
            {
                return ResourceManager.GetString("ParamDetector", resourceCulture);
            }
        }

        internal static string ParamFreq
        {
            get
            {
                return ResourceManager.GetString("ParamFreq", resourceCulture);
            }
        }

        internal static string ParamFunction
        {
            get
            {
                return ResourceManager.GetString("ParamFunction", resourceCulture);
            }
        }

        internal static string ParamGroup
        {
            get
            {
                return ResourceManager.GetString("ParamGroup", resourceCulture);
            }
        }

        internal static string ParamHeight
        {
            get
            {
                return ResourceManager.GetString("ParamHeight", resourceCulture);
            }
        }

        internal static string ParamHeightPercent
        {
            get
            {
                return ResourceManager.GetString("ParamHeightPercent", resourceCulture);
            }
        }

        internal static string ParamIndex
        {
            get
            {
                return ResourceManager.GetString("ParamIndex", resourceCulture);
            }
        }

        internal static string ParamMultiplier
        {
            get
            {
                return ResourceManager.GetString("ParamMultiplier", resourceCulture);
            }
        }

        internal static string ParamName
        {
            get
            {
                return ResourceManager.GetString("ParamName", resourceCulture);
            }
        }

        internal static string ParamNumber
        {
            get
            {
                return ResourceManager.GetString("ParamNumber", resourceCulture);
            }
        }

        internal static string ParamPlates
        {
            get
            {
                return ResourceManager.GetString("ParamPlates", resourceCulture);
            }
        }

        internal static string ParamPlatesPerMeter
        {
            get
            {
                return ResourceManager.GetString("ParamPlatesPerMeter", resourceCulture);
            }
        }

        internal static string ParamR2
        {
            get
            {
                return ResourceManager.GetString("ParamR2", resourceCulture);
            }
        }

        internal static string ParamRange
        {
            get
            {
                return ResourceManager.GetString("ParamRange", resourceCulture);
            }
        }

        internal static string ParamRangePercent
        {
            get
            {
                return ResourceManager.GetString("ParamRangePercent", resourceCulture);
            }
        }

        internal static string ParamResolutuin
        {
            get
            {
                return ResourceManager.GetString("ParamResolutuin", resourceCulture);
            }
        }

        internal static string ParamRSDPercent
        {
            get
            {
                return ResourceManager.GetString("ParamRSDPercent", resourceCulture);
            }
        }

        internal static string ParamTime
        {
            get
            {
                return ResourceManager.GetString("ParamTime", resourceCulture);
            }
        }

        internal static string ParamUnit
        {
            get
            {
                return ResourceManager.GetString("ParamUnit", resourceCulture);
            }
        }

        internal static string ParamWidth
        {
            get
            {
                return ResourceManager.GetString("ParamWidth", resourceCulture);
            }
        }

        internal static string PeakFilter_All
        {
            get
            {
                return ResourceManager.GetString("PeakFilter_All", resourceCulture);
            }
        }

        internal static string PeakFilter_AllPeaks
        {
            get
            {
                return ResourceManager.GetString("PeakFilter_AllPeaks", resourceCulture);
            }
        }

        internal static string PeakFilter_PeaksConcNotZero
        {
            get
            {
                return ResourceManager.GetString("PeakFilter_PeaksConcNotZero", resourceCulture);
            }
        }

        internal static string PeakFilter_Permanent
        {
            get
            {
                return ResourceManager.GetString("PeakFilter_Permanent", resourceCulture);
            }
        }

        internal static string PeakFilter_PermanentConcNotZero
        {
            get
            {
                return ResourceManager.GetString("PeakFilter_PermanentConcNotZero", resourceCulture);
            }
        }

        internal static string Plugin_Icon
        {
            get
            {
                return ResourceManager.GetString("Plugin_Icon", resourceCulture);
            }
        }

        internal static string ProcessGroup
        {
            get
            {
                return ResourceManager.GetString("ProcessGroup", resourceCulture);
            }
        }

        internal static string ProcessName
        {
            get
            {
                return ResourceManager.GetString("ProcessName", resourceCulture);
            }
        }

        internal static string SettingsFileNameDefault
        {
            get
            {
                return ResourceManager.GetString("SettingsFileNameDefault", resourceCulture);
            }
        }
    }
}
