using System;

namespace Validation.Annotations
{
  /// <summary>
  /// Indicates that IEnumerable, passed as parameter, is enumerated immediately.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
  public sealed class InstantHandleAttribute : Attribute
  {
  }
}
