/*
 * A marker attribute with no members that can go on any target; only its presence carries meaning.
 */
using System;

namespace Models.Helper
{
    [AttributeUsage(AttributeTargets.All)]
    public class PropertyNotMappedAttribute : Attribute
    {

    }
}
