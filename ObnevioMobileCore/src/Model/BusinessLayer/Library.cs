using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
    /// <summary>
    /// A row of the library list: one library of the repository.
    /// </summary>
    public class Library : UpdatableObject
    {
        public Library()
        {
        }

        public Library(LibraryEntity entity)
        {
            Entity = entity;
        }

        public LibraryEntity Entity { get; set; }
    }
}
