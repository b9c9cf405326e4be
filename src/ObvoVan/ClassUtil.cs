namespace ObvoVan
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The registry of C# classes by their server class name (the "class" value of the JSON),
    /// filled by CClient and CatapultConnection, through which CConvertUtil / CDTODeserialiser
    /// turn server objects back into typed ones.
    /// </summary>
    public static class ClassUtil
    {
        private static Dictionary<string, Type> m_types = new Dictionary<string, Type>();

        /// <summary>
        /// Registering a name again replaces its type.
        /// </summary>
        public static void RegisterClass(Type type, string serverClassName)
        {
            if (type == null || serverClassName == null)
            {
                return;
            }
            lock (m_types)
            {
                m_types[serverClassName] = type;
            }
        }

        /// <summary>
        /// The type registered under this server class name, or null.
        /// </summary>
        public static Type GetType(string serverClassName)
        {
            if (serverClassName == null)
            {
                return null;
            }
            Type type;
            lock (m_types)
            {
                m_types.TryGetValue(serverClassName, out type);
            }
            return type;
        }

        /// <summary>
        /// List&lt;type&gt;, e.g. Course gives List&lt;Course&gt;.
        /// </summary>
        public static Type GetListType(Type type)
        {
            return typeof(List<>).MakeGenericType(type);
        }
    }
}
