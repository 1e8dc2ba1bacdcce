/*
 * Two dictionary types for the wrapper tree. One keys child wrappers by path and has a fixed name.
 * The other stores leaf wrappers, and its Add ignores a key that already exists.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    public class PropertiesDictionary:Dictionary<string,WrapperBase>
    {
        public string Name { get; private set; }

        public PropertiesDictionary(string name)
        {
            Name = name;
        }
    }

    public class PropertyStorage : Dictionary<string, IPropertyWrapper>
    {
        /// <summary>
        /// Because this hides Add, the first value for a key wins only when called through
        /// PropertyStorage. Through a base Dictionary reference, a duplicate key still throws.
        /// </summary>
        public new void  Add(string key, IPropertyWrapper value)
        {
            if(Keys.Contains(key))return;
            base.Add(key,value);
        }
        

    }


}
