namespace DRADETRA
{
    /// <summary>
    /// A class of grabber parameters.
    /// </summary>
    public class KY_Parameters : System.IDisposable
    {
        #region member declarations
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
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool b)
        {
            // A false argument releases nothing; the map is a managed object and is touched only
            // on the disposing path.
            if (!b)
            {
                return;
            }
            // The finally block disposes the map even if ReleaseManagedResources throws.
            try
            {
                ReleaseManagedResources();
            }
            finally
            {
                ((System.IDisposable)this.m_EnumParameterMap).Dispose();
            }
        }

        /// <summary>
        /// C# class disposer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object, since the disposing pass
            // has already run.
            System.GC.SuppressFinalize(this);
        }

        #endregion constructor and destructor
        #region reflection 

        /// <summary>
        /// Created once when the type is initialized. Each AppDomain that loads this type defines
        /// its own run-only dynamic assembly, which cannot be saved and stays loaded until that
        /// AppDomain unloads.
        /// </summary>
        static RenvaVioNetReflection m_ReflectionInstance =
            new RenvaVioNetReflection();

        class RenvaVioNetReflection
        {
            System.Reflection.Emit.ModuleBuilder
                m_modBuilder;

            public RenvaVioNetReflection()
            {
                string t;
                System.AppDomain aD;
                System.Reflection.AssemblyName aN;
                System.Reflection.Emit.AssemblyBuilder aB;
                t = null;
                aD = null;
                aN = null;
                aB = null;
                t = "RenvaVioNetReflection";
                aD = System.AppDomain.CurrentDomain;
                aN = new System.Reflection.AssemblyName(t);
                aB = aD.DefineDynamicAssembly(aN,
                    System.Reflection.Emit.AssemblyBuilderAccess.Run);
                m_modBuilder = aB.DefineDynamicModule(aN +
                    "_DynaModule");
            }

            public System.Reflection.Emit.ModuleBuilder GetModBuilder()
            {
                System.Reflection.Emit.ModuleBuilder t = m_modBuilder;
                return t;
            }
        }
        #endregion reflection 
    }
}
