/*
 * Factory for the default maintenance operations. Each getter builds a new instance on every call,
 * with Description and Instruction read from resources in the current thread culture at that
 * moment. MaintenanceManager.Update relies on this by switching cultures and rebuilding the list.
 * StartOperation limits count analysis starts. TimeMaintenanceOperation limits count days of use,
 * advanced at most once per day by MaintenanceDevice.Init.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Maintenance.Properties;

namespace Welnovel.Panel.Maintenance
{
    [Serializable]
    public static class MaintenanceOperations
    {
        /// <summary>
        /// Declared as ParameterOperation but built as StartOperation. It counts analyses on
        /// channel 1 and is signaled after 100 of them.
        /// </summary>
        public static ParameterOperation InletOperation1
        {
            get
            {
                return new StartOperation
                {
                    Description = String.Format(Resources.MaintenanceOperations_InletDescription,1),
                    Instruction = Resources.MaintenanceOperations_InletInstruction,
                    StartChannel = 1,
                    Limit = 100,
                };
            }
        }

        /// <summary>
        /// Channel 2 twin of InletOperation1. The channel number goes into the description, so the
        /// two differ, which matters because Update keeps only the first operation per description.
        /// </summary>
        public static ParameterOperation InletOperation2
        {
            get
            {
                return new StartOperation
                {
                    Description = String.Format(Resources.MaintenanceOperations_InletDescription, 2),
                    Instruction = Resources.MaintenanceOperations_InletInstruction,
                    StartChannel = 2,
                    Limit = 100,
                };
            }
        }
        /// <summary>
        /// Limit 30 means 30 separate days on which Init ran after the last-used date.
        /// </summary>
        public static TimeMaintenanceOperation ColumnConditioningOperation
        {
            get
            {
                return new TimeMaintenanceOperation
                {
                    Description = Resources.MaintenanceOperations_ColumnConditioningDescription,
                    Instruction = Resources.MaintenanceOperations_ColumnConditioningInstruction,
                    Limit = 30,
                };
            }
        }
        /// <summary>
        /// Same 30-day scheme as column conditioning.
        /// </summary>
        public static TimeMaintenanceOperation LinerCleaningOperation
        {
            get
            {
                return new TimeMaintenanceOperation
                {
                    Description = Resources.MaintenanceOperations_LinerCleaningDescription,
                    Instruction = Resources.MaintenanceOperations_LinerCleaningInstruction,
                    Limit = 30,
                };
            }
        }

        /// <summary>
        /// Same 30-day scheme.
        /// </summary>
        public static TimeMaintenanceOperation DetectorCleaningOperaation
        {
            get
            {
                return new TimeMaintenanceOperation
                {
                    Description = Resources.MaintenanceOperations_DetectorCleaningDescription,
                    Instruction = Resources.MaintenanceOperations_DetectorCleaningInstruction,
                    Limit = 30,
                };
            } 
        }

        /// <summary>
        /// Same 30-day scheme.
        /// </summary>
        public static TimeMaintenanceOperation InputPressureOperation
        {
            get
            {
                return new TimeMaintenanceOperation
                {
                    Description = Resources.MaintenanceOperations_InputPressureDescription,
                    Instruction = Resources.MaintenanceOperations_InputPressureInstruction,
                    Limit = 30,
                };
            }
        }
        /// <summary>
        /// Same 30-day scheme.
        /// </summary>
        public static TimeMaintenanceOperation GasLinesImpermeabilityOperation
        {
            get
            {
                return new TimeMaintenanceOperation
                {
                    Description = Resources.MaintenanceOperations_GasLinesImpermeabilityDescription,
                    Instruction = Resources.MaintenanceOperations_GasLinesImpermeabilityInstruction,
                    Limit = 30,
                };
            }
        }
        /// <summary>
        /// Counts starts on channel 1 only, with its own counter beside InletOperation1.
        /// </summary>
        public static StartOperation LinerPackingReplacementOperation1
        {
            get
            {
                return new StartOperation
                       {
                           Description = String.Format(Resources.MaintenanceOperations_LinerPackingReplacementDescription, 1),
                           Instruction = Resources.MaintenanceOperations_LinerPackingReplacementInstruction,
                           StartChannel = 1,
                           Limit = 100,
                       };
            }
        }

        /// <summary>
        /// Channel 2 counterpart. The formatted number keeps its description distinct.
        /// </summary>
        public static StartOperation LinerPackingReplacementOperation2
        {
            get
            {
                return new StartOperation
                       {
                           Description = String.Format(Resources.MaintenanceOperations_LinerPackingReplacementDescription, 2),
                           Instruction = Resources.MaintenanceOperations_LinerPackingReplacementInstruction,
                           StartChannel = 2,
                           Limit = 100,
                       };
            }
        }

        /// <summary>
        /// Same 30-day scheme.
        /// </summary>
        public static TimeMaintenanceOperation FiltersRegenerationOperation
        {
            get
            {
                return new TimeMaintenanceOperation
                {
                    Description = Resources.MaintenanceOperations_FiltersRegenirationDescription,
                    Instruction = Resources.MaintenanceOperations_FiltersRegenirationInstruction,
                    Limit = 30,
                };
            }
        }

        /// <summary>
        /// Signaled after 365 days of use.
        /// </summary>
        public static TimeMaintenanceOperation CheckupOperation
        {
            get
            {
                return new TimeMaintenanceOperation
                {
                    Description = Resources.MaintenanceOperations_CheckupDescription,
                    Instruction = Resources.MaintenanceOperations_CheckupInstruction,
                    Limit = 365,
                };
            }
        }
        
        /// <summary>
        /// Added by CreateNew only for instruments implementing ILcSupport. It counts channel-1
        /// starts up to 4000.
        /// </summary>
        public static StartOperation HplcSyringeOperation
        {
            get
            {
                return new StartOperation
                {
                    Description = Resources.MaintenanceOperations_HplcSyringeOperationDescription,
                    Instruction = Resources.MaintenanceOperations_HplcSyringeOperationInstruction__,
                    StartChannel = 1,
                    Limit = 4000,
                };
            }
        }

        /// <summary>
        /// Builds the "DeviceName-DeviceNumber" key once and uses it both as ParamId, the lookup
        /// key in MaintenanceDevice, and inside the instruction text. Unlike the others, this is
        /// not a counting operation and is always signaled.
        /// </summary>
        public static SignalMaintenanceOperation CreateDetectorOperation(Panel.Common.Param param)
        {
            var paramId = SignalMaintenanceOperation.ParamToParamId(param);
            return new SignalMaintenanceOperation
            {
                Description = Resources.MaintenanceOperations_DetectorOperationDescription,
                Instruction =
                    String.Format(Resources.MaintenanceOperations_DetectorOperationInstruction, paramId),
                Param = param,
                ParamId = paramId,
            };
            
        }

        /// <summary>
        /// Signaled after 7 days of use.
        /// </summary>
        public static TimeMaintenanceOperation MsdDiagnosticOperation
        {
            get
            {
                return new TimeMaintenanceOperation
                {
                    Description = Resources.MaintenanceOperations_MsdDiagnosticOperationDescription,
                    Instruction = Resources.MaintenanceOperations_MsdDiagnosticOperationInstruction,
                    Limit = 7,
                };
            }
        }

        /// <summary>
        /// StartChannel -1 matches any channel. With 12 starts on channel 1 and 8 on channel 2, it
        /// reaches its limit of 20.
        /// </summary>
        public static StartOperation MsdQuickSetupOperation
        {
            get
            {
                return new StartOperation
                {
                    Description = Resources.MaintenanceOperations_MsdQuickSetupOperationDescription,
                    Instruction = Resources.MaintenanceOperations_MsdQuickSetupOperationInstruction,
                    Limit = 20,
                    StartChannel = -1
                };
            }
        }
    }
}
