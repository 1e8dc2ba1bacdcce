/*
 * One selectable part of a generated file name, with a type and an on/off flag, both raising
 * change notifications through SetProperty.
 */
using Welnovel.Chromatogram.Model.Helpers;


namespace Welnovel.Chromatogram.CdfConverter.Process
{
    [System.Serializable]
    public class NamePart : NotifyPropertyChanged
    {
        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value); }
        }

        private NamePartType _type;

        public NamePartType Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        public string ToString(Model.Chromatogram chromatogram)
        {
            // An inactive part returns null, and NameParts drops it when joining.
            if (!IsActive) return null;

            return ScriptManager.GetChromatogramValue(chromatogram, Type);
        }
    }
}
