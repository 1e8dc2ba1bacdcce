/*
 * Describes one save request: the target Name and format, and whether to create a new target,
 * force saving or ask for a format. It also says which parts to save. The constructors chain so
 * that each adds one setting to the previous one.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public class SaveParam
    {
        private DataFormat _saveFormat;
        private bool _savePackage = true;
        private bool _saveMSDSearchResult = true;

        public SaveParam()
        {
        }

        public SaveParam(string name) : this()
        {
            Name = name;
        }

        public SaveParam(string name, bool createNew) : this(name)
        {
            CreateNew = createNew;
        }

        public SaveParam(string name, bool createNew, bool force) : this(name, createNew)
        {
            Force = force;
        }

        public SaveParam(bool force) : this()
        {
            Force = force;
        }

        public bool AskFormat { get; set; }

        public DataFormat SaveFormat
        {
            get { return _saveFormat; }
            set
            {
                _saveFormat = value;
            }
        }

        public bool SavePackage
        {
            get { return _savePackage; }
            set
            {
                _savePackage = value;
            }
        }

        public bool SaveMSDSearchResult
        {
            get { return _saveMSDSearchResult; }
            set
            {
                _saveMSDSearchResult = value;
            }
        }

        /// <summary>
        /// True only for this fixed marker name, and only when CreateNew is false.
        /// </summary>
        public bool IsFakeSave => Name == "This chromatogram is need to be saved" && !CreateNew;

        /// <summary>
        /// SavePackage and SaveMSDSearchResult default to true, so a new SaveParam needs saving
        /// unless both are cleared and Force is false.
        /// </summary>
        public bool NeedSave => Force || SavePackage || SaveMSDSearchResult;

        /// <summary>
        /// True for a null or empty Name, as left by the parameterless and bool constructors.
        /// </summary>
        public bool Empty => string.IsNullOrEmpty(Name);

        public string Name { get; set; }

        public bool CreateNew { get; set; }
        public bool Force { get; set; }

    }
}
