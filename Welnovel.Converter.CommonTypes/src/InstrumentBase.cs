/*
 * Defines the "instrument" element with two nested CData parts marked WritableClass, so ToXml
 * writes them as child elements and FromXml reads into them. Each getter creates its object on
 * first access, which gives FromXml a non-null instance to fill.
 */
using System.IO.Compression;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.CommonTypes
{
    public abstract class InstrumentBase : NativeElementBase
    {
        protected const string ModeSeparator = "SEPARATOR-CFE146EF-E07E-4B96-936F-931BFA31E1F3";


        private CData _binaryMode;

        [WritableClass]
        public CData BinaryMode
        {
            get
            {
                // Created with the id GetSpecificId returns, so the subclass decides it; after
                // null is assigned, the next read creates a new one.
                return _binaryMode ?? (_binaryMode = new CData("binary_mode", GetSpecificId(), string.Empty));
            }
            set
            {
                _binaryMode = value;
            }
        }

        private CData _textualMode;

        [WritableClass]
        public CData TextualMode
        {
            get
            {
                return _textualMode ?? (_textualMode = new CData("textual_mode", "", string.Empty));
            }
            set
            {
                _textualMode = value;
            }
        }

        public abstract string GetSpecificId();

        protected override string ClassName
        {
            get { return "instrument"; }
        }
    }
}
