/*
 * Handler signature for tree file-system events carrying a TreeFileSystemEventArgs.
 */
using System;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls
{
    public delegate void TreeFileSystemEventHandler(
        object sender, TreeFileSystemEventArgs e);
}
