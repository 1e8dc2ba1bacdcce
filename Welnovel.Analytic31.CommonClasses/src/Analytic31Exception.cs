/*
 * Project-specific exception with the usual constructor set. The [Serializable] attribute and the
 * protected serialization constructor let an instance be rebuilt by runtime serialization with its
 * message and inner exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Welnovel.Analytic31.CommonClasses
{
    [Serializable]
    public class Analytic31Exception : Exception
    {
        public Analytic31Exception() { }

        [Localizable(false)]
        public Analytic31Exception(string message) : base(message) { }

        public Analytic31Exception(string message, Exception inner) : base(message, inner) { }

        protected Analytic31Exception(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
