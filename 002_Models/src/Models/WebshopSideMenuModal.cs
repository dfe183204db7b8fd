using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// This is a model class for sidemenu status
    /// </summary>
    public class WebshopSideMenuModal
    {
        public int WebshopsidemenuID { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// An int? and not a bool, so it is not limited to two values.
        /// </summary>
        public int? IsCompleted { get; set; }

        public List<Field> Fields { get; set; }

    }
    /// <summary>
    /// This is a sub class which holds fields inside the sidemenu 
    /// </summary>
    public class Field
    {
        public string FieldName { get; set; }
        /// <summary>
        /// Nullable, so null means not yet validated and is separate from false.
        /// </summary>
        public bool? IsValidated { get; set; }
    }
}
