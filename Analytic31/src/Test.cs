/*
 * Serializable class holding two string properties, Mulder and Scully.
 */
using System;

namespace Welnovel.Analytic31
{
  [Serializable]
  public class Test
  {
    public string Mulder { get; set; }
    public string Scully { get; set; }
  }
}
