/*
 * Event data describing a tree entry by its path, id and presenter. All three values are set only
 * in the constructor, and ProjectSelector ignores entries whose Presenter is null.
 */
namespace Welnovel.Converter.Common.CommonControls {
    using System;
    using Welnovel.Converter.CommonTypes.Visual;

    public class TreeFileSystemEventArgs : EventArgs {

        public string Path { get; private set; }

        public Presenter Presenter {
            get;
            private set;
        }

        public string Id {
            get;
            private set;
        }

        /// <summary>
        /// The parameter order is path, id, presenter, which differs from the order the properties
        /// are declared in.
        /// </summary>
        public TreeFileSystemEventArgs(string path, string id, Presenter presenter) {
            Path = path;
            Presenter = presenter;
            Id = id;
        }
    }
}
