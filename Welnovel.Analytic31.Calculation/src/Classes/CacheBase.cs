/*
 * Loads an implementation of T from an assembly file the first time Instance is read, and keeps it
 * for the life of the object. Init scans the file's public types for the first non-interface type
 * assignable to T that the subclass's Check accepts, and creates it with its parameterless
 * constructor. OnInit then lets the subclass wire up the instance, and OnInitialized subscribers
 * are told. Each file's type list is loaded once and shared through a static, locked dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.Calculation.Classes
{
    public abstract class CacheBase<T>
    {
        /// <summary>
        /// Keyed by file name. A static field in a generic class exists once per closed T, so
        /// CacheBase&lt;ICalculation&gt; and CacheBase&lt;IReportTemplate&gt; do not share entries.
        /// </summary>
        private static Dictionary<string, Type[]> _dicCache = new Dictionary<string, Type[]>();
        
        private readonly string _fileName;
        private readonly Type _type;
        private T _instance;

        protected abstract void OnInit();

        protected CacheBase(string fileName)
        {
            _fileName = fileName;
            _type = typeof(T);
        }

        protected virtual bool Check(Type type)
        {
            return true;
        }

        protected bool IsInit { get; private set; }

        public T Instance
        {
            get
            {
                
                // Init sets IsInit before it scans. A failed load is therefore never retried,
                // later reads return the null result, and the Instance read inside OnInit does not
                // recurse.
                if (!IsInit)
                {
                    _instance = Init();
                    OnInit();
                    CallOnInitialized();
                }

                return _instance;
            }
        }

        protected T Init()
        {
            try
            {
                IsInit = true;

                foreach (var type in GetTypes().Where(a=>a.IsPublic && Loads(a)))
                {
                    if (_type.IsAssignableFrom(type) && !type.IsInterface)
                    {
                        // The base Check accepts any type, so the first match wins; subclasses
                        // narrow this to one exact FullName.
                        if (Check(type))
                            return (T)Activator.CreateInstance(type);
                    }

                }
                
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }

            return default(T);
        }

        /// <summary>
        /// A type whose fields cannot be loaded (under Mono, one with WPF fields) fails the type check;
        /// it is skipped so the other types of the file still serve.
        /// </summary>
        private bool Loads(Type type)
        {
            try
            {
                // The result is discarded; only whether the check throws matters.
                _type.IsAssignableFrom(type);
                return true;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        public event Action<object> OnInitialized;

        private void CallOnInitialized()
        {
            // Copying the delegate first means a handler removed between the null test and the
            // call cannot cause a null invocation.
            var re = OnInitialized;

            if (re != null)
                re(this);
        }

        private Type[] GetTypes()
        {
            try
            {
                Type[] types;

                lock (_dicCache)
                {
                    if (!_dicCache.TryGetValue(_fileName, out types))
                    {
                        try
                        {
                            types = Assembly.LoadFrom(_fileName).GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            // The types that did load still serve.
                            types = e.Types.Where(t => t != null).ToArray();
                        }
                        _dicCache[_fileName] = types;
                    }
                }

                return types;
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }

            // A null here makes the Where in Init throw, and Init's catch logs it before returning
            // default.
            return null;
        }
    }
}
