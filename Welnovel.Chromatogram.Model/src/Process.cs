/*
 * Defines serializable settings objects for chromatogram processing: integration, identification,
 * calibration and quantitation parameters, a generic enabled process entry carrying extras, a list
 * of such entries, and user or run information, plus helpers that check values. Most properties
 * follow one pattern: a private field marked as a data member, holding a default initializer, and
 * a public property that writes through the inherited SetProperty, passing the matching internal
 * name constant. The validation helpers produce error strings lazily through iterators and LINQ,
 * so nothing is checked until the caller enumerates the result.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Numeric integration settings. The field initializers give Width1 2, Width2 5, Threshold 5,
    /// Asymmetry 0.7, Plateau 2 and Base 0.5, and the Min values and Rider 0. With
    /// DataContractSerializer, constructors and field initializers do not run when an object is
    /// deserialized, so a member missing from stored data stays at 0 or false rather than taking
    /// these defaults.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProcessIntegration : Item
    {
        /// <summary>
        /// Each name constant has to match its property name exactly, because it is the name passed
        /// to SetProperty whenever that property is assigned.
        /// </summary>
        internal const string Width1Prop = "Width1";
        [DataMember]
        private double _width1 = 2;

        public double Width1
        {
            get { return _width1; }
            set { SetProperty(ref _width1, value, Width1Prop); }
        }     
        
        internal const string Width2Prop = "Width2";
        [DataMember]
        private double _width2 = 5;

        public double Width2
        {
            get { return _width2; }
            set { SetProperty(ref _width2, value, Width2Prop); }
        }
        
        internal const string ThresholdProp = "Threshold";
        [DataMember]
        private double _threshold = 5;

        public double Threshold
        {
            get { return _threshold; }
            set { SetProperty(ref _threshold, value, ThresholdProp); }
        }
        
        internal const string AsymmetryProp = "Asymmetry";
        [DataMember]
        private double _asymmetry = 0.7;

        public double Asymmetry
        {
            get { return _asymmetry; }
            set { SetProperty(ref _asymmetry, value, AsymmetryProp); }
        }
        
        internal const string PlateauProp = "Plateau";
        [DataMember]
        private double _plateau = 2;

        public double Plateau
        {
            get { return _plateau; }
            set { SetProperty(ref _plateau, value, PlateauProp); }
        }
        
        internal const string BaseProp = "Base";
        [DataMember]
        private double _base = 0.5;

        public double Base
        {
            get { return _base; }
            set { SetProperty(ref _base, value, BaseProp); }
        }
        
        internal const string RiderProp = "Rider";
        [DataMember]
        private double _rider = 0;

        public double Rider
        {
            get { return _rider; }
            set { SetProperty(ref _rider, value, RiderProp); }
        }
        
        internal const string MinAreaProp = "MinArea";
        [DataMember]
        private double _minArea = 0;

        public double MinArea
        {
            get { return _minArea; }
            set { SetProperty(ref _minArea, value, MinAreaProp); }
        }
        
        internal const string MinHeightProp = "MinHeight";
        [DataMember]
        private double _minHeight = 0;

        public double MinHeight
        {
            get { return _minHeight; }
            set { SetProperty(ref _minHeight, value, MinHeightProp); }
        }
        
        internal const string MinWidthProp = "MinWidth";
        [DataMember]
        private double _minWidth = 0;

        public double MinWidth
        {
            get { return _minWidth; }
            set { SetProperty(ref _minWidth, value, MinWidthProp); }
        }
        
        internal const string DisableEventsProp = "DisableEvents";
        [DataMember]
        private bool _disableEvents;

        public bool DisableEvents
        {
            get { return _disableEvents; }
            set { SetProperty(ref _disableEvents, value, DisableEventsProp); }
        }

        internal const string TemplateProp = "Template";
        [DataMember]
        private IntegrationTemplate _template;
        /// <summary>
        /// Has no initializer, so it stays null until it is assigned; code that reads it must
        /// handle a null template.
        /// </summary>
        public IntegrationTemplate Template
        {
            get { return _template; }
            set { SetProperty(ref _template, value, TemplateProp); }
        }
    }
    
    /// <summary>
    /// Identification settings. Reper starts as IdentificationWindow.MaxHeight, and
    /// UseUndetectedRepers starts as true. Usual and Index start at their enum's zero value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProcessIdentification : Item
    {
        public ProcessIdentification() 
        {
        }

        internal const string ReperProp = "Reper";
        [DataMember]
        private IdentificationWindow _reper = IdentificationWindow.MaxHeight;

        public IdentificationWindow Reper
        {
            get { return _reper; }
            set { SetProperty(ref _reper, value, ReperProp); }
        }
        
        internal const string UsualProp = "Usual";
        [DataMember]
        private IdentificationWindow _usual;

        public IdentificationWindow Usual
        {
            get { return _usual; }
            set { SetProperty(ref _usual, value, UsualProp); }
        }
        
        internal const string IndexProp = "Index";
        [DataMember]
        private IdentificationIndex _index;

        public IdentificationIndex Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value, IndexProp); }
        }
        
        internal const string DeadTimeProp = "DeadTime";
        [DataMember]
        private double _deadTime;

        public double DeadTime
        {
            get { return _deadTime; }
            set { SetProperty(ref _deadTime, value, DeadTimeProp); }
        }
        
        internal const string RemoveUnknownsProp = "RemoveUnknowns";
        [DataMember]
        private bool _removeUnknowns;

        public bool RemoveUnknowns
        {
            get { return _removeUnknowns; }
            set { SetProperty(ref _removeUnknowns, value, RemoveUnknownsProp); }
        }

        /// <summary>
        /// An auto-property with no backing data member. It is not part of the data contract and
        /// never goes through SetProperty, so it is lost on a serialization round trip and reports
        /// no change when it is set.
        /// </summary>
        public bool TabooRemoveUnknowns { get; set; }

        internal const string UseUndetectedRepersProp = "UseUndetectedRepers";
        [DataMember]
        private bool _useUndetectedRepers = true;

        public bool UseUndetectedRepers
        {
            get { return _useUndetectedRepers; }
            set { SetProperty(ref _useUndetectedRepers, value, UseUndetectedRepersProp); }
        }

        internal const string SolventProp = "Solvent";
        [DataMember]
        private string _solvent;

        public string Solvent
        {
            get { return _solvent; }
            set { SetProperty(ref _solvent, value, SolventProp); }        
        }
    }

    /// <summary>
    /// Calibration settings. Every flag starts as false, and Type and SignificanceCheck start at
    /// their enum's zero value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProcessCalibration : Item
    {
        internal const string TypeProp = "Type";
        [DataMember]
        private CalibrationType _type;

        public CalibrationType Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value, TypeProp); }
        }
        
        internal const string SignificanceCheckProp = "SignificanceCheck";
        [DataMember]
        private SignificanceCheck _significanceCheck;

        public SignificanceCheck SignificanceCheck
        {
            get { return _significanceCheck; }
            set { SetProperty(ref _significanceCheck, value, SignificanceCheckProp); }
        }
        
        internal const string UseVolumeProp = "UseVolume";
        [DataMember]
        private bool _useVolume;

        public bool UseVolume
        {
            get { return _useVolume; }
            set { SetProperty(ref _useVolume, value, UseVolumeProp); }
        }
        
        internal const string UseRelativeInternalStandardProp = "UseRelativeInternalStandard";
        [DataMember]
        private bool _useRelativeInternalStandard;

        public bool UseRelativeInternalStandard
        {
            get { return _useRelativeInternalStandard; }
            set { SetProperty(ref _useRelativeInternalStandard, value, UseRelativeInternalStandardProp); }
        }
        
        internal const string UseInverseRelationProp = "UseInverseRelation";
        [DataMember]
        private bool _useInverseRelation;

        public bool UseInverseRelation
        {
            get { return _useInverseRelation; }
            set { SetProperty(ref _useInverseRelation, value, UseInverseRelationProp); }
        }
        
        internal const string IsAverageProp = "IsAverage";
        [DataMember]
        private bool _isAverage;

        public bool IsAverage
        {
            get { return _isAverage; }
            set { SetProperty(ref _isAverage, value, IsAverageProp); }        
        }
    }

    /// <summary>
    /// Quantitation settings. Unknowns and Basic are reference-typed and start as null, and Norm
    /// starts at 0.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ProcessQuantitation : Item
    {
        internal const string AverageProp = "Average";
        [DataMember]
        private ConcentrationAverage _average;

        public ConcentrationAverage Average
        {
            get { return _average; }
            set { SetProperty(ref _average, value, AverageProp); }
        }
        
        internal const string UnknownsProp = "Unknowns";
        [DataMember]
        private DefaultResponse _unknowns;

        /// <summary>Response settings of unknown peaks</summary>
        public DefaultResponse Unknowns
        {
            get { return _unknowns; }
            set { SetProperty(ref _unknowns, value, UnknownsProp); }
        }
        
        internal const string NormProp = "Norm";
        [DataMember]
        private double _norm;

        public double Norm
        {
            get { return _norm; }
            set { SetProperty(ref _norm, value, NormProp); }
        }
        
        internal const string BasicProp = "Basic";
        [DataMember]
        private string _basic;

        public string Basic
        {
            get { return _basic; }
            set { SetProperty(ref _basic, value, BasicProp); }
        }
    }                                            
    
    /// <summary>
    /// A single processing step in a list. It is identified by Id, can be switched off through
    /// IsEnabled, which starts as true, and carries an Extras bag that is never returned as null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Process : Item, IPluginMetadata, IExtras
    {
        public Process()
        {
        }

        /// <summary>
        /// Copies only the Id from the metadata; no other metadata member is read. The chained
        /// this() call keeps the construction path the same for all three constructors.
        /// </summary>
        public Process(IPluginMetadata metadata)
            : this()
        {
            Id = metadata.Id;
        }

        public Process(string id)
            : this()
        {
            Id = id;
        }

        internal const string IdProp = "Id";
        [DataMember]
        private string _id;

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, IdProp); }
        }
        
        internal const string IsEnabledProp = "IsEnabled";
        [DataMember]
        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value, IsEnabledProp); }
        }

        internal const string ExtrasProp = "Extras";
        [DataMember]
        private Extras _extras;

        public Extras Extras
        {
            // Creates the bag the first time it is read. The new instance is handed to the
            // single-argument SetProperty overload, and whatever that call returns is stored. When
            // a deserialized object had no extras, the first read fills this field in.
            get { return _extras ?? (_extras = SetProperty(new Extras())); }
            // Assigning null stores a fresh empty Extras instead. Together with the getter, this
            // means callers never see null from this property.
            set { SetProperty(ref _extras, value ?? new Extras(), ExtrasProp); }
        }
    }

    /// <summary>
    /// An empty subclass that gives the process list a concrete type carrying the DataContract and
    /// Serializable attributes.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Processes : Items<Process>
    {
    }

    /// <summary>
    /// Free-text run information, such as laboratory, protocol, barcode and column, plus manually
    /// entered ambient pressure and temperature. All strings start as null, and both doubles start
    /// at 0.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserInfo : Item
    {
        internal const string LaboratoryNameProp = "LaboratoryName";
        [DataMember]
        private string _laboratoryName;

        public string LaboratoryName
        {
            get { return _laboratoryName; }
            set { SetProperty(ref _laboratoryName, value, LaboratoryNameProp); }
        }
        
        internal const string ProtocolNumberProp = "ProtocolNumber";
        [DataMember]
        private string _protocolNumber;

        public string ProtocolNumber
        {
            get { return _protocolNumber; }
            set { SetProperty(ref _protocolNumber, value, ProtocolNumberProp); }
        }
        
        internal const string BarcodeProp = "Barcode";
        [DataMember]
        private string _barcode;

        public string Barcode
        {
            get { return _barcode; }
            set { SetProperty(ref _barcode, value, BarcodeProp); }
        }
        
        internal const string ColumnProp = "Column";
        [DataMember]
        private string _column;

        public string Column
        {
            get { return _column; }
            set { SetProperty(ref _column, value, ColumnProp); }
        }
        
        internal const string ManualAmbientPressureProp = "ManualAmbientPressure";
        [DataMember]
        private double _manualAmbientPressure;

        public double ManualAmbientPressure
        {
            get { return _manualAmbientPressure; }
            set { SetProperty(ref _manualAmbientPressure, value, ManualAmbientPressureProp); }
        }
        
        internal const string ManualAmbientTemperatureProp = "ManualAmbientTemperature";
        [DataMember]
        private double _manualAmbientTemperature;

        public double ManualAmbientTemperature
        {
            get { return _manualAmbientTemperature; }
            set { SetProperty(ref _manualAmbientTemperature, value, ManualAmbientTemperatureProp); }
        }
        
        /// <summary>
        /// Copies all six values by way of the property setters, so each assignment takes the same
        /// SetProperty path as a normal edit. Passing a null argument throws a
        /// NullReferenceException on the first line.
        /// </summary>
        public void CopyFrom(UserInfo userInfo)
        {
            LaboratoryName = userInfo.LaboratoryName;
            ProtocolNumber = userInfo.ProtocolNumber;
            Barcode = userInfo.Barcode;
            Column = userInfo.Column;
            ManualAmbientPressure = userInfo.ManualAmbientPressure;
            ManualAmbientTemperature = userInfo.ManualAmbientTemperature;
        }
    }

    public static class Validation
    {
        /// <summary>
        /// Yields at most one string, the allowed range, when value lies outside [min, max]. Both
        /// bounds are inclusive, and each defaults to infinity, so a caller can give only one of
        /// them. For example, Errors(120, 0, 100) yields "0 .. 100", while Errors(100, 0, 100)
        /// yields nothing. NaN fails both comparisons and so yields nothing.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> Errors(double value, double min = double.NegativeInfinity, double max = double.PositiveInfinity)
        {
            if(value < min || value > max)
                yield return min + " .. " + max;
        }

        /// <summary>
        /// Checks the percent against the fixed range 0 to 100, inclusive at both ends.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> Errors(this PercentValue value)
        {
            return Errors(value.Percent, 0, 100);
        }

        /// <summary>
        /// Limits the delta to the range from 0 up to the value it belongs to. For example, with
        /// Value 10 and Delta 12 it yields "0 .. 10". If Value is negative, no delta can pass,
        /// because the range is empty.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> Errors(this DeltaValue value)
        {
            return Errors(value.Delta, 0, value.Value);
        }

        /// <summary>
        /// Requires the three peak points to be in time order. Equal times are allowed, so a peak
        /// whose begin, top and end share a single time passes. If either comparison fails, one
        /// fixed message is yielded.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> Errors(this PeakPoints value)
        {
            if(value.Begin.Time > value.Top.Time || value.Top.Time > value.End.Time)
                yield return "Begin.Time <= Top.Time <= End.Time";
        }

        /// <summary>
        /// The cast through object is needed because T has no constraint, so an item cannot be cast
        /// straight to IIdItem. Items that do not implement IIdItem, and items whose Id is null or
        /// empty, are skipped. For Ids A, B, A, A, the result is a single group with key A holding
        /// three items. The query is deferred, so it runs again on every enumeration and sees the
        /// collection as it is at that moment.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<System.Linq.IGrouping<string, T>> Duplicates<T>(this IdItems<T> items)
        {
            var errors = from item in items
                         let idItem = (object)item as IIdItem
                         where idItem != null
                         where !string.IsNullOrEmpty(idItem.Id)
                         group item by idItem.Id into g
                         where g.Count() > 1
                         select g;
            return errors;
        }

        public static System.Collections.Generic.IEnumerable<string> Errors<T>(this IdItems<T> items)
        {
            // Produces one message for each repeated Id, not one for each extra copy. The Ids A,
            // B, A, A give exactly "duplicate A".
            var errors = from g in items.Duplicates()
                         select "duplicate " + g.Key;
            return errors;
        }
    }
}
