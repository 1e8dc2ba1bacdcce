/*
 * Carries the project folder path into ToNative as its target.
 */
using System;

namespace Welnovel.Converter.CommonTypes
{
	public class ProjectDataPack
	{
		public string ProjectPath { get; set; }
	}
}
