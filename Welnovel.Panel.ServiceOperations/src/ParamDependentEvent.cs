/*
 * Base for events bound to one instrument parameter. It holds the ParamId, whether the event
 * follows device changes, and which value kind to use. Setting ParamId raises ParamIdChanged with
 * the old and new ids, but only when SetProperty reports a change; the owning operation uses this
 * to retarget synchronized sibling events.
 */
using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.ServiceOperations
{
    [Serializable]
    public abstract class ParamDependentEvent : ServiceOperationEvent
    {
        private ParamId _paramId = new ParamId();
        private bool _isDeviceSynchronized = true;
        private ParamType _paramType;

        public ParamId ParamId
        {
            get { return _paramId; }
            set
            {
                // The old id is captured before SetProperty overwrites the field, so handlers
                // receive both ids.
                var oldValue = _paramId;
                if (SetProperty(ref _paramId, value)) 
                    RaiseParamIdChanged(this, oldValue, value);
            }
        }

        public bool IsDeviceSynchronized
        {
            get { return _isDeviceSynchronized; }
            set { SetProperty(ref _isDeviceSynchronized, value); }
        }

        public ParamType ParamType
        {
            get { return _paramType; }
            set { SetProperty(ref _paramType, value); }
        }

        public event Action<ParamDependentEvent, ParamId, ParamId> ParamIdChanged;
        protected virtual void RaiseParamIdChanged(ParamDependentEvent arg1, ParamId arg2, ParamId arg3)
        {
            var handler = ParamIdChanged;
            if (handler != null) handler(arg1, arg2, arg3);
        }
    }
}
