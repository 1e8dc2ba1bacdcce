/*
 * Escapes the five XML special characters; the ampersand goes first so the later entities are not
 * escaped again.
 */
using System;

namespace Browser
{
	public static class StringExt
	{

		public static string SafeXamlChar(this string text)
		{
			if (!string.IsNullOrEmpty( text ))
			{
				return text.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ).Replace( "\"", "&quot;" ).Replace( "'", "&apos;" );
			}
			// Both null and empty input return an empty string.
			return "";
		}
	}
}
