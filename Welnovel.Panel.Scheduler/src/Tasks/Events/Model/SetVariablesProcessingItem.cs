/*
 * The container item that holds a section's variables. The section reads them through GetVariables
 * and adds to them through AddVariables when an initializer item supplies new ones. Running it
 * does nothing to the instrument and only reports the ids of the variables it holds.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Panel.Scheduler.Properties;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public class SetVariablesProcessingItem : ProcessingItem, IVariablesContainerProcessingItem
    {
        #region Fields

        private ObservableCollection<ProcessingVariable> _variables = new ObservableCollection<ProcessingVariable>();

        public const string VariablesPropertyName = "Variables";
        
        #endregion
        
        #region Overrides of ProcessingItem

        public override string Id
        {
            get { return "SetVariablesProcessingItem"; }
        }

        public override string Name
        {
            get { return Resources.SetVariablesProcessingItem_Name; }
        }

        protected override ProcessingResult DoWork()
        {
            return new ProcessingResult(this, ProcessingStatus.Succided, "Имеем на борту переменные " + string.Join(", ", Variables.Select(v => v.Id)));
        }
        #endregion

        #region Properties

        public ObservableCollection<ProcessingVariable> Variables
        {
            get { return _variables; }
            set
            {
                SetProperty(ref _variables, value, VariablesPropertyName);
            }
        }
        #endregion

        #region Overrides of ProcessingItem

        public override ProcessingItem CreateInstance()
        {
            return new SetVariablesProcessingItem();
        }
        #endregion

        #region Implementation of IVariablesContainerProcessingItem

        /// <summary>
        /// Returns the live collection, not a copy, so anyone holding it sees later additions.
        /// </summary>
        public IEnumerable<ProcessingVariable> GetVariables()
        {
            return Variables;
        }

        /// <summary>
        /// Appends the variables in the given order without checking their Id;
        /// ProcessingSection.OnInitVariables filters duplicates before it calls this method.
        /// </summary>
        public void AddVariables(params ProcessingVariable[] variables)
        {
            foreach (var variable in variables)
            {
                Variables.Add(variable);
            }
        }

        #endregion
    }
}
