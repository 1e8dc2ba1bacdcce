using System;
using System.Collections.Specialized;
using System.Windows;

namespace Welnovel.Converter.Common
{
    /// <summary>
    /// Clipboard or drag source that builds its content only when a consumer asks for a format.
    /// Text and file lists come from the OnGetTextData and OnGetFilesData handlers, so nothing is
    /// built until data is pulled.
    /// </summary>
    internal class ConverterDataObject : IDataObject
    {
        private DataObject _tempDataObject;

        #region Implementation of IDataObject

        /// <summary>
        /// Возвращает данные, связанные с указанным форматом.
        /// </summary>
        /// <returns>
        /// Данные, связанные с указанным форматом, или пустая ссылка (null в C#, Nothing в Visual Basic .NET), если данных, связанных с указанным форматом, нет.
        /// </returns>
        /// <param name="format">Если требуется, чтобы данные сохранялись в конкретном формате</param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public object GetData(string format)
        {
            // Only the overload that takes autoConvert returns data; this one always returns null.
            return null;
        }

        /// <summary>
        /// Возвращает данные, связанные с сохраненным объектом.
        /// </summary>
        /// <returns>
        /// Данные, связанные с сохраненным объектом, или пустая ссылка (null в C#, Nothing в Visual Basic .NET), если данных, связанных с указанным типом, нет.
        /// </returns>
        /// <param name="format">Тип данных, которые требуется извлечь из объекта DataObject. </param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public object GetData(Type format)
        {
            return null;
        }

        /// <summary>
        /// Возвращает данные, связанные с указанным форматом, с указанием, разрешено ли преобразование данных формата.
        /// </summary>
        /// <returns>
        /// Данные, связанные с указанным форматом, или пустая ссылка (null в C#, Nothing в Visual Basic .NET), если данных, связанных с указанным форматом, нет.
        /// </returns>
        /// <param name="format">Формат, в котором требуется получить данные. </param>
        /// <param name="autoConvert">true, чтобы указать, что данные могут быть преобразованы в другой формат; false, чтобы указать, что данные должны быть в указанном формате. </param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public object GetData(string format, bool autoConvert)
        {
            // Text requests ask an OnGetTextData handler for data. If no handler sets Data,
            // null is returned.
            if ((format == DataFormats.StringFormat) || (format == DataFormats.UnicodeText))
            {
                var getDataEventArgs = new GetDataEventArgs();
                InvokeOnGetTextData(getDataEventArgs);
                return getDataEventArgs.Data == null ? null : getDataEventArgs.Data.GetData(DataFormats.StringFormat);
            } else
            if (format == DataFormats.FileDrop)
            {
                // A FileDrop request before "AsyncFlag" gets a one-item placeholder list. The list
                // is built once and reused until "AsyncFlag" replaces _tempDataObject.
                if (_tempDataObject == null)
                {
                    _tempDataObject = new DataObject();
                    // Placeholder path, returned as it is and never opened here.
                    var sc = new StringCollection {"C:\\\\{3C966E32-26A5-4D0A-9EAF-E7A45C49FA18}.txt"};
                    _tempDataObject.SetFileDropList(sc);
                }
                return _tempDataObject.GetData(DataFormats.FileDrop);
            }
            else
            if (format == "AsyncFlag")
            {
                // "AsyncFlag" asks the OnGetFilesData handler for the real files. Its result
                // replaces the cached placeholder, so later FileDrop requests return those files.
                var getDataEventArgs = new GetDataEventArgs();
                InvokeOnGetFilesData(getDataEventArgs);

                if (getDataEventArgs.Data == null)
                {
                    return null;
                }
                // Only a DataObject is kept; any other IDataObject gives null here and also clears
                // the cached placeholder.
                _tempDataObject = getDataEventArgs.Data as DataObject;

                if (_tempDataObject == null)
                {
                    return null;
                }
                return _tempDataObject.GetData(DataFormats.FileDrop);
                
            }
            return null;
        }

        /// <summary>
        /// Определяет, существуют ли данные в заданном формате или могут ли они быть преобразованы в него.
        /// </summary>
        /// <returns>
        /// true, если данные в указанном формате присутствуют или если они не найдены, но могут быть преобразованы в указанный формат; в противном случае — false.
        /// </returns>
        /// <param name="format">Формат, относительно которого выполняется данная проверка. </param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public bool GetDataPresent(string format)
        {
            // Reports every format as present, including ones that GetData answers with null.
            return true;
        }

