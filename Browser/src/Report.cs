/*
 * Plain data row for one grid entry, such as a folder, a file or the ".." parent link; it raises
 * no change notifications.
 */
using System;
using System.Windows.Media;

namespace Browser
{
    public class Report
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public string Type { get; set; }
        public string Signature { get; set; }
        public string Hash { get; set; }
        public bool IsProtected { get; set; }
        public bool IsHashCorrect { get; set; }
        public bool IsDir { get; set; }
        /// <summary>
        /// Empty for folders and "..".
        /// </summary>
        public string DateCreationStr { get; set; }
        public DateTime DateCreation { get; set; }
        public Brush Icon { get; set; }
    }
}
