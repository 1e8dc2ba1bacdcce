/*
 * Path-keyed child dictionary carrying a label; ClassWrapper labels its instance "Properties".
 */
using System.Collections.Generic;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  public class PropertiesDictionary : Dictionary<string, WrapperBase>
  {
    public string Name { get; private set; }

    public PropertiesDictionary(string name)
    {
      Name = name;
    }
  }
}
