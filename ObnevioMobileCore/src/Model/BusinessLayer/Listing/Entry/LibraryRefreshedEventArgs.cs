/*
 * Event data carrying the libraries from a refresh; the constructor stores the given list itself,
 * not a copy.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Listing.Entry
{
    public class LibraryRefreshedEventArgs : EventArgs
    {
        public List<Library> RefreshedLibraries { get; private set; }

        public LibraryRefreshedEventArgs(List<Library> libraries)
        {
            RefreshedLibraries = libraries;
        }
    }
}