        /// <summary>
        /// Определяет, существуют ли данные, которые совпадают с указанным типом, или могут ли быть преобразованы в него.
        /// </summary>
        /// <returns>
        /// true, если текущие данные могут быть преобразованы в указанный тип; в противном случае — false.
        /// </returns>
        /// <param name="format">
        /// Тип данных, относительно которого выполняется данная проверка. 
        /// </param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public bool GetDataPresent(Type format)
        {
            // Type-based queries are never answered as present.
            return false;
        }

        /// <summary>
        /// Определяет, существуют ли данные, которые совпадают с указанным форматом, или могут ли быть преобразованы в него, и задает значение, определяющее будут ли данные преобразовываться при необходимости.
        /// </summary>
        /// <returns>
        /// true, если данные в указанном формате присутствуют или если они не найдены, но могут быть преобразованы в указанный формат; в противном случае — false.
        /// </returns>
        /// <param name="format">Формат, в котором требуется получить данные. </param>
        /// <param name="autoConvert">false, чтобы определить, можно ли получить данные в их родном формате;  для определения того, могут ли данные быть преобразованы в указанный формат.</param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public bool GetDataPresent(string format, bool autoConvert)
        {
            // Always true, whatever the format and autoConvert.
            return true;
        }

        /// <summary>
        /// Возвращает список всех форматов данных, из которых объект данных может получить их в родном формате, или список всех форматов данных, в которые они могут быть автоматически преобразованы.
        /// </summary>
        /// <returns>
        /// Массив типа String, содержащий перечисленные типы данных.
        /// </returns>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public string[] GetFormats()
        {
            // Only the overload with autoConvert lists formats; this one returns null.
            return null;
        }

        /// <summary>
        /// Возвращает список всех форматов данных, из которых объект данных может получить их в родном формате, или список всех форматов данных, в которые они могут быть автоматически преобразованы.
        /// </summary>
        /// <returns>
        /// Массив типа String, содержащий перечисленные типы данных.
        /// </returns>
        /// <param name="autoConvert">true, если получены все форматы данных в объекте данных; false, чтобы указать, что должны быть извлечены только собственные форматы данных. </param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public string[] GetFormats(bool autoConvert)
        {
            // The four formats that GetData(string, bool) answers; all others give null there.
            return new[] {DataFormats.FileDrop, DataFormats.StringFormat, "AsyncFlag", DataFormats.UnicodeText};
        }

        /// <summary>
        /// Сохраняет данные в объекте форматом, определенным ее базовым типом.
        /// </summary>
        /// <param name="data">Сохраняемые данные. </param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public void SetData(object data)
        {
            
        }

        /// <summary>
        /// Сохраняет данные в объекте, связанном с указанным форматом.
        /// </summary>
        /// <param name="data">Сохраняемые данные. </param>
        /// <param name="format">Формат для данных. </param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public void SetData(string format, object data)
        {
            
        }

        /// <summary>
        /// Сохраняет данные в объекте, связанном с заданием класса данных. 
        /// </summary>
        /// <param name="data">Сохраняемые данные. </param>
        /// <param name="format">Отображаемый класс данных. </param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public void SetData(Type format, object data)
        {
           
        }

        /// <summary>
        /// Сохраняет данные в объекте, связанном с указанным форматом, а также указывает, возможно ли преобразование данных в другие форматы.
        /// </summary>
        /// <param name="data">Сохраняемые данные. </param>
        /// <param name="format">Формат для данных. </param>
        /// <param name="autoConvert">true, если данные можно при необходимости преобразовать в другой формат; в противном случае — false. </param>
        /// <filterpriority>1</filterpriority>
        /// <PermissionSet>
        /// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1"
        /// 	             Flags="UnmanagedCode" />
        /// </PermissionSet>
        public void SetData(string format, object data, bool autoConvert)
        {
            
        }
        #endregion

        /// <summary>
        /// Supplies text data when a consumer asks for a string or Unicode text format.
        /// </summary>
        public event GetDataEventHandler OnGetTextData;
        public void InvokeOnGetTextData(GetDataEventArgs eventargs)
        {
            var handler = OnGetTextData;

            if (handler != null)
            {
                handler(this, eventargs);
            }
        }

        /// <summary>
        /// Supplies the file list when a consumer asks for "AsyncFlag".
        /// </summary>
        public event GetDataEventHandler OnGetFilesData;
        public void InvokeOnGetFilesData(GetDataEventArgs eventargs)
        {
            var handler = OnGetFilesData;

            if (handler != null)
            {
                handler(this, eventargs);
            }
        }
    }
}
