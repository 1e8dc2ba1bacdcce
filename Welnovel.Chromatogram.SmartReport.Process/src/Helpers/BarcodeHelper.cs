/*
 * Builds a map from short class name to type for every concrete FastReport barcode class in the
 * assembly that declares BarcodeBase. The map is built once, when the single shared instance is
 * created at type initialisation. Callers look up a type through the indexer or list the names
 * through Barcodes.
 */
using FastReport.Barcode;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    public class BarcodeHelper
    {

        /// <summary>
        /// Создание классов с встроенными штрихкодами. К примеру, EAN13Barcode, DataMatrixBarcode и тд.
        /// </summary>
        private BarcodeHelper()
        {
            // Dictionary.Add throws on a duplicate key, so two barcode classes sharing a short
            // name in different namespaces would make type initialisation fail.
            foreach (Type b in Assembly.GetAssembly(typeof(BarcodeBase)).GetTypes().Where(t => t.IsSubclassOf(typeof(BarcodeBase)) && !t.IsAbstract).ToArray())
            {
                _barcodes.Add(b.Name, b);
            }
        }

        private static readonly BarcodeHelper _instance = new BarcodeHelper();

        public static BarcodeHelper Instance
        {
            get { return _instance; }
        }

        private readonly Dictionary<string, Type> _barcodes = new Dictionary<string, Type>();

        public Type this[string typeName]
        {
            get
            {
                Type type;
                // Matching uses the exact, case-sensitive short class name, and an unknown name
                // gives null instead of throwing.
                return _barcodes.TryGetValue(typeName, out type) ? type : null;
            }
        }

        public IEnumerable<string> Barcodes
        {
            get { return _barcodes.Keys; }
        }
    }
}
