using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Base for injection modes. It keeps the selected method and maps each saved method name to
    /// the file it was loaded from.
    /// </summary>
    public abstract class InjectionMode : INotifyPropertyChanged
    {
        #region Data
        private IPalMethod _selectedMethod;
        private Dictionary<string, string> PalMethodsPaths = new Dictionary<string, string>();
        internal PalAnalysesCheckHelper AnalysesCheckHelper = new PalAnalysesCheckHelper();  
        #endregion

        #region Properties

        public abstract string Name { get; protected set; }

        public abstract IEnumerable<IPalMethod> Methods { get; set; }

        #endregion

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods

        public abstract bool CheckInjectionModeAvailability(IEnumerable<PalModule> modules);

        public abstract void ProvideModules(IEnumerable<PalModule> modules);

        public abstract void CreateNewMethod(IEnumerable<PalModule> modules);

        public abstract void CopyMethod(IEnumerable<PalModule> modules);

        public abstract IEnumerable<string> CheckInjectionModeBeforeStart(PalJob job, IEnumerable<PalModule> availableModules);

        public IPalMethod SelectedMethod
        {
            // With nothing selected the first method is returned, or null if Methods is empty.
            get { return _selectedMethod ?? (Methods.FirstOrDefault()); }
            set
            {
                _selectedMethod = value;
                OnPropertyChanged("SelectedMethod");
            }
        }

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void InitMethod(IPalMethod method, string filePath)
        {
            // Methods are keyed by name, so a method whose name is already present is ignored
            // here.
            bool isMethodNameUnique = !Methods.Where(x => x.MethodName == method.MethodName).Any();
            // A null or empty path makes File.Exists return false, so the order of these checks
            // does not matter.
            bool isPathExists = File.Exists(filePath) && !string.IsNullOrEmpty(filePath);
            if (isMethodNameUnique && isPathExists)
            {
                // Concat replaces Methods with a new sequence, so the setter raises the Methods
                // change notification.
                Methods = Methods.Concat(new IPalMethod[] { method });
                SelectedMethod = method;
                AddNewMethodPath(method.MethodName, filePath);
            }
        }

        public bool IsMethodSaved(string methodName)
        {
            return PalMethodsPaths.ContainsKey(methodName);
        }

        public string GetMethodFilePathByMethodName(string methodName)
        {
            // Throws KeyNotFoundException for an unsaved name, so check IsMethodSaved first.
            return PalMethodsPaths[methodName];
        } 
        #endregion

        #region private members

        private void AddNewMethodPath(string methodName, string methodPath)
        {
            // Only the first path stays for a name; a later path for the same name is dropped.
            if (!PalMethodsPaths.ContainsKey(methodName))
            {
                PalMethodsPaths.Add(methodName, methodPath);
            }
        }

        #endregion
    }
}
