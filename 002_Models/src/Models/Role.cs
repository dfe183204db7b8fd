/*
 * Describes a role with a non-nullable RoleID and up to 256 characters in each text field.
 * RoleName and LoweredRoleName are required.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Role : BaseClass
    {
        public int RoleID { get; set; }
        [Required][StringLength(256)]
        public string RoleName { get; set; }
        [Required][StringLength(256)]
        public string LoweredRoleName { get; set; }
        [StringLength(256)]
        public string Description { get; set; }
        [StringLength(256)]
        public string Code { get; set; }
    }
}
