using System;

namespace Melraria.Utils.Constants
{
    /// <summary>
    /// Put this on a static field of the entry assembly to supply a value to the matching
    /// MelrariaUrlProvider property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    public class ConstInitAttribute : Attribute
    {
        public readonly Type type;
        /// <summary>
        /// Must equal the target property name exactly, for example "IsPreProd", because the lookup
        /// uses an ordinal dictionary key.
        /// </summary>
        public readonly string name;

        public ConstInitAttribute(Type tp, string name)
        {
            type = tp;
            this.name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    internal class ConstInitPropertyAttribute : Attribute
    {
        public ConstInitPropertyAttribute()
        {
        }
    }
}
