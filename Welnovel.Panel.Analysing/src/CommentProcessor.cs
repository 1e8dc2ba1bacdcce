/*
 * Fills a comment template with live parameter values. The template is split on spaces and
 * semicolons into parameter ids. Each id holds a placeholder until AddParam supplies the matching
 * parameter, and RemoveParam puts the placeholder back. Every add, remove or property change
 * rewrites the whole comment through the setter given at construction.
 */
#region using
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using System.Collections.Concurrent;
#endregion

namespace Welnovel.Panel.Analysing
{
	internal class CommentProcessor
	{
		private readonly Action<string> _commentSetter;
		private readonly Dictionary<string, Param> _commentParams = new Dictionary<string, Param>();
		/// <summary>
		/// Shared placeholder for ids that have no parameter attached.
		/// </summary>
		private readonly Param _dummyParam = new Param("", 0, "", (ParamInfo) null, null);

		public CommentProcessor(string comment, Action<string> commentSetter)
		{
			_commentSetter = commentSetter;
			// "A;B C" yields the ids A, B and C; a repeated id keeps one entry.
			foreach (var c in comment.Split(' '))
			{
				foreach (var n in c.Split(';'))
				{
					_commentParams[n] = _dummyParam;
				}
			}
		}

		public void AddParam(Param param)
		{
			// Parameters whose ids are not in the template are ignored and get no handler.
			if (!_commentParams.ContainsKey(param.Id.ParamId))
			{
				return;
			}
			_commentParams[param.Id.ParamId] = param;
			param.PropertyChanged += ParamPropertyChanged;
			SetComment();
		}

		public void RemoveParam(Param param)
		{
			if (!_commentParams.ContainsKey(param.Id.ParamId))
			{
				return;
			}
			param.PropertyChanged -= ParamPropertyChanged;
			_commentParams[param.Id.ParamId] = _dummyParam;
			SetComment();
		}

		private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			SetComment();
		}

		private void SetComment()
		{
			_commentSetter(string.Join(" ", _commentParams.Select(p => GetParamValue(p.Value))));
		}

		private string GetParamValue(Param param)
		{
			var info = param.Info as EnumInfo;
			if (info != null && param.Assigned != null)
			{
				var value = Convert.ToInt32(param.Assigned);
				// Enum values past the last name show as ">>>" instead of throwing.
				if (value >= info.Names.Count)
				{
					return ">>>";
				}
				return info.Names[value];
			}
			return Convert.ToString(param.Assigned);
		}
	}
}
