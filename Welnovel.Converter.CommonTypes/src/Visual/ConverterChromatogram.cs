/*
 * Base for a chromatogram's descriptive fields (number, date, sample, operator and type) for data
 * binding. Each public property reads and writes through a protected abstract pair that subclasses
 * implement. Each setter then raises PropertyChanged with the property's name, so only changes
 * made through these public setters are announced to listeners.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Converter.CommonTypes.Visual
{
	public abstract class ConverterChromatogram : INotifyPropertyChanged
	{
		public string Number
		{
			get { return GetNumber(); }
			set { SetNumber(value); ChangeProperty("Number"); }
		}
		protected abstract void SetNumber(string value);
		protected abstract string GetNumber();

		public string Date
		{
			get { return GetDate(); }
			set { SetDate(value); ChangeProperty("Date"); }
		}
		protected abstract void SetDate(string value);
		protected abstract string GetDate();

		public string Sample
		{
			get { return GetSample(); }
			set { SetSample(value); ChangeProperty("Sample"); }
		}
		protected abstract void SetSample(string value);
		protected abstract string GetSample();
	
		public string Operator
		{
			get { return GetOperator(); }
			set { SetOperator(value); ChangeProperty("Operator"); }
		}
		protected abstract string GetOperator();
		protected abstract void SetOperator(string value);
	
		public string ChromatogramType
		{
			get { return GetChromatogramType(); }
			set { SetChromatogramType(value); ChangeProperty("ChromatogramType"); }
		}
		protected abstract void SetChromatogramType(string value);
		protected abstract string GetChromatogramType();

		public event PropertyChangedEventHandler PropertyChanged;

		protected void ChangeProperty(string propertyName)
		{
			// With no subscribers PropertyChanged is null, so the check skips raising the event
			// and no exception occurs.
			if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
