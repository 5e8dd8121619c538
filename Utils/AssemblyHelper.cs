using System;
using System.Reflection;
using System.Security.Principal;

namespace Utils
{
    /// <summary>
    /// Facts about the running program.
    /// </summary>
    public sealed class AssemblyHelper
    {
        private AssemblyHelper()
        {
        }

        /// <summary>
        /// Instance of the class.
        /// </summary>
        public static AssemblyHelper Instance { get; } = new AssemblyHelper();

        /// <summary>
        /// File of the main program's assembly. Without an entry assembly (under a test runner)
        /// the file this assembly was loaded from (not a shadow copy of it), beside the program's other assemblies.
        /// </summary>
        public string AssemblyLocation
        {
            get
            {
                // GetEntryAssembly gives null when no managed entry point started the process.
                var entryAssembly = Assembly.GetEntryAssembly();
                return entryAssembly != null
                    ? entryAssembly.Location
                    : new Uri(typeof(AssemblyHelper).Assembly.CodeBase).LocalPath;
            }
        }

        /// <summary>
        /// True when the program runs as administrator.
        /// </summary>
        public bool IsRunningAsAdmin
        {
            get
            {
                // This checks the current process token, so an unelevated member of Administrators
                // reads false.
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
