/*
 * Keeps one ColumnHandlers instance for each StorageType value, created in the static constructor,
 * and resolves a dotted property path to a single ColumnHandler across all of them. Both hits and
 * misses are cached until Clear is called.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Classes
{
	public static class ColumnHandlersFactory
	{
		private static readonly Dictionary<StorageType, ColumnHandlers> Handlers = new Dictionary<StorageType, ColumnHandlers>();
		private static readonly Dictionary<string, ColumnHandler> FoundColumnHandlers = new Dictionary<string, ColumnHandler>();
		private static readonly List<string> NotFoundKeys = new List<string>();
		static ColumnHandlersFactory()
		{
			foreach (StorageType value in System.Enum.GetValues(typeof (StorageType)))
			{
				Handlers[value] = new ColumnHandlers(value); 
			}
		}

		public static ColumnHandlers GetColumnHandlers(StorageType storageType)
		{
			return Handlers[storageType];
		}

		public static void Clear()
		{
			FoundColumnHandlers.Clear();
			NotFoundKeys.Clear();
		}

		public static ColumnHandler FindColumnHandler(string path)
		{
			if (FoundColumnHandlers.ContainsKey(path))
			{
				return FoundColumnHandlers[path];
			}

			if (NotFoundKeys.Contains(path))
			{
				return null;
			}

			int level = 0;

			ColumnHandler result = null;
			// Widens the path suffix by one segment per pass until exactly one handler matches or
			// none does; for "A.B.Name", if level 0 finds two and level 1 finds none, the first of
			// the two is returned.
			while (true)
			{
				List<ColumnHandler> found = new List<ColumnHandler>();
				foreach (var columnHandler in Handlers)
				{
					List<ColumnHandler> foundResult = columnHandler.Value.FindColumnHanlers(path, level);
					found.AddRange(foundResult);
				}

				if (!found.Any())
				{
					break;
				}
				result = found.FirstOrDefault();
				if (found.Count == 1)
				{
					break;
				}
				level++;
			}

			if (result == null)
			{
				if (!NotFoundKeys.Contains(path))
				{
					NotFoundKeys.Add(path);
				}
			}
			else
			{
				FoundColumnHandlers[path] = result;
			}

			return result;
		}
	}
}
