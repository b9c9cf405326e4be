namespace ObvoVan
{
    using System;
    using System.Linq;

    public static class TypeExtensions
    {
        /// <summary>
        /// The class name without its namespace, generic arguments written out, e.g.
        /// List&lt;Course&gt; for System.Collections.Generic.List`1[Course]. Null gives "null".
        /// </summary>
        public static string GetSimpleClassname(this Type type)
        {
            if (type == null)
            {
                return "null";
            }
            if (!type.IsGenericType)
            {
                return type.Name;
            }
            string name = type.Name;
            int tick = name.IndexOf('`');
            if (tick >= 0)
            {
                name = name.Substring(0, tick);
            }
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(t => t.GetSimpleClassname())) + ">";
        }
    }
}
