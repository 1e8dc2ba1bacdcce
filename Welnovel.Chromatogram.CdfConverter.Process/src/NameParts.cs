/*
 * An ordered list of name parts whose active entries are joined into a file name. Init creates one
 * part for each NamePartType, and ToString joins the chromatogram values of the active parts.
 */
using Welnovel.Chromatogram.Model.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Chromatogram.CdfConverter.Process
{
    [Serializable]
    public class NameParts : NotifyPropertyChanged
    {
        private ObservableCollection<NamePart> _items = new ObservableCollection<NamePart>();

        public NameParts()
        {
            
        }

        public void Init()
        {
            // Enum.GetValues returns the values sorted by their underlying numbers. Init appends
            // without clearing, so a second call adds every part again.
            foreach (var nameItem in Enum.GetValues(typeof (NamePartType)).OfType<NamePartType>())
            {
                // Only the sampling date and chromatogram number start active, the same parts used
                // by ScriptManager.DefaultScript.
                Items.Add(new NamePart { Type = nameItem, IsActive = nameItem == NamePartType.SamplingDate || nameItem == NamePartType.ChromatogramNumber });
            }
        }

        public ObservableCollection<NamePart> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        public string ToString(Model.Chromatogram chromatogram)
        {
            // Null or empty values are skipped, so no double spaces appear; a date plus the number
            // "0007" gives the date, one space, then "0007".
            return string
                .Join(" ", Items
                            .Where(i => i.IsActive)
                            .Select(i => i.ToString(chromatogram))
                            .Where(s => !string.IsNullOrEmpty(s)));
        }
        
    }
}
