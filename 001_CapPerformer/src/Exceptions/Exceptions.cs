using System;

namespace CapPerformer.Exceptions
{
    /// <summary>A folder or file of the collection whose name the website does not accept.</summary>
    public class WrongNameException : Exception
    {
        public WrongNameException(string path) : base($"Wrong name: {path}")
        {
            Path = path;
        }

        public string Path { get; }
    }

    /// <summary>The collection has catalogs nested deeper than the website takes.</summary>
    public class TooManyNestedFoldersMoveOrDeleteException : Exception
    {
    }
}
