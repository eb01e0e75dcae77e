// Stand-in for QuickSave's QuickSaveException: thrown when a key is missing or a root cannot be read.
using System;

namespace CI.QuickSave
{
    public class QuickSaveException : Exception
    {
        public QuickSaveException(string message) : base(message) { }
        public QuickSaveException(string message, Exception innerException) : base(message, innerException) { }
    }
}
