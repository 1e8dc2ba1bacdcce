/*
 * A tree node with a fixed id and an ordered child list; Add and Insert append or place a child
 * and set its Root to this node, so Root holds the immediate parent.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.Classes
{
    public class BaseTreeNode<T> : BasePropertyChanged, IIdTreeObject<T>, IIdObject where T : IIdTreeObject<T>
    {
        public BaseTreeNode(string id)
        {
            Id = id;
            NextItems = new List<T>();
        }

        public string Id { get; private set; }

        public IIdTreeObject<T> Root { get; set; }

        public List<T> NextItems { get; private set; }

        public T Add(T currentNode)
        {
            NextItems.Add(currentNode);
            currentNode.Root = this;
            return currentNode;
        }

        public T Insert(T currentNode, int position)
        {
            // A position past the end appends instead of throwing; a position equal to Count
            // appends through Insert.
            if (NextItems.Count < position) NextItems.Add(currentNode);
            else NextItems.Insert(position, currentNode);
            currentNode.Root = this;
            return currentNode;
        }
    }
}
