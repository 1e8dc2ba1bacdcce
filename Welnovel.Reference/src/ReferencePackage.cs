/*
 * Stores a reference as one package file. The file holds an optional Components.xml part and one
 * ".tab" part per named TabRows table. ReferencePackage keeps the components and a name-to-table
 * dictionary, fills tables from string resources on first request, and writes or reads the whole
 * package in one pass. ReferenceManager maps reference names to ".refx" files under a references
 * folder and lists, loads, saves and deletes them, raising ReferenceNames after changes. It also
 * signs and verifies those files with X.509 certificates.
 */
namespace Welnovel.Reference
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using Helpers;
    using Properties;

    /// <summary>
    /// Enumerating a package yields its TabRows tables; CollectionChanged fires a Reset when
    /// GetTable adds a table or RemoveTable drops one.
    /// </summary>
    [Serializable]
    public class ReferencePackage : NotifyPropertyChanged, INotifyCollectionChanged, IEnumerable<TabRows>
    {
        #region constants

        /// <summary>
        /// Each table part is named after its table plus ".tab", and Deserialize strips the
        /// extension again to rebuild the key.
        /// </summary>
        private const string ComponentsStreamName = "Components.xml";
        private const string TabRowsStreamExtension = ".tab";

        #endregion

        #region property Components

        internal const string ComponentsProp = "Components";

#pragma warning disable 8618
        public Components Components
#pragma warning restore 8618
        {
            get => _components;
            set => SetProperty(ref _components, value ?? new Components(), ComponentsProp);
        }
#pragma warning disable 8618
        private Components _components;
#pragma warning restore 8618

        #endregion

        #region property TableNames

        /// <summary>
        /// A live view of the dictionary keys, so tables must not be added or removed while it is
        /// being enumerated.
        /// </summary>
        public IEnumerable<string> TableNames => _tables.Keys;

        internal const string TableNamesProp = "TableNames";

        #endregion

        #region methods ( GetTable / RemoveTable / ... )

        private readonly Dictionary<string, TabRows> _tables = new Dictionary<string, TabRows>();

        /// <summary>
        /// On first request the new table comes from the string resource of the same name when that
        /// is non-empty; otherwise it is tabRows, or a new empty table. Example: GetTable("X",
        /// rows) with no "X" resource stores and returns rows, and a later call returns that table
        /// and ignores its argument.
        /// </summary>
        public TabRows GetTable(string name, TabRows? tabRows = null)
        {
            if (!_tables.TryGetValue(name, out var table))
            {
                var tableStr = Resources.ResourceManager.GetString(name);
                table = string.IsNullOrEmpty(tableStr) ? tabRows ?? new TabRows() :
                    new TabRows(new StringReader(tableStr));
                _tables.Add(name, table);

                // Only a newly added table raises TableNames and a Reset; looking up an existing
                // table raises nothing.
                RaisePropertyChanged(TableNamesProp);
                RaiseCollectionChanged();
            }

            return table;
        }

        public bool RemoveTable(string name)
        {
            if (!_tables.Remove(name))
                return false;

            RaisePropertyChanged(TableNamesProp);
            RaiseCollectionChanged();
            return true;
        }

        /// <summary>
        /// Returns false only when oldName is absent. A table with rows or column names moves to
        /// newName, which must not already be a key, since Dictionary.Add throws on duplicates. An
        /// empty table is dropped instead, and GetTable(newName) builds a fresh one, possibly from
        /// a resource named newName.
        /// </summary>
        public bool RenameTable(string oldName, string newName)
        {
            if (!_tables.TryGetValue(oldName, out var tableRows))
                return false;
            if (!_tables.Remove(oldName))
                return false;

            if (tableRows.Count > 0 || tableRows.ColNames.Count > 0)
            {
                _tables.Add(newName, tableRows);
                RaisePropertyChanged(TableNamesProp);
            }
            else GetTable(newName);

            return true;
        }

        #endregion

        /// <summary>
        /// FileMode.Create replaces any existing file. Components are written only when there is at
        /// least one, and every table, empty or not, becomes its own part.
        /// </summary>
        public void Serialize(string filename)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filename) ?? string.Empty);

            using var stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            using var package = Package.Open(stream, FileMode.Create);
            if (this.Components.Count > 0)
                this.Components.SerializeToXml(package.CreateStream(ComponentsStreamName));

            // GetTable only returns stored tables here, because each name comes from the key set,
            // so the dictionary does not change during the loop.
            foreach (var tableName in TableNames)
                GetTable(tableName).Serialize(new StreamWriter(package.CreateStream(tableName + TabRowsStreamExtension)));
        }

        /// <summary>
        /// Shared by the file and buffer overloads; func supplies a fresh stream that the using
        /// disposes. Tables are added straight to the dictionary, so a load raises no change
        /// events.
        /// </summary>
        private static ReferencePackage Deserialize(Func<Stream> func)
        {
            var reference = new ReferencePackage();
            // Any exception while opening or reading ends the load, and the result holds whatever
            // was read before it, possibly nothing.
            try
            {
                using var stream = func.Invoke();
                using var package = Package.Open(stream);
                foreach (var streamName in package.GetStreamNames())
                {
                    if (streamName == ComponentsStreamName)
                        reference.Components = package.GetStream(streamName).DeserializeFromXml<Components>();

                    if (Path.GetExtension(streamName) == TabRowsStreamExtension)
                        reference._tables.Add(
                            Path.GetFileNameWithoutExtension(streamName) ?? string.Empty,
                            new TabRows(new StreamReader(package.GetStream(streamName))));
                }
            }
            catch
            {
            }

            return reference;
        }

        public static ReferencePackage Deserialize(string filename) =>
            Deserialize(() => new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

        public static ReferencePackage Deserialize(byte[] buffer) => Deserialize(() => new MemoryStream(buffer, false));

        /// <summary>
        /// Each read parses the embedded Basic resource again and returns a new, independent
        /// package.
        /// </summary>
        public static ReferencePackage Basic => Deserialize(Properties.Resources.Basic);

        /// <summary>
        /// Runs the Components setter with null so the package starts with an empty component list.
        /// </summary>
        public ReferencePackage() => Components = null!;

        #region Implementation of IEnumerable

        IEnumerator<TabRows> IEnumerable<TabRows>.GetEnumerator() => _tables.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _tables.Values.GetEnumerator();

        #endregion

        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler? CollectionChanged;

        #region method RaiseCollectionChanged

        /// <summary>
        /// Always sends Reset, so listeners reread the whole table set.
        /// </summary>
        private void RaiseCollectionChanged()
        {
            if (CollectionChanged != null) CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion
    }

    public class ReferenceManager : NotifyPropertyChanged
    {
        public const string ReferenceFileExtension = ".refx";

        public string ReferencesPath { get; private set; }

        /// <summary>
        /// Replaces each character from Path.GetInvalidPathChars with '_' and appends ".refx". A
        /// rooted name stays a full path, and any other name is placed under ReferencesPath.
        /// Directory separators are not among those characters, so a name can point into a
        /// subfolder.
        /// </summary>
        public string ReferenceNameToFullPath(string name)
        {
            var chars = name.ToCharArray();

            foreach (var c in Path.GetInvalidPathChars())
                for (var i = 0; i < chars.Length; i++)
                    if (chars[i] == c)
                        chars[i] = '_';
            name = new string(chars);

            return (Path.IsPathRooted(name) ? name : Path.Combine(ReferencesPath, name)) + ReferenceFileExtension;
        }

        /// <summary>
        /// Inverse of ReferenceNameToFullPath for files under ReferencesPath: removes the folder
        /// prefix and the extension. Example: with ReferencesPath R, the path R\fuels\gas.refx
        /// gives fuels\gas.
        /// </summary>
        public string FullPathToReferenceName(string path)
        {
            var fullPath = Path.GetFullPath(path);
            var fullReferencesPath = Path.GetFullPath(ReferencesPath);
            return fullPath.Replace(fullReferencesPath + Path.DirectorySeparatorChar, string.Empty)
                .Replace(Path.GetExtension(path) ?? string.Empty, string.Empty);
        }

        protected const string ReferenceNamesProp = "ReferenceNames";

        /// <summary>
        /// Empty when the folder does not exist; otherwise one name per ".refx" file anywhere below
        /// it.
        /// </summary>
        public IEnumerable<string> ReferenceNames =>
            !Directory.Exists(ReferencesPath) ? Enumerable.Empty<string>() :
#pragma warning disable 8603
            Directory.EnumerateFiles(ReferencesPath, "*" + ReferenceFileExtension, SearchOption.AllDirectories).Select(FullPathToReferenceName);
#pragma warning restore 8603

        public ReferencePackage GetReference(string name)
        {
            name = ReferenceNameToFullPath(name);

            // A missing file yields a new empty package rather than null or an exception.
            return !File.Exists(name) ? new ReferencePackage() : ReferencePackage.Deserialize(name);
        }

        public bool DeleteReference(string name)
        {
            name = ReferenceNameToFullPath(name);
            if (!File.Exists(name)) return false;

            // ReferenceNames is raised only after a file has actually been deleted.
            File.Delete(name);
            RaisePropertyChanged(ReferenceNamesProp);
            return true;
        }

        public void SerializeReference(string name, ReferencePackage reference)
        {
            // Overwrites any existing file of that name, then raises ReferenceNames so name lists
            // refresh.
            reference.Serialize(ReferenceNameToFullPath(name));
            RaisePropertyChanged(ReferenceNamesProp);
        }

        public void SignReference(string name, X509Certificate certificate)
        {
            // Opens the existing file with read-write access; if no file exists, the FileStream
            // constructor throws.
            using var stream = new FileStream(ReferenceNameToFullPath(name), FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            using var package = Package.Open(stream, FileMode.Open);
            package.Sign(certificate);
        }

        public bool VerifyReference(string name)
        {
            using var stream = new FileStream(ReferenceNameToFullPath(name), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var package = Package.Open(stream);
            // Checks the package signatures against the certificate built from the embedded Verify
            // resource.
            return package.VerifySignatures(new X509Certificate(Properties.Resources.Verify));
        }

        /// <summary>
        /// With no subpath, ReferencesPath is Analytic3DataPath.References itself; an absolute
        /// referencesPath replaces that base, as Path.Combine does.
        /// </summary>
        public ReferenceManager(string? referencesPath = null) =>
            ReferencesPath = Path.Combine(Analytic3DataPath.References, referencesPath ?? string.Empty);
    }
}
