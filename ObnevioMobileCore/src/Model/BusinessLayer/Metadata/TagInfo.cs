/*
 * Plain holder for a tag's ID, name, notes, description and security-tag flag. The ID starts at 0.
 */
namespace Obnevio.Mobile.Core.Model.BusinessLayer.Metadata
{
    public class TagInfo
    {
        public int ID { get; set; } = 0;

        public string Name { get; set; }

        public string Notes { get; set; }

        public string Description { get; set; }

        public bool IsSecurityTag { get; set; }
    }
}
