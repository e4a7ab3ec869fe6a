/*
 * SQLite row for the MDI_ModelImage table, mapping an image id to an image string.
 */
using SQLite;

namespace Zennelix.Models
{
    [Table("MDI_ModelImage")]
    public class MDI_ModelImage
    {
        public MDI_ModelImage()
        {
        }
        [PrimaryKey]
        public int MDI_Id { get; set; }

        public string MDI_Image { get; set; }
    }
}
