/*
 * A named group of processing items that can be switched on and off and that shares variables
 * among its items. Variables live in items implementing IVariablesContainerProcessingItem. Items
 * implementing IVariableDependentProcessingItem look them up through events this section
 * subscribes. Items implementing IVariableInitializerProcessingItem push new variables back
 * through OnInitVariables. ItemsCollectionChanged keeps these subscriptions in step as items enter
 * and leave Items, and the Items setter moves that handler to a replacement collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Scheduler.Properties;
using Welnovel.Panel.Utils;

namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    public class ProcessingSection : NotifyPropertyChanged
    {
        public ProcessingSection()
        {
            Items.CollectionChanged += ItemsCollectionChanged;
            
            Items.OfType<IVariableDependentProcessingItem>().ProcessAll(i =>
            {
                i.OnGetVariable += OnGetVariable;
                i.OnGetVariables += OnGetVariables;
            });

            Items.OfType<IVariableInitializerProcessingItem>().ProcessAll(i =>
            {
                i.OnInitVariables += OnInitVariables;
            });
        }

        /// <summary>
        /// Adds each incoming variable to the first container item, creating a
        /// SetVariablesProcessingItem when there is none, and skips any variable whose Id already
        /// exists in a container. Example: containers hold A and B and the incoming batch is A, C,
        /// so only C is added.
        /// </summary>
        private void OnInitVariables(IEnumerable<ProcessingVariable> variables)
        {
            var container = Items.OfType<IVariablesContainerProcessingItem>().FirstOrDefault();

            if (container == null)
            {
                // Inserting at index 0 puts the new container ahead of every other item, so it
                // also runs first when the task walks the section.
                Items.Insert(0, new SetVariablesProcessingItem());

                container = Items.OfType<IVariablesContainerProcessingItem>().FirstOrDefault();
            }

            using (var enumerator = variables.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ProcessingVariable variable = enumerator.Current;

                    // Variables is rebuilt on each pass, so a second variable with the same Id in
                    // one batch is skipped once the first has been added.
                    if (!Variables.Any(v => v.Id == variable.Id) && container != null)
                    {
                        container.AddVariables(variable);
                    }
                }
            }
        }

        private IEnumerable<ProcessingVariable> OnGetVariables(IVariableDependentProcessingItem arg)
        {
            return Variables;
        }
        
        #region Fields

        public const string IsActivePropertyName = "IsActive";
        private bool _isActive = true;

        public const string NamePropertyName = "Name";
        private string _name;

        public const string ItemsPropertyName = "Items";
        private ObservableCollection<ProcessingItem> _items = new ObservableCollection<ProcessingItem>();

        #endregion

        #region Properties
        
        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value, IsActivePropertyName); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NamePropertyName); }
        }

        public ObservableCollection<ProcessingItem> Items
        {
            get { return _items; }
            set
            {
                if (_items != null) _items.CollectionChanged -= ItemsCollectionChanged;

                SetProperty(ref _items, value, ItemsPropertyName);

                if (_items != null) _items.CollectionChanged += ItemsCollectionChanged;
            }
        }
        #endregion

        #region Support methods
                
        /// <summary>
        /// Items that leave Items lose their variable-event subscriptions, and items that enter
        /// gain them, so removed items no longer reach this section.
        /// </summary>
        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                e.OldItems.OfType<IVariableDependentProcessingItem>().ProcessAll(i =>
                {
                    i.OnGetVariable -= OnGetVariable;
                    i.OnGetVariables -= OnGetVariables;
                });
                e.OldItems.OfType<IVariableInitializerProcessingItem>().ProcessAll(i =>
                {
                    i.OnInitVariables -= OnInitVariables;
                });
            }

            if (e.NewItems != null)
            {
                e.NewItems.OfType<IVariableDependentProcessingItem>().ProcessAll(i =>
                {
                    i.OnGetVariable += OnGetVariable;
                    i.OnGetVariables += OnGetVariables;
                });
                e.NewItems.OfType<IVariableInitializerProcessingItem>().ProcessAll(i =>
                {
                    i.OnInitVariables += OnInitVariables;

                    // The work item defers InitVariables so it runs outside this handler, after
                    // the change completes; the item's OnInitVariables, subscribed just above, can
                    // then insert a container into Items.
                    PanelThreadHelper.QueueUserWorkItem(() =>
                    {
                        // invoke to wait until command start load
                        PanelThreadHelper.Invoke(i.InitVariables);
                    });
                    
                });
            }
        }

        /// <summary>
        /// Returns the first variable with a matching Id across all containers in item order, or
        /// null when none matches.
        /// </summary>
        private ProcessingVariable OnGetVariable(IVariableDependentProcessingItem item, string variableId)
        {
            return Variables.FirstOrDefault(v => v.Id == variableId);
        }

        /// <summary>
        /// Rebuilt on every access from the containers in Items order, so it reflects current
        /// contents and callers get a fresh array.
        /// </summary>
        private ProcessingVariable[] Variables => Items.OfType<IVariablesContainerProcessingItem>().SelectMany(i => i.GetVariables()).ToArray();
        #endregion
    }
}
