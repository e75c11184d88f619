using System;

namespace CalnoVan
{
    /// <summary>
    /// A registry key named by its hive ("HKEY_CURRENT_USER", ...) and its path below the hive.
    /// </summary>
    public class NRegistryKey
    {
        private readonly string m_Name;

        public NRegistryKey(string hive, string subKey)
        {
            m_Name = hive + "\\" + subKey;
        }

        /// <summary>The full name, as Microsoft.Win32.Registry.GetValue and SetValue take it.</summary>
        internal string Name
        {
            get { return m_Name; }
        }
    }
}
