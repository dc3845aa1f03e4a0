/*
 * Wraps a device or camera handle as a disposable parameter object and shares one run-only dynamic
 * assembly across all instances through a static helper that exposes its module builder. Disposal
 * follows the standard pattern: Dispose() calls Dispose(true), and that overload releases managed
 * resources and then disposes the enum parameter map.
 */
namespace DRADETRA
{
    /// <summary>
    /// A class of grabber parameters.
    /// </summary>
    public class KY_Parameters : System.IDisposable
    {
        #region member declarations
        /// <summary>
        /// Kept as 64-bit, while the constructor receives a 32-bit handle.
        /// </summary>
        private ulong m_kyhandle = 0;
        private readonly cliext.CloneableSortedStringTypeMap
            m_EnumParameterMap = new cliext.CloneableSortedStringTypeMap();
        #endregion member declarations
        #region constructor and destructor

        /// <summary>
        /// Parameters of the device or camera with handle h.
        /// </summary>
        public KY_Parameters(uint h)
        {
            // The uint to ulong widening is implicit and cannot lose bits.
            m_kyhandle = h;
        }

        /// <summary>
        /// Releases managed resources.
        /// </summary>
        public void ReleaseManagedResources()
        {
        }

        /// <summary>
        /// C# class destructor.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // A false flag returns at once, leaving managed members such as the map untouched.
            if (!disposing)
            {
                return;
            }
            // The map is disposed in finally, so it is released even if ReleaseManagedResources
            // throws.
            try
            {
                ReleaseManagedResources();
            }
            finally
            {
                this.m_EnumParameterMap.Dispose();
            }
        }

        /// <summary>
        /// C# class disposer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to finalize this object once it has been disposed.
            System.GC.SuppressFinalize(this);
        }

        #endregion constructor and destructor
        #region reflection 

        /// <summary>
        /// Static field initializers run once per type, so every instance shares this one dynamic
        /// assembly and module.
        /// </summary>
        static RenvaVioNetReflection m_ReflectionInstance =
            new RenvaVioNetReflection();

        class RenvaVioNetReflection
        {
            System.Reflection.Emit.ModuleBuilder
                m_modBuilder;

            public RenvaVioNetReflection()
            {
                string name;
                System.AppDomain domain;
                System.Reflection.AssemblyName assemblyName;
                System.Reflection.Emit.AssemblyBuilder assemblyBuilder;
                name = "RenvaVioNetReflection";
                domain = System.AppDomain.CurrentDomain;
                assemblyName = new System.Reflection.AssemblyName(name);
                // Run access lets types in the assembly execute in this process but not be saved
                // to disk.
                assemblyBuilder = domain.DefineDynamicAssembly(assemblyName,
                    System.Reflection.Emit.AssemblyBuilderAccess.Run);
                m_modBuilder = assemblyBuilder.DefineDynamicModule(assemblyName +
                    "_DynaModule");
            }

            public System.Reflection.Emit.ModuleBuilder GetModBuilder()
            {
                return m_modBuilder;
            }
        }
        #endregion reflection 
    }
}
