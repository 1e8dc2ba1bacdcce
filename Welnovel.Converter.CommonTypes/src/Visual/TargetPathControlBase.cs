/*
 * Base for controls that edit a target path. It exposes the path as a bindable property and lets
 * the control detach itself from a ContentControl host.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Converter.CommonTypes.Visual
{
	public class TargetPathControlBase : UserControl
	{

		public string Path
		{
			get { return (string)GetValue(PathProperty); }
			set { SetValue(PathProperty, value); }
		}

		public static readonly DependencyProperty PathProperty = DependencyProperty.Register
		(
			name: "Path",
			propertyType: typeof(string),
			ownerType: typeof(TargetPathControlBase),
			typeMetadata: new FrameworkPropertyMetadata
			(
				defaultValue: string.Empty, //default value
				flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
			)
		);

		/// <summary>
		/// Does nothing unless the parent is a ContentControl, whose Content is then cleared.
		/// </summary>
		public void FreeParent()
		{
			var convtnt = Parent as ContentControl;
			if (convtnt == null) return;
			convtnt.Content = null;
		}
	}
}
