/*
 * Splits the instrument's textual mode description into blocks each time the DataContext changes,
 * then raises PropertyChanged for Mode. A line that starts with a tab continues the block before
 * it; any other non-empty line starts a new block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls
{
	/// <summary>
	/// Interaction logic for ModeViewer.xaml
	/// </summary>
	public partial class ModeViewer : UserControl, INotifyPropertyChanged
	{
		public ModeViewer()
		{
			InitializeComponent();
		}

		public List<string> Mode { get; private set; }

		private void BuildMode()
		{
			// If the new DataContext is not a ChromatogramBase, Mode keeps its old value, but the
			// change notification is still raised.
			var chromatogram = DataContext as ChromatogramBase;
			if (chromatogram == null)
			{
				return;
			}
			// Instrument and TextualMode are dereferenced without null checks.
			if (!String.IsNullOrEmpty(chromatogram.Instrument.TextualMode.Text))
			{
				bool first = true;
				// Splitting on '\n' alone leaves any '\r' at the end of each line when the text
				// uses CRLF endings.
				var lines = chromatogram.Instrument.TextualMode.Text.Split('\n');
				Mode = new List<string>();
				var modeTmp = String.Empty;
				// Example: "A\n\tx\nB" gives the lines "A", "\tx" and "B", which become the blocks
				// "A\n\tx" and "B". Empty lines are skipped and do not end a block.
				foreach (var s in lines)
				{
					if (String.IsNullOrEmpty(s)) continue;

					if (first)
					{
						modeTmp = s;
						first = false;
					}
					else if (s[0] == '\t')
						modeTmp += "\n" + s;
					else
					{
						Mode.Add(modeTmp);
						modeTmp = s;
					}
				}
				if (!String.IsNullOrEmpty(modeTmp)) Mode.Add(modeTmp);
			}
			else
			{
				Mode = null;
				Mode = null;
			}
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			BuildMode();
			OnPropertyChanged("Mode");
		}
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
