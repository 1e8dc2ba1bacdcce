/*
 * Builds, by reflection, the tree of values that formulas can reference, and node ids are the
 * dotted paths used as references. Each top-level object becomes a named branch whose public
 * properties are walked in name order. Strings, bools, dates, enums and a fixed list of names are
 * skipped. Value-type and object-typed properties become leaves, and other properties are kept
 * only if they yield children. Collections are expanded item by item with a "[key]" suffix, the
 * key being chosen by the kind of the first item. The first peak is walked once and its subtree
 * cloned for later peaks, and a package branch is flattened and regrouped afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.SpecialControls.FormulaEditWindowControls
{
    [Localizable(false)]
    public class FormulaModelView : BaseTreeModel<FormulaNodeView>
    {
        /// <summary>
        /// Id of the root's extras collection; extras under it take display names from the project
        /// passport fields.
        /// </summary>
        private const string ChromatogramExtras = "Chromatogram.Extras";
        [Localizable(false)]
        private static readonly string[] FilteredProps = new[] { "Identification", "AllChromatograms", "LogEntries", "Parent", "Data", "Extra", "MSDScanIDs", "Revision", "Version" };
        /// <summary>
        /// Under a package branch, nodes with these ids are moved beneath the GroupNodeName node.
        /// </summary>
        private static string[] GroupItem = new[] { "Chromatogram.AmbientPressure", "Chromatogram.AmbientTemperature" };
        private static string GroupNodeName = "Chromatogram.UserInfo";

        /// <summary>
        /// Template subtree from the first peak met on this instance; it is kept across all
        /// AddToTree calls on the same model.
        /// </summary>
        private FormulaNodeView _peakView;
        /// <summary>
        /// Id of the template peak, replaced by each later peak's id when its subtree is cloned.
        /// </summary>
        private string _sourceIdPart;

        public FormulaModelView()
            : base(() => new FormulaNodeView(null))
        {
        }

        public void AddToTree(object obj, string id, string startId, string name)
        {
            // A null object adds nothing, not even its named branch.
            if (obj == null) return;
            var nodeView = RootNode.Add(new FormulaNodeView(id) { Name = name });
            AddToTree(nodeView, obj, startId);
            var package = obj as ChromatogramPackage;
            if (package != null)
            {
                PostProcessPackageNode(nodeView);
            }
        }

        private void PostProcessPackageNode(FormulaNodeView nodeView)
        {
            try
            {
                // Acts only when the package branch has exactly one child. That child is removed
                // and its children are lifted directly under the package node, except the
                // GroupItem ids. Those are re-parented under Chromatogram.UserInfo, or left out
                // when that node is absent.
                if (nodeView.NextItems.Count == 1)
                {
                    var item = nodeView.NextItems.First();
                    nodeView.NextItems.Remove(item);

                    FormulaNodeView groupWith = null;
                    var toNonGroup = new List<FormulaNodeView>();
                    foreach (var nextItem in item.NextItems)
                    {
                        if (GroupItem.Contains(nextItem.Id))
                        {
                            toNonGroup.Add(nextItem);
                        }
                        else
                        {
                            nodeView.Add(nextItem);
                        }
                        // Checked after placement, so the UserInfo node itself is lifted like any
                        // other child.
                        if (nextItem.Id == GroupNodeName)
                        {
                            groupWith = nextItem;
                        }
                    }
                    if (groupWith != null)
                    {
                        foreach (var i in toNonGroup)
                        {
                            groupWith.Add(i);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                StaticLog.Log(e);
            }
        }

        /// <summary>
        /// isCollection marks nodes reached through a collection node; their leaves make
        /// FormulaDataTree open the function menu instead of pasting.
        /// </summary>
        private void AddToTree(FormulaNodeView node, object obj, string id, bool isCollection = false)
        {
            if (obj == null) return;
            var enumerable = obj as System.Collections.IEnumerable;
            if (enumerable != null)
            {
                var iCount = 0;
                var itemType = CollectionItemType.Unknown;
                FormulaNodeView extrasNode = null;
                foreach (var item in enumerable)
                {
                    // Stops the whole collection at a chromatogram item; nodes already added for
                    // earlier items stay.
                    if (item is Chromatogram.Model.Chromatogram) return;
                    // The kind is decided from the first item only, and every later item is cast
                    // and treated as that same kind.
                    if (itemType == CollectionItemType.Unknown)
                    {
                        if (item is IIdItem)
                        {
                            if (item is Extra)
                            {
                                itemType = CollectionItemType.Extra;
                            }
                            else if (item is Peak)
                            {
                                itemType = CollectionItemType.Peak;
                                // For peaks, an extra node carrying the collection's own id is
                                // added, filled from the first peak with isCollection true, so its
                                // leaves stand for the whole collection. Inside a collection walk,
                                // nothing further is added.
                                var peaksNode = new FormulaNodeView(id) { Name = Resources.FormulaModelView_AddToTree__Коллекция_, IsCollection = isCollection };
                                AddToTree(peaksNode, item, id, true);
                                node.Add(peaksNode);
                                if (isCollection) return;
                            }
                            else if (item is Channel)
                            {
                                itemType = CollectionItemType.Channel;
                                // The channel collection node starts empty and is filled later
                                // from the first integrable channel that has children.
                                extrasNode = new FormulaNodeView(id) { Name = Resources.FormulaModelView_AddToTree__Коллекция_, IsCollection = isCollection };
                                node.Add(extrasNode);
                            }
                            else
                            {
                                itemType = CollectionItemType.Id;
                            }
                        }
                        else if (item is IPluginMetadata)
                        {
                            itemType = CollectionItemType.Process;
                        }
                        else
                        {
                            itemType = CollectionItemType.NoId;
                        }
                    }
                    string idPart = null;
                    string namePart = null;
                    switch (itemType)
                    {
                        case CollectionItemType.Id:
                        case CollectionItemType.Channel:
                            idPart = namePart = ((IIdItem)item).Id;
                            break;
                        case CollectionItemType.NoId:
                            // Items without ids are keyed by position, so the third kept item gets
                            // "[2]".
                            idPart = namePart = iCount.ToString(CultureInfo.InvariantCulture);
                            break;
                        case CollectionItemType.Extra:
                            idPart = ((IIdItem)item).Id;
                            var extra = (Extra)item;
                            var value = extra.Value;
                            // Extras whose value is not an int, double or float are omitted and do
                            // not advance the position count.
                            if (value == null || (!(value is int) && !(value is double) && !(value is float)))
                            {
                                continue;
                            }
                            // Passport field names are used only for extras of the root extras
                            // collection, falling back to the extra's own name.
                            namePart = id == ChromatogramExtras
                                ? Storage.ProjectSettings.PassportFields.GetName(idPart) ?? extra.Name
                                : extra.Name;
                            break;
                        case CollectionItemType.Peak:
                            idPart = ((IIdItem)item).Id;
                            if (string.IsNullOrEmpty(idPart)) continue;
                            namePart = idPart;
                            break;
                        case CollectionItemType.Process:
                            idPart = ((IPluginMetadata)item).Id;
                            namePart = Classes.Converters.ProcessConverter.Convert(idPart, typeof(string), null, CultureInfo.InvariantCulture) as string;
                            break;
                    }
                    // With id "X" and idPart "7", the node id is "X[7]" and its display name is
                    // "[7]".
                    var itemId = string.Format("{0}[{1}]", id, idPart);
                    var itemName = string.Format("[{0}]", namePart);
                    iCount++;
                    var itemNode = new FormulaNodeView(itemId) { Name = itemName, IsCollection = isCollection };
                    if (itemType == CollectionItemType.Peak)
                    {
                        // The first peak is walked by reflection. Later peaks get copies of its
                        // subtree with ids rewritten, so all peaks show the same structure.
                        if (_peakView == null)
                        {
                            _sourceIdPart = itemId;
                            _peakView = itemNode;
                            AddToTree(itemNode, item, itemId, isCollection);
                        }
                        else
                        {
                            foreach (var peakNode in _peakView.NextItems)
                            {
                                itemNode.Add(Clone(peakNode, _sourceIdPart, itemId));
                            }
                        }
                    }
                    else
                    {
                        AddToTree(itemNode, item, itemId, isCollection);
                    }
                    // Items that produced no children are discarded, except positional items,
                    // which are always kept.
                    if (itemNode.NextItems.Any() || itemType == CollectionItemType.NoId)
                    {
                        // Integrable channels are inserted at index 1 instead of appended. The
                        // first one also fills the channel collection node, after which extrasNode
                        // is cleared.
                        if (itemType == CollectionItemType.Channel && ((Channel)item).IsIntegrable)
                        {
                            if (extrasNode != null)
                            {
                                // Walks the channel again using the collection id and isCollection
                                // true, so the leaf ids have the form "id.Prop" without an item
                                // key.
                                AddToTree(extrasNode, item, id, true);
                                extrasNode = null;
                            }
                            node.Insert(itemNode, 1);
                        }
                        else
                        {
                            node.Add(itemNode);
                        }
                    }
                }
            }
            else
            {
                var type = obj.GetType();
                var properties = type.GetProperties();
                foreach (var pi in properties.OrderBy(a => a.Name))
                {
                    var browsableObjects = pi.GetCustomAttributes(typeof(BrowsableAttribute), true);
                    // Properties marked [Browsable(false)] are not shown.
                    if (browsableObjects.Any() && !((BrowsableAttribute)browsableObjects.First()).Browsable)
                        continue;
                    var name = pi.Name;
                    if (pi.PropertyType == typeof(string)) continue;
                    if (pi.PropertyType == typeof(bool)) continue;
                    if (pi.PropertyType == typeof(DateTime)) continue;
                    if (FilteredProps.Contains(name)) continue;
                    var typeName = pi.PropertyType.FullName;
                    if (pi.PropertyType.BaseType != null && pi.PropertyType.BaseType.Name == "Enum")
                        continue;
                    if (type == typeof(Chromatogram.Model.Chromatogram) && name == "Doubles")
                        continue;
                    if (name == "Strings") continue;
                    var value = pi.GetValue(obj, null);
                    // With property Area, an empty id gives "Area", id "." gives ".Area", and id
                    // "A" gives "A.Area".
                    var childId = string.IsNullOrEmpty(id) ? pi.Name : id + (id == "." ? string.Empty : ".") + name;
                    // Value types and object-typed properties become leaves without looking inside
                    // the value.
                    if (pi.PropertyType.IsValueType || typeName == "System.Object")
                    {
                        node.Add(new FormulaNodeView(childId) { Name = GetName(childId, name), IsCollection = isCollection });
                    }
                    else
                    {
                        var childNode = new FormulaNodeView(childId) { Name = GetName(childId, name), IsCollection = isCollection };
                        AddToTree(childNode, value, childId, isCollection);
                        // A reference-type property is kept only if its walk produced children, so
                        // a null value or an empty object is left out.
                        if (childNode.NextItems.Any())
                            node.Add(childNode);
                    }
                }
            }
        }

        private static FormulaNodeView Clone(FormulaNodeView nodeView, string baseIdPart, string newIdPart)
        {
            // Replace rewrites every occurrence of the base id, so "X[P1].Area" with base "X[P1]"
            // and new "X[P2]" becomes "X[P2].Area".
            var result = new FormulaNodeView(nodeView.Id.Replace(baseIdPart, newIdPart)) { IsCollection = nodeView.IsCollection, Name = nodeView.Name };
            foreach (var peakNode in nodeView.NextItems)
            {
                result.Add(Clone(peakNode, baseIdPart, newIdPart));
            }
            return result;
        }

        private string GetName(string id, string name)
        {
            // Uses the translated display name when a translation exists, otherwise the property
            // name.
            return ChromatogramPathTranslate.Translate(id) ?? name;
        }
    }
}
