/*
 * Declares OrderItems as a partial class deriving from BaseClass, with an empty constructor.
 */
namespace DataLayer
{
    public partial class OrderItems : BaseClass
    {
        /// <summary>
        /// Only BaseClass's parameterless constructor runs, implicitly.
        /// </summary>
        public OrderItems()
        {

        }

    }
}
