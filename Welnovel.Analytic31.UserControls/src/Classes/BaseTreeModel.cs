/*
 * Holds a tree whose root comes from the supplied factory and finds nodes by id with a
 * depth-first, pre-order search, where a null or empty id yields the root.
 */
using System;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class BaseTreeModel<T> where T : IIdTreeObject<T>
	{
		public BaseTreeModel(Func<T> constructor)
		{
			RootNode = constructor.Invoke();
		}

		public T RootNode { get; private set; }

		protected T FindNode(T node, string id)
		{
			if (string.IsNullOrEmpty(id) || id == node.Id) return node;
			foreach (var item in node.NextItems)
			{
				T foundNode = FindNode(item, id);
				if (foundNode != null) return foundNode;
			}
			return default(T);
		}

		public T FindNode(string id)
		{
			return FindNode(RootNode, id);
		}
		
	}
}
