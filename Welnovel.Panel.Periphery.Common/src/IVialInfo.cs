/*
 * Vial with a name and a numeric id that notifies on changes.
 */
using System.ComponentModel;

namespace Welnovel.Panel.Periphery.Common
{
    public interface IVialInfo : INotifyPropertyChanged
    {
        string Name { get; }
        int Id { get; }
    }
}
