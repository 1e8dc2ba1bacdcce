/*
 * Keeps an ordered set of uniquely named attributes, with positional access through a list and
 * name lookup through a Hashtable that hold the same Attr objects. Every typed Add method goes
 * through AddAttribute, which assigns the type code (1 byte, 2 char, 3 short, 4 int, 5 float, 6
 * double), widens char lengths and stores the value through Attr.SetValue. Attributes added
 * without a variable id get VarId -1, which makes them global.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
    [Serializable]
    public class AttrCollection
    {
        /// <summary>
        /// Insertion order sets the positions used by this[int].
        /// </summary>
        private readonly List<Attr> _attrList = new List<Attr>();
        private Hashtable _hash = new Hashtable();

        /// <summary>
        /// The copy shares the same Attr instances as the source, so a change to an attribute
        /// through one collection shows in the other.
        /// </summary>
        public AttrCollection(AttrCollection collection)
        {
            _attrList = new List<Attr>(collection.Count);
            for (int i = 0; i < collection.Count; i++)
            {
                _attrList.Add(collection[i]);
                _hash.Add(collection[i].Name, collection[i]);
            }
        }

        public AttrCollection()
        {
            _attrList = new List<Attr>();
        }

        internal void AddStringAttribute(string name, int length, int varid, string val = "")
        {
            if (val == null) val = "";
            AddAttribute(name, length, varid, val.ToCharArray());
        }
        
        public void AddStringAttribute(string name, int length, string val = "")
        {
            if(val == null) val ="";
            AddAttribute(name, length, val.ToCharArray());
        }

        /// <summary>
        /// The length covers the characters plus one slot, so "abc" gets length 4.
        /// </summary>
        public void AddStringAttribute(string name, string val)
        {
          if(val == null) val= "";
          AddAttribute(name, val.Length+1, val.ToCharArray());
        }

        public void AddIntAttribute(string name, int length, params int[] arVal)
        {
            AddAttribute(name, length, arVal, 4);
        }

        /// <summary>
        /// Unlike the params overload above, the second argument here is the variable id, and the
        /// length comes third.
        /// </summary>
        public void AddIntAttribute(string name, int varId, int length, int[] arVal)
        {
            AddAttribute(name, length, varId, arVal, 4);
        }


        public void AddDoubleAttribute(string name, int length, params double[] arVal)
        {
            AddAttribute(name, length, arVal, 6);
        }

        public void AddFloatAttribute(string name, int length, float[] arVal)
        {
            AddAttribute(name, length, arVal, 5);
        }

        public void AddShortAttribute(string name, int length, short[] arVal)
        {
            AddAttribute(name, length, arVal, 3);
        }

        public void AddByteAttribute(string name, int length, byte[] arVal)
        {
            AddAttribute(name, length, arVal, 1);
        }

        internal void AddAttribute(string name, int length, int varid, Array arVal, int type = 2)
        {
          Attr attr;
            // For char attributes the length is raised to at least the array length plus one:
            // "abc" with length 2 becomes 4, and a null array gives at least 1. Other types keep
            // the length they were given.
            if (type == 2)
            {
                var arrLen = (arVal != null) ? arVal.Length + 1 : 1;
                if (length < arrLen)
                    length = arrLen;
            }
            
            attr = new Attr(name, type, length, varid);
            _attrList.Add(attr);
            // Hashtable.Add throws ArgumentException when the name is already present, so names
            // must be unique.
            _hash.Add(name, attr);
            attr.SetValue(arVal);
            
        }

        internal void AddAttribute(string name, int length, Array arVal, int type = 2)
        {
          Attr attr;
            if (type == 2)
            {
                var arrLen = (arVal != null) ? arVal.Length + 1 : 1;
                if (length < arrLen)
                    length = arrLen;
            }

            attr = new Attr(name, type, length, -1);
            _attrList.Add(attr);
            _hash.Add(name, attr);
            attr.SetValue(arVal);
        }

        public Attr GetAttribute(string name)
        {
            // Null, empty or whitespace names return null without a table lookup.
            if (string.IsNullOrWhiteSpace(name)) return null;

            if (!_hash.ContainsKey(name)) return null;
            return (Attr) _hash[name];
        }
        
        public Attr this[int x]
        {
            get {
                // An index outside the range returns null instead of throwing.
                if (x >= 0 && x < _attrList.Count)
                    return _attrList[x];
                return null;
            }
        }
        
        public Attr this[string name]
        {
            get { return GetAttribute(name); }
        }

        public string GetVal(string name)
        {
            var attribute = GetAttribute(name);
            if (attribute == null) return null;

            var str = "";
            // Reads the value as a char[] and joins its characters exactly as stored, with no
            // trimming.
            foreach (var ch in (char[]) attribute.Value)
            {
                str = str + (ch).ToString();
            }
            return str;
        }
        
        public int Count
        {
            get { return _attrList.Count; }
        }
    }
	
}
