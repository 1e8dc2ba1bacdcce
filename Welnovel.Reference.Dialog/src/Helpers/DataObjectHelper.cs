/*
 * A read-only IDataObject that hands out a preset text and an in-process object, plus routed event
 * arguments that carry such an object. Only the three-argument GetData and GetFormats(bool) report
 * content. Every SetData overload does nothing.
 */
using System;
using System.Windows;

namespace Welnovel.Reference.Dialog.Helpers
{
    public class GetDataEventArgs : RoutedEventArgs
    {
        public IDataObject Data { get; set; }
    }

// ReSharper disable once InconsistentNaming
    public class DataObjectHelper : IDataObject
    {
        public const string INTERNAL_DATA_FORMAT = "InternalFormat";

        public string TextData { get; set; }
        public object InternalData { get; set; }

        public object GetData(string format)
        {
            return null;
        }

        public object GetData(Type format)
        {
            return null;
        }

        public object GetData(string format, bool autoConvert)
        {
            // Text passes through a WPF DataObject, so both string formats give the same string.
            // SetText rejects null, so TextData must be set before text is requested.
            if (format == DataFormats.StringFormat || format == DataFormats.UnicodeText)
            {
                var dataObject = new DataObject();
                dataObject.SetText(TextData);
                return dataObject.GetData(DataFormats.StringFormat);
            }
            if (format == INTERNAL_DATA_FORMAT)
                return InternalData;

            return null;
        }

        public bool GetDataPresent(string format)
        {
            // Returns true for any format, including formats for which GetData then returns null.
            return true;
        }

        public bool GetDataPresent(Type format)
        {
            return false;
        }

        public bool GetDataPresent(string format, bool autoConvert)
        {
            return true;
        }

        public string[] GetFormats()
        {
            return null;
        }

        public string[] GetFormats(bool autoConvert)
        {
            return new[]{DataFormats.StringFormat, DataFormats.UnicodeText, INTERNAL_DATA_FORMAT};
        }

        public void SetData(object data)
        {
        }

        public void SetData(string format, object data)
        {
        }

        public void SetData(Type format, object data)
        {
        }

        public void SetData(string format, object data, bool autoConvert)
        {
        }
    }
}
