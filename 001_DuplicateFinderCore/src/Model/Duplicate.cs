/*
 * Pairs one file with the list of files that duplicate it. The list is stored by reference as
 * passed, and the group's type comes from the original.
 */
using System;
using System.Collections.Generic;
using DuplicateFinder.Core.IoC;

namespace DuplicateFinder.Core.Model
{
    /// <summary>
    /// Represents a file and  there duplicates
    /// </summary>
    public class Duplicate
    {
        public Duplicate(IFileInfo Original, List<IFileInfo> Duplicates)
        {
            this.Original = Original;
            this.Duplicates = Duplicates;
        }

        public IFileInfo Original { get; }

        public List<IFileInfo> Duplicates { get; }

        public FileType Type
        {
            get
            {
                return Original.Type;
            }
        }
    }
}
