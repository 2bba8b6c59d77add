/*
 * Reads single values from a registry subkey under the hive chosen by RegistryType, which defaults
 * to CurrentUser. Each LoadRawKey call opens the subkey read-only into the shared m_key field,
 * reads one value and closes the key in a finally block, so no handle stays open between calls.
 * When the hive or subkey cannot be opened, the caller's default is returned unchanged. Calls that
 * run at the same time on one instance share m_key.
 */
using Microsoft.Win32;

namespace ApplicationFramework.Helpers
{
    public sealed class RegistryManager
    {
        #region Fields
        string m_subKey = null;
        RegistryType m_registryType = RegistryType.CurrentUser;
        /// <summary>
        /// Set by OpenRegistryKey and released by CloseRegistryKey; it is only non-null between
        /// those two calls.
        /// </summary>
        RegistryKey m_key = null;
        #endregion

        #region Constructor
        public RegistryManager( string key )
        {
            m_subKey = key;
        }
        #endregion

        #region Public
        public RegistryType RegistryType
        {
            get { return m_registryType; }
            set { m_registryType = value; }
        }

        public T LoadRawKey<T>( string keyName, T defaultValue )
        {
            T value = defaultValue;

            if ( OpenRegistryKey() == true )
            {
                try
                {
                    // GetValue returns the default when the named value is absent; otherwise the
                    // stored object is cast to T, so the types must match exactly (a REG_DWORD
                    // comes back as int, so asking for long throws InvalidCastException).
                    value = (T)m_key.GetValue( keyName, defaultValue );
                }
                finally
                {
                    CloseRegistryKey();
                }
            }

            return value;
        }

        #endregion

        #region Private
        /// <summary>
        /// Opens m_subKey with ReadSubTree access under the selected hive and returns false when
        /// OpenSubKey gives null, which happens when the subkey does not exist.
        /// </summary>
        private bool OpenRegistryKey()
        {
            switch ( this.RegistryType )
            {
                case RegistryType.ClassesRoot:
                {
                    m_key = Registry.ClassesRoot.OpenSubKey(
                        m_subKey, RegistryKeyPermissionCheck.ReadSubTree );
                }
                break;

                case RegistryType.CurrentConfig:
                {
                    m_key = Registry.CurrentConfig.OpenSubKey(
                        m_subKey, RegistryKeyPermissionCheck.ReadSubTree );
                }
                break;

                case RegistryType.CurrentUser:
                {
                    m_key = Registry.CurrentUser.OpenSubKey(
                        m_subKey, RegistryKeyPermissionCheck.ReadSubTree );
                }
                break;

                case RegistryType.DynData:
                {
                    m_key = Registry.DynData.OpenSubKey(
                        m_subKey, RegistryKeyPermissionCheck.ReadSubTree );
                }
                break;

                case RegistryType.LocalMachine:
                {
                    m_key = Registry.LocalMachine.OpenSubKey(
                        m_subKey, RegistryKeyPermissionCheck.ReadSubTree );
                }
                break;

                case RegistryType.PerformanceData:
                {
                    m_key = Registry.PerformanceData.OpenSubKey(
                        m_subKey, RegistryKeyPermissionCheck.ReadSubTree );
                }
                break;

                case RegistryType.Users:
                {
                    m_key = Registry.Users.OpenSubKey(
                        m_subKey, RegistryKeyPermissionCheck.ReadSubTree );
                }
                break;

                // A RegistryType value not listed above leaves the key null, so the read is
                // skipped.
                default:
                {
                    m_key = null;
                }
                break;
            }

            return (m_key != null);
        }

        /// <summary>
        /// Only called after OpenRegistryKey returned true, so m_key is non-null here.
        /// </summary>
        private void CloseRegistryKey()
        {
            m_key.Close();
        }
        #endregion
    }
}
