/*
 * Evaluates a C# expression at runtime, with named double variables. GetCode wraps the expression
 * in a generated class whose static GetValue method declares each variable as a local double and
 * returns the expression. ExecuteFunction compiles that source in memory, referencing every
 * assembly registered through AddUsings, and then invokes GetValue by reflection. The assembly
 * list is static and shared by all calls, so AddUsings must run before any evaluation that needs
 * those assemblies.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Microsoft.CSharp;
using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Linq;

namespace Welnovel.Panel.ServiceOperations.Helpers
{
    /// <summary>
    /// Two pairs are equal when their keys match, whatever their values, so Distinct keeps the
    /// first value given for each name.
    /// </summary>
    class VarComparer : IEqualityComparer<KeyValuePair<string, double>>
    {
        #region Implementation of IEqualityComparer<in KeyValuePair<string,double>>

        public bool Equals(KeyValuePair<string, double> x, KeyValuePair<string, double> y)
        {
            return string.Equals(x.Key, y.Key);
        }

        public int GetHashCode(KeyValuePair<string, double> obj)
        {
            return string.IsNullOrEmpty(obj.Key) ? 0 : obj.Key.GetHashCode();
        }

        #endregion
    }


    public class FunctionExecutor
    {
        #region Static Fields

        /// <summary>
        /// Never cleared. Each assembly supplies both a compiler reference (its Location) and a
        /// using directive named after the assembly.
        /// </summary>
        private static readonly List<Assembly> Usings = new List<Assembly>();

        #endregion

        #region Public methods

        public static object ExecuteFunction(string function, IEnumerable<KeyValuePair<string, double>> variables)
        {
            string program = GetCode(function, variables);

            var cs = new CSharpCodeProvider();
            var parameters = new CompilerParameters { GenerateInMemory = true };
            foreach (Assembly assembly in Usings)
            {
                parameters.ReferencedAssemblies.Add(assembly.Location);
            }
            CompilerResults results = cs.CompileAssemblyFromSource(parameters, program);
            if (results.Errors.HasErrors)
            {
                // Only errors go into the message, one per line, so warnings alone do not stop
                // execution.
                throw new InvalidOperationException(string.Join(Environment.NewLine,
                    results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()).ToArray()));
            }
            // This name must match the namespace and class that GetCode writes.
            Type type = results.CompiledAssembly.GetType("ServiceOperations.FunctionCompiler");
            MethodInfo getValueMethod = type.GetMethod("GetValue");
            // GetValue is static and has no parameters, so the target and arguments are null; for
            // "x * 2" with x = 3, the result is 6.0 boxed as object.
            return getValueMethod.Invoke(null, null);
        }

        private static string GetCode(string userFunction, IEnumerable<KeyValuePair<string, double>> variables)
        {
            var builder = new StringBuilder();

            builder.AppendLine("using System;");
            foreach (Assembly assembly in Usings)
            {
                builder.AppendLine(string.Format("using {0};", assembly.GetName().Name));
            }
            builder.AppendLine("namespace ServiceOperations");
            builder.AppendLine("{");
            builder.AppendLine("public class FunctionCompiler");
            builder.AppendLine("{");
            builder.AppendLine("public static object GetValue()");
            builder.AppendLine("{");
            if (variables != null)
            {
                variables = variables.Distinct(new VarComparer());
                foreach (KeyValuePair<string, double> variable in variables)
                {
                    // InvariantCulture keeps a decimal point, so 2.5 is written as "double x =
                    // 2.5;" even under a culture that uses a comma.
                    builder.AppendLine(string.Format("double {0} = {1};", variable.Key, variable.Value.ToString(CultureInfo.InvariantCulture)));    
                }
            }
            // The expression is inserted verbatim, so it can use the declared variables and any
            // namespaces brought in by the usings.
            builder.AppendLine(string.Format("return {0};", userFunction));
            builder.AppendLine("}");
            builder.AppendLine("}");
            builder.AppendLine("}");

            return builder.ToString();
        }

        public static void AddUsings(params Assembly[] usings)
        {
            foreach (Assembly assembly in usings)
            {
                Usings.Add(assembly);
            }
        }

        #endregion
    }
}
