/*
 * Evaluates a list of property-path expressions against a root object and yields each expression's
 * position paired with its value. A segment with empty brackets marks a collection. Evaluation
 * then fans out over its items and runs the remaining expressions once per item, so one call can
 * yield many rows. A shared context dictionary lets segments save intermediate objects by name for
 * later segments to start from.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Export2Excel
{
    internal static class PropertyProcessor
    {
        /// <summary>
        /// Walks the segments in order. Once the current object is null, every later segment gives
        /// null instead of throwing.
        /// </summary>
        private static object GetValue(Object obj, IEnumerable<PropertyExpression> properties,
            IDictionary<String, Object> contexts)
        {
            foreach (var p in properties)
            {
                // The empty name is preset to the root, so a ":Name" segment restarts from it.
                if (p.Context1 != null)
                    obj = contexts[p.Context1];

                obj = (p.IsCollection || (p.Index == null)) ?
                    (obj != null) ? PropertyReflector.GetValue(obj, p.Name) : null :
                    (obj != null) ? PropertyReflector.GetValue(obj, p.Name, p.Index) : null;

                if (p.Context2 != null)
                    contexts[p.Context2] = obj;
            }

            return obj;
        }

        private static IEnumerable<KeyValuePair<Int32, Object>> Process(Object root, IList<String> expressions,
            Int32 iteration, IDictionary<String, Object> contexts)
        {
            for (var i = iteration; i < expressions.Count; i++)
            {
                var expression = PropertyExpression.Parse(expressions[i]).ToArray();
                var lastProperty = expression[expression.Length - 1];
                Object propertyValue;

                try
                {
                    propertyValue = GetValue(root, expression, contexts);
                }
                catch (PropertyException e)
                {
                    // Records which expression failed before rethrowing the same exception.
                    e.Data["Expression"] = i;
                    throw;
                }

                if (lastProperty.IsCollection)
                {
                    // A null collection value yields no rows for this collection.
                    if (propertyValue == null)
                        yield break;

                    foreach (var item in (System.Collections.IEnumerable)propertyValue)
                    {
                        if (lastProperty.Context2 != null)
                            contexts[lastProperty.Context2] = item;

                        // Recursion starts at the next expression with the item as root.
                        // Expressions after a collection are therefore evaluated per item, and
                        // this loop stops here.
                        foreach (var n in Process(item, expressions, i + 1, contexts))
                            yield return n;
                    }

                    yield break;
                }
                else
                    yield return new KeyValuePair<Int32, object>(i, propertyValue);
            }
        }

        public static IEnumerable<KeyValuePair<Int32, Object>> Process(Object root, IList<String> expressions)
        {
            var contexts = new Dictionary<String, Object>(expressions.Count + 1);
            contexts[String.Empty] = root;
            return Process(root, expressions, 0, contexts);
        }
    }
}
