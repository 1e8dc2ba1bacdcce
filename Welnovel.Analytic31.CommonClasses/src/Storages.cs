/*
 * Fixes Store<T> to double and string. The parameterless constructors register in global storage,
 * and the others register in the given location.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public class StoreDouble : Store<double>
    {
        public StoreDouble()
        {
        }

        public StoreDouble(string path, double defValue, string name, StorageLocations store)
            : base(path, defValue, name, store)
        {
        }
    }

    public class StoreString : Store<string>
    {
        public StoreString()
        {
        }

        public StoreString(string path, string defValue, string name, StorageLocations store)
            : base(path, defValue, name, store)
        {
        }
    }
}
