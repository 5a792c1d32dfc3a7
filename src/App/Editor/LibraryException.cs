/*
 * Declares a sealed exception type that can be built with or without a message.
 */
using System;

namespace App.Editor
{
    internal sealed class LibraryException : System.Exception
    {
        public LibraryException()
        {
        }
        public LibraryException(string message) : base(message) { }
    }
}
