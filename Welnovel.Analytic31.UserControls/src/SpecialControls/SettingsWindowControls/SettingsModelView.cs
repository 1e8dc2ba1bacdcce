/*
 * Holds the settings tree. CreateSettings attaches each node, with its storage elements and edit
 * control, under a parent that already exists. Load and Save move every element's CurrentValue to
 * and from an XML list of key/value entries, keyed by node id plus element key. Find builds a
 * separate flat model of the nodes whose name or edit-control text contains the search text.
 * UnSubsribeAll releases the edit controls registered on creation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Xml.Serialization;
using Welnovel.Analytic31.CommonClasses;
using static Welnovel.Analytic31.CommonClasses.UniversalStorage;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using E = Welnovel.Analytic31.CommonClasses.UniversalStorage.E;
using System.Collections;
using Welnovel.Analytic31.UserControls.SetupControls;
using Welnovel.Analytic31.UserControls.SetupControls.Table;
using Welnovel.Controls.Common;
using ColumnsHandlerProfile = Welnovel.Analytic31.UserControls.Classes.ColumnsHandlerProfile;

namespace Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls
{
    public class SettingsModelView : BaseTreeModel<SettingsNodeView>
    {
        /// <summary>
        /// The factory builds the root node with a null id.
        /// </summary>
        public SettingsModelView()
            : base(() => new SettingsNodeView(null))
        {
            EditControls = new List<UserControl>();
        }

        /// <summary>
        /// Matching ignores case: the text is lowercased once here, and each source is lowercased
        /// in StringContains. Each match becomes a top-level node of the new model, with the same
        /// id, name and edit control and the original node's children under it. FindNodes keeps
        /// descending after a match, so a matching child of a matching node appears both under its
        /// parent and on its own.
        /// </summary>
        public SettingsModelView Find(string text)
        {
            var nodes = FindNodes(RootNode, text.ToLowerInvariant()).ToArray();

            var settings = new SettingsModelView();
            foreach (var node in nodes)
            {
                var newNode = new SettingsNodeView(node.Id) { Name = node.Name };
                newNode.SetEditControl(node.EditControl);
                foreach (var nextItem in node.NextItems)
                    newNode.Add(nextItem);

                settings.RootNode.Add(newNode);
            }

            return settings;
        }

        /// <summary>
        /// Возвращает все найденные по полнотекстовому запросу ноды
        /// </summary>
        protected IEnumerable<SettingsNodeView> FindNodes(SettingsNodeView node, string text)
        {
            // A node is yielded at most once, even when both its name and its control match. Its
            // children are searched either way.
            if (StringContains(node.Name, text))
            {
                yield return node;
            }
            else if (FindText(node.EditControl, text))
            {
                yield return node;
            }

            foreach (var settingsNode in node.NextItems)
            {
                var nodes = FindNodes(settingsNode, text);

                foreach (var nodeView in nodes)
                {
                    yield return nodeView;
                }
            }
        }

        /// <summary>
        /// Walks the content of a control tree. The order of checks matters: TabControl is also a
        /// Selector, so it is tested first so that tab headers and contents are searched. ComboBox
        /// and DataGrid are Selectors too, but they are excluded up front. Types not listed return
        /// false.
        /// </summary>
        private bool FindText(object editControl, string text)
        {
            if (editControl == null ||
                editControl is ComboBox ||          // Нет смысла искать в выпадающих списках
                editControl is TextBox ||            // Textbox тоже нет смысла искать, там нет текста.
                editControl is System.Windows.Controls.DataGrid ||
                editControl is Shape ||             // В шейпах текста обычно не бывает
                editControl is Popup                // Может там и есть текст, но сейчас мне не надо
                )
                return false;

            // Strings reached as Content, Header or Items are matched directly.
            var editControlStr = editControl as string;
            if (!string.IsNullOrEmpty(editControlStr))
                return StringContains(editControlStr, text);

            if (editControl is FrameworkElement)
            {
                var errorStr = editControl as TextBlock;
                if (errorStr != null)
                    return StringContains(errorStr.Text, text);

                var contentControl = editControl as ContentControl;
                if (contentControl != null)
                    return FindText(contentControl.Content, text);

                var panel = editControl as Panel;
                if (panel != null)
                {
                    foreach (object child in panel.Children)
                        if (FindText(child, text))
                            return true;

                    return false;
                }

                var decorator = editControl as Decorator;
                if (decorator != null)
                    return FindText(decorator.Child, text);

                var tabControl = editControl as TabControl;
                if (tabControl != null)
                {
                    foreach (var item in tabControl.Items)
                    {
                        var tabItem = item as TabItem;
                        if (tabItem != null)
                            if (FindText(tabItem.Header, text) ||
                                FindText(tabItem.Content, text))
                                return true;
                    }

                    return false;
                }

                var selector = editControl as Selector;
                if (selector != null)
                {
                    foreach (var item in selector.Items)
                        if (FindText(item, text))
                            return true;

                    return false;
                }
            }
            else
            {

                // Among values that are not FrameworkElements, only ColumnHandlerWrapper and
                // PassportFieldSetup can match, and only by their Name.
                if (editControl is DigitFormat ||
                    editControl is ColumnsHandlerProfile
                    )
                    return false;

                var columnHandlerWrapper = editControl as ColumnHandlerWrapper;
                if (columnHandlerWrapper != null)
                    return StringContains(columnHandlerWrapper.Name, text);
                
                var passportFieldSetup = editControl as PassportFieldSetup;
                if (passportFieldSetup != null)
                    return StringContains(passportFieldSetup.Name, text);
                
            }

            return false;
        }

        /// <summary>
        /// search must already be lowercased. A null or empty source never matches.
        /// </summary>
        private bool StringContains(string source, string search)
        {
            return
                !string.IsNullOrEmpty(source) &&
                source.ToLowerInvariant().Contains(search);
        }
        /// <summary>
        /// Every edit control passed to CreateSettings, in creation order, for use by
        /// UnSubsribeAll.
        /// </summary>
        private List<UserControl> EditControls { get; set; }

        public void CreateSettings(
            string id,
            string name,
            string parentId,
            IEnumerable<IUniversalStorageElement> elements,
            UserControl editControl)
        {
            // The parent must already exist, so parents have to be created before their children.
            // An unknown parentId throws Analytic31Exception.
            var node = (BaseTreeNode<SettingsNodeView>)FindNode(RootNode, parentId);
            if (node == null)
                throw new Analytic31Exception(string.Format(Resources.SettingsModelView_CreateSettings_Элемент_настроек_с_идентификатором___0_____не_найден, parentId));

            var settingsView = new SettingsNodeView(id) {Name = name};
            settingsView.Add(elements);
            settingsView.SetEditControl(editControl);
            node.Add(settingsView);
            EditControls.Add(editControl);
        }

        public void Load(Stream stream)
        {
            try
            {
                // A failure while reading is logged and swallowed, and current values stay
                // unchanged. Elements without a stored entry also keep their values.
                var list = GetSerializer().Deserialize(stream) as List<E>;
                if (list != null)
                    LoadFromList(RootNode, list);
            }
            catch (Exception exception)
            {
                StaticLog.Log(exception, false);
            }
        }

        private void LoadFromList(SettingsNodeView node, List<E> list)
        {
            foreach (var universalStorageElement in node.Elements)
            {
                // For duplicate keys the first entry wins. For example, node id "Grid" with
                // element key "Height" looks up "GridHeight".
                var element = list.FirstOrDefault(item => item.K == GetKey(universalStorageElement, node.Id));
                if (element != null)
                    universalStorageElement.CurrentValue = element.V;
            }

            foreach (var nextItem in node.NextItems)
                LoadFromList(nextItem, list);
        }

        public void Save(Stream stream)
        {
            // Unlike Load, this method lets errors reach the caller.
            GetSerializer().Serialize(stream, GetList());
        }

        private List<E> GetList()
        {
            var list = new List<E>();
            FillList(RootNode, list);
            return list;
        }

        private void FillList(SettingsNodeView node, List<E> list)
        {
            var id = node.Id;
            // Writes one entry per element, with a parent's entries before its children's.
            list.AddRange(node.Elements.Select(universalStorageElement => new E(GetKey(universalStorageElement, id), universalStorageElement.CurrentValue)));
            foreach (var nextItem in node.NextItems)
                FillList(nextItem, list);
        }

        private XmlSerializer GetSerializer()
        {
            return new XmlSerializer(typeof (List<E>));
        }

        private string GetKey(IUniversalStorageElement element, string commonId)
        {
            // Plain concatenation with no separator; a null id adds nothing.
            return commonId + element.Key;
        }

        /// <summary>
        /// Controls that do not implement IAnalytic31UnSubscribe are skipped.
        /// </summary>
        public void UnSubsribeAll()
        {
            foreach (var ec in EditControls)
                (ec as IAnalytic31UnSubscribe)?.UnSubscribe();
        }
    }
}
