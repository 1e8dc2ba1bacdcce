/*
 * Shared base for processing items that act on a single instrument parameter. It stores which
 * parameter (ParamId) and whether the measured or the assigned value is meant (ParamType, Measured
 * by default).
 */
using Welnovel.Panel.Common;
using Welnovel.Panel.Scheduler.Properties;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public abstract class ParamDependentProcessingItem : ProcessingItem
    {
        #region Fields

        private ParamType _paramType = ParamType.Measured;

        /// <summary>
        /// Starts non-null, so a new item has an empty id rather than none.
        /// </summary>
        private ParamId _paramId = new ParamId();

        public const string ParamIdPropertyName = "ParamId";
        public const string ParamTypePropertyName = "ParamType";

        #endregion

        #region Properties
        
        public ParamId ParamId
        {
            get { return _paramId;}  
            set
            {
                SetProperty(ref _paramId, value, ParamIdPropertyName);
            }
        }

        public ParamType ParamType
        {
            get { return _paramType; }
            set
            {
                SetProperty(ref _paramType, value, ParamTypePropertyName);
            }
        }

        #endregion
    }
}
