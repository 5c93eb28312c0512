using System;
using System.Collections.Generic;
using System.IO;

namespace BelveLio.utils
{
  /// <summary>
  /// Class allowing for sorting of files by modification date.
  /// </summary>
  public class ModTimeCompare : IComparer<FileInfo>
  {
    /// <summary>
    /// Compares the <code>FileInfo</code>, ordering the most recently
    /// modified file first.
    /// </summary>
    /// <param name="fi1"><code>FileInfo</code></param>
    /// <param name="fi2"><code>FileInfo</code></param>
    /// <returns>The compare result according to .NET comparison.</returns>
    public int Compare(FileInfo fi1, FileInfo fi2)
    {
      // The arguments are swapped relative to the usual order so that a sort puts the newest file
      // first; equal times keep no defined order.
      return fi2.LastWriteTime.CompareTo(fi1.LastWriteTime);
    }
  }
}
