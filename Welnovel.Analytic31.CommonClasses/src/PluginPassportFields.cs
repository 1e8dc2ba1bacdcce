/*
 * Keeps a plugin's passport menu tree, under an unnamed root node, together with a list of fixed
 * fields, and stores both as one Base64 string through the IUniversalStorageElement members. Menu
 * paths are built by key with CreateMenuItem and removed by caption with DeleteMenuItem.
 * CurrentValue reads by serializing and writes by deserializing, so assigning it replaces the
 * whole tree and the fixed field list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    public class PluginPassportFields : IUniversalStorageElement
    {
        private PassportMenuItem _root = new PassportMenuItem();
        private List<PassportField> _pluginFixedField = new List<PassportField>();
        private int _currentNumber;

        private readonly string _key;

        public PluginPassportFields(string key)
        {
            _key = key;
        }

        /// <summary>
        /// Adding a path that already exists returns the existing field, so the list holds one
        /// field per path.
        /// </summary>
        public PassportField AddFixedField(string path)
        {
            var filedPassport = _pluginFixedField.FirstOrDefault(a => a.Path == path);
            if (filedPassport == null)
            {
                filedPassport = new PassportField(path).SetIsFixed(PassportFieldType.FixedGlobal);
                _pluginFixedField.Add(filedPassport);
            }
            return filedPassport;
        }

        public bool DeleteFixedField(string path)
        {
            var filedPassport = _pluginFixedField.FirstOrDefault(a => a.Path == path);
            return filedPassport != null && _pluginFixedField.Remove(filedPassport);
        }

        public void ClearFixedFields()
        {
            _pluginFixedField.Clear();
        }

        public PassportField[] GetAllFixedPassportFields()
        {
            return _pluginFixedField.ToArray();
        }


        /// <summary>
        /// Each caption is one tree level: an existing child with the same Key is reused and gets
        /// the new Caption, a missing one is created. For keys a, b it returns node b under node a.
        /// A missing key throws only after the earlier levels were already created.
        /// </summary>
        public PassportMenuItem CreateMenuItem(params MenuItemCaption[] menuItemCaptions)
        {
            if (menuItemCaptions.Length == 0)
            {
                throw new Exception("Отсутвуют заголовки");
            }
            var root = _root;
            foreach (var menuItem in menuItemCaptions)
            {
                if (string.IsNullOrEmpty(menuItem.Key))
                {
                    throw new Exception("Отсутсвует ключ элемента меню");
                }
                var item = root.List.FirstOrDefault(a => a.Key == menuItem.Key);
                if (item == null)
                {
                    item = new PassportMenuItem { Key = menuItem.Key };
                    root.List.Add(item);
                }
                item.Caption = menuItem.Caption;
                root = item;
            }
            return root;
        }


        /// <summary>
        /// Matches by Caption, not Key, and removes only the last item named, with its subtree;
        /// returns false if any level is missing or no captions are given.
        /// </summary>
        public bool DeleteMenuItem(params string[] captions)
        {
            var root = _root;
            for (int index = 0; index < captions.Length; index++)
            {
                var item = root.List.FirstOrDefault(a => a.Caption == captions[index]);
                if (item == null)
                {
                    break;
                }
                if (index == captions.Length - 1)
                {
                    return root.List.Remove(item);
                }
                root = item;
            }
            return false;
        }

        public void ClearMenuItems()
        {
            _root.List.Clear();
        }

        public PassportMenuItem GetRoot()
        {
            return _root;
        }

        public string SerializeToString()
        {
            // Numbering starts again from 0 on every call, so the root always gets Id 0.
            _currentNumber = 0;
            var list = new List<PassportMenuItemSE>();
            FillListSE(_root, list);
            var saveItem = new SaveItem();
            saveItem.SetMenuItems(list).SetPassportFields(_pluginFixedField.Select(PassportFields.ToPassportFieldSE));
            return Serializer.SerializeToBase64String(saveItem);
        }

        public void DeserializeFromString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                ReCreate();
                return;
            }
            try
            {
                var saveItem = Serializer.DeserializeFromBase64String<SaveItem>(value);
                var ar = saveItem.MenuItems;
                // The first entry is the root, as FillListSE adds it first; entries without a Key
                // are left out of the child lookup. On any failure, such as a missing NextId, the
                // error is logged and both collections are emptied.
                _root = ar.Length == 0 ? new PassportMenuItem() : CreatePassportMenuItems(ar[0], ar.Where(a => a.Key != null).ToArray());
                _pluginFixedField = saveItem.PassportFields == null ? new List<PassportField>() : saveItem.PassportFields.Select(PassportFields.ToPassportField).ToList();
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
                ReCreate();
            }
        }

        private void ReCreate()
        {
            _root = new PassportMenuItem();
            _pluginFixedField = new List<PassportField>();
        }

        private PassportMenuItem CreatePassportMenuItems(PassportMenuItemSE item, PassportMenuItemSE[] ar)
        {
            var menItem = item.ToPassportMenuItem();
            var id = item.NextId;
            foreach (var idItem in id)
            {
                var next = ar.FirstOrDefault(a => a.Id == idItem);
                if (next != null)
                {
                    menItem.List.Add(CreatePassportMenuItems(next, ar));
                }
            }
            return menItem;
        }

        /// <summary>
        /// Numbers nodes depth first in the order they are visited. A root with children A, which
        /// has child A1, and B gives root 0, A 1, A1 2, B 3, so root.NextId is [1, 3] and A.NextId
        /// is [2].
        /// </summary>
        private PassportMenuItemSE FillListSE(PassportMenuItem item, List<PassportMenuItemSE> list)
        {
            var itemSe = item.ToPassportMenuItemSE(_currentNumber++);
            list.Add(itemSe);
            var idList = new List<int>();
            var itemList = item.List;
            foreach (var menuItem in itemList)
            {
                var itemSE = FillListSE(menuItem, list);
                idList.Add(itemSE.Id);
            }
            itemSe.NextId = idList.ToArray();
            return itemSe;
        }
        public string Key
        {
            get { return _key; }
        }

        public object DefaultValue { get; }
        public object CurrentValue
        {
            get { return SerializeToString(); }
            set { DeserializeFromString(value as string); }
        }

        public Func<IUniversalStorageElement, object> ValueFunc { get; set; }
        /// <summary>
        /// DefaultValue is never assigned and stays null, so without ValueFunc this clears the tree
        /// and fixed fields; a non-string value does the same through the as cast.
        /// </summary>
        public void Refresh()
        {
            var del = ValueFunc;
            var val = DefaultValue;
            if (del != null)
            {
                val = del(this);
            }
            CurrentValue = val;
        }
    }
}
