using System;
using System.Threading;
using System.Windows.Forms;

using SeltaLia.Helpers;

namespace ApplicationFramework.Helpers
{
    public static class RuntimeHelper
    {
        #region Fields
        static bool s_isDesignMode = true;
        static Mutex s_sync = null;
        static RegistryManager s_registry = null;
        #endregion

        #region Public
        /// <summary>
        /// Loads the program and handles the singleInstance state.
        /// InitialiseRuntime(...) clears the DesignMode state and, when
        /// singleInstance is set, refuses to run a second instance of the
        /// program for the same user.
        /// 
        /// A call to InitialiseRuntime(...) should be the first call placed
        /// within the static Main(...) method and looking like this:
        /// 
        /// static void Main(string[] args)
        /// {
        ///     if ( !RuntimeHelper.InitialiseRuntime( true ) )
        ///     {
        ///         return;
        ///     }
        /// 
        ///     // This code will now run
        /// }
        /// </summary>
        public static bool InitialiseRuntime( bool singleInstance )
        {
            bool runtimeOk = true;

            if ( s_isDesignMode == false )
            {
                return runtimeOk;
            }

            s_isDesignMode = false;

            if ( singleInstance == true )
            {
                string mutexName = Application.ProductName + "_USER"
                                 + System.Environment.UserName;
                try
                {
                    s_sync = System.Threading.Mutex.OpenExisting( mutexName );
                    MessageBox.Show( RemapStrings.Instance.RemapString( "PATCHISRUNNING" ) );
                    return false; // It already existed..don't run
                }
                catch ( WaitHandleCannotBeOpenedException )
                {
                    s_sync = new Mutex( true, mutexName );
                }
                catch (Exception)
                {
                    MessageBox.Show( RemapStrings.Instance.RemapString( "PATCH_INVALID" ) );
                    return false;
                }
            }

            return runtimeOk;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns whether or not application is running in DesignMode
        /// </summary>
        static public bool DesignMode
        {
            get { return s_isDesignMode; }
        }

        /// <summary>
        /// Returns whether or not the application is running
        /// </summary>
        static public bool Running
        {
            get { return !s_isDesignMode; }
        }

        /// <summary>
        /// Returns an instance of the registry manager for the currently executing
        /// application.
        /// </summary>
        static public RegistryManager Registry
        {
            get
            {
                if ( s_registry == null )
                {
                    s_registry = new RegistryManager( "Software\\DORBETOR Tools\\"
                                                    + Application.ProductName );

                }

                return s_registry;
            }
        }
        #endregion
    }
}
