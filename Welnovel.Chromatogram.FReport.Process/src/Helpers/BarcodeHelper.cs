/*
 * Builds, once per process, a name-to-type table of every concrete BarcodeBase subclass in the
 * assembly that defines BarcodeBase, and serves lookups and the list of names through the single
 * shared Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FastReport.Barcode;

namespace Welnovel.Chromatogram.FReport.Process.Helpers
{
    public class BarcodeHelper
    {
        private static readonly BarcodeHelper _instance = new BarcodeHelper();
        
        private readonly Dictionary<string, Type> _barcodes = new Dictionary<string, Type>();


        private BarcodeHelper()
        {
            foreach (var type in
                Assembly.GetAssembly(typeof(BarcodeBase)).GetTypes().Where(t => t.IsSubclassOf(typeof(BarcodeBase)) && !t.IsAbstract).ToArray())
            {
                // Keyed by the simple type name; Dictionary.Add throws if two such types share a
                // name.
                _barcodes.Add(type.Name, type);
            }
        }

        public static BarcodeHelper Instance
        {
            get { return _instance; }
        }

        public Type this[string typeName]
        {
            get
            {
                Type innerType;
                // Unknown names yield null rather than throwing.
                return !_barcodes.TryGetValue(typeName, out innerType) ? null : innerType;
            }
        }

        public IEnumerable<string> Barcodes
        {
            get { return _barcodes.Keys; }
        }
    }
}
