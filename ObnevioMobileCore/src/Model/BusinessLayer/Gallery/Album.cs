/*
 * Holds an album's metadata and photo list, and offers a view of at most its first six photos plus
 * its count as text. Count is stored separately and is not derived from Photos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Mobile.Core.Model.BusinessLayer.Upload;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Gallery
{
    public class Album 
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
        public string Thumbnail { get; set; }
        public int ThumbnailImageId { get; set; }
        public List<Photo> Photos { get; set; }
        /// <summary>
        /// Always returns a new list, so callers can change it without touching Photos. A null
        /// Photos gives an empty list, five photos give a copy of all five, and ten photos give the
        /// first six.
        /// </summary>
        public List<Photo> PreloadedPhotos { 
            get 
            {
                if(Photos == null || Photos.Count < 6)
                {
                    return Photos == null ? new List<Photo>() : new List<Photo>(Photos);
                }
                else
                {
                    return Photos.Take(6).ToList();
                }
            }
        }

        public string CountString
        {
            get { return Count.ToString(); }
        }
    }
}
