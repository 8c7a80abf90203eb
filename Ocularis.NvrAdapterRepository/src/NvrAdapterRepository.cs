/*
 * Finds adapter classes by scanning DLLs in an "Adapters" folder beside the entry assembly, or
 * beside the executing assembly. The scan runs once, in the static constructor. For each class it
 * stores a description with flags for the optional interfaces the class implements. GetAvailable
 * clears each description's cached instance and returns a copy of the list. Every getter on a
 * description then shares one lazily created instance until the cache is cleared again.
 * UseExecutingAssembly.Set must run before the repository is first used, because the folder is
 * chosen only once.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace Ocularis
{
    public class NvrAdapterRepository
    {
       
        #region | ATTRIBUTES |
        /// <summary>
        /// Filled once by the static constructor and shared by every caller. GetAvailable copies
        /// the list, but the description objects inside it are the same ones held here.
        /// </summary>
        private static List<NVRAdapterDescription> _availableAdapterDescriptions;
        #endregion

        #region | CONSTRUCTOR |
        /// <summary>
        /// The outer catch turns any failure here into an empty repository, so no exception escapes
        /// to the first caller. Per-file load failures are already caught inside FindNVRAdapters.
        /// </summary>
        static NvrAdapterRepository()
        {
            try
            {
                Trace.WriteLine("Adapter Repository Is Loading...");
                _availableAdapterDescriptions = new List<NVRAdapterDescription>();
                    // GetEntryAssembly can return null, for example when the code is hosted by
                    // unmanaged code. In that case, or when the flag is set, the folder is taken
                    // from the assembly that contains this class.
                    Assembly executingAssembly = Assembly.GetEntryAssembly();
                    string assemblyDirectory = ""; 
                    if (executingAssembly != null && UseExecutingAssembly.bUseExecutingAssembly == false)
                    {
                        assemblyDirectory = Path.GetDirectoryName(executingAssembly.Location);
                    }
                    else
                    {
                        executingAssembly = Assembly.GetExecutingAssembly();
                        assemblyDirectory = Path.GetDirectoryName(executingAssembly.Location);
                    }


                    // If the chosen assembly sits in a folder App, the scan looks only at
                    // App\Adapters and not at its subfolders.
                    string directory = Path.Combine(assemblyDirectory, "Adapters");
                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                    // A missing folder is not an error and leaves the list empty.
                    if (directoryInfo.Exists)
                    {
                        // Files are processed in whatever order GetFiles returns them, and the
                        // list is never sorted.
                        FileInfo[] files = directoryInfo.GetFiles("*.dll");
                        foreach (FileInfo file in files)
                        {
                            List<NVRAdapterDescription> nvrAdapters = FindNVRAdapters(file);
                            _availableAdapterDescriptions.AddRange(nvrAdapters);
                        }
                    }
                
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error enumerating adapters: " + e.Message);
                
                // Replaces the list, so any adapters found before the failure are dropped as well.
                _availableAdapterDescriptions = new List<NVRAdapterDescription>(0);
            }
        }
        #endregion

        #region | PRIVATE METHODS |
        /// <summary>
        /// Loads one DLL and returns a description for each concrete class implementing the adapter
        /// interface. If loading or GetTypes throws, the file contributes nothing. If a later step
        /// throws, only the descriptions built before it are returned.
        /// </summary>
        private static List<NVRAdapterDescription> FindNVRAdapters(FileInfo file)
        {
            List<NVRAdapterDescription> result = new List<NVRAdapterDescription>();
            try
            {
                Assembly assembly = Assembly.LoadFrom(file.FullName);
                foreach (Type type in assembly.GetTypes())
                {
                    // Abstract classes and non-class types are skipped because Create must be able
                    // to instantiate the type.
                    if (type.IsClass == true && !type.IsAbstract)
                    {
                        // Interfaces are matched by full name string, not by type identity. A
                        // same-named interface from another assembly also counts, and inherited
                        // interfaces are found too.
                        Type interfaceType = type.GetInterface("Ocularis.INVRAdapter");
                        if (interfaceType != null)
                        {
                            Trace.WriteLine("Found adapter : " + type.ToString());
                            // These lookups are done once, at scan time. Their results become the
                            // flags that later decide which casts Create performs.
                            Type layoutServerInterfaceType = type.GetInterface("Ocularis.ILayoutServer");
                            Type infoDispatcherInterfaceType = type.GetInterface("Ocularis.IInfoDispatcher");
                            Type netMatrixHandlerInterfaceType = type.GetInterface("Ocularis.INetMatrixHandler");
                            Type bookmarkServerInterfaceType = type.GetInterface("Ocularis.IBookmarkServer");
                            Type mapServerInterfaceType = type.GetInterface("Ocularis.IMapServer");
                            Type eventManagerInterfaceType = type.GetInterface("Ocularis.IEventManager");
                            Type synopsisInterfaceType = type.GetInterface("Ocularis.ISynopsis");
                            Type assetsInterfaceType = type.GetInterface("Ocularis.IAssets");

                            NVRAdapterDescription adpaterDescription =
                                new NVRAdapterDescription(assembly, type,
                                    layoutServerInterfaceType != null,
                                    infoDispatcherInterfaceType != null,
                                    netMatrixHandlerInterfaceType != null,
                                    bookmarkServerInterfaceType != null,
                                    mapServerInterfaceType != null,
                                    eventManagerInterfaceType != null,
                                    synopsisInterfaceType != null,
                                    assetsInterfaceType != null
                                    );

                            result.Add(adpaterDescription);
                        }
                    }
                }
            }
            catch (Exception)
            {
                Trace.WriteLine("unable to load " + file.Name);
            }
            return result;
        }
        #endregion

        #region | PUBLIC METHODS |
        /// <summary>
        /// Clearing every cache means the next getter call on any description creates a new adapter
        /// instance. Because the descriptions are shared, this also affects lists handed out
        /// earlier. Only the returned list is new, so sorting or editing it does not change the
        /// repository.
        /// </summary>
        public static List<NVRAdapterDescription> GetAvailable()
        {
            foreach (NVRAdapterDescription desc in _availableAdapterDescriptions)
            {
                desc.ClearCache();
            }
            return new List<NVRAdapterDescription>(_availableAdapterDescriptions);
        } 
        #endregion

        #region Helpers Class
        /// <summary>
        /// Holds the single created instance under each interface it was cast to. Fields whose flag
        /// is false stay null.
        /// </summary>
        private class CreateResult
        {
            public INVRAdapter NVRAdapter;
            public ILayoutServer LayoutServer;
            public IInfoDispatcher InfoDispatcher;
            public INetMatrixHandler NetMatrixHandler;
            public IBookmarkServer BookmarkServer;
            public IEventManager EventManager;
            public IMapServer MapServer;
            public ISynopsis Synopsis;
            public IAssets Assets;
        }
        /// <summary>
        /// Ordering and equality both go through ToString, which returns the adapter's Protocol
        /// value. Comparing or testing equality can therefore create an instance if none is cached
        /// yet.
        /// </summary>
        public class NVRAdapterDescription : IComparable<NVRAdapterDescription>, IEquatable<NVRAdapterDescription>, ICloneable
        {
            #region Public Attributes
            public Assembly NVRAdpaterAssembly;
            public bool IsLayoutServer;
            public bool IsInfoDispatcher;
            public bool IsNetMartixHandler;
            public bool IsBookmarkServer;
            public bool IsMapServer;
            public bool IsEventManager;
            public bool IsSynopsis;
            public bool IsAssets;
            public Type AdapterType;
            #endregion

            #region Private Attibutes
            /// <summary>
            /// Null until the first getter call, and null again after ClearCache.
            /// </summary>
            private CreateResult _createResult;

            /// <summary>
            /// Builds the instance on first access and returns the same object afterwards. If
            /// Create throws, nothing is stored, so the next access tries again.
            /// </summary>
            private CreateResult CreateResult
            {
                get
                {
                    if (_createResult == null)
                    {
                        _createResult = Create();
                    }
                    return _createResult;
                }
            }
            #endregion

            #region Constructor
            /// <summary>
            /// The cached instance is not copied, so the new description creates its own instance
            /// when first used.
            /// </summary>
            public NVRAdapterDescription(NVRAdapterDescription nvrAdapterDescription)
            {
                this.NVRAdpaterAssembly = nvrAdapterDescription.NVRAdpaterAssembly;
                this.IsLayoutServer = nvrAdapterDescription.IsLayoutServer;
                this.IsInfoDispatcher = nvrAdapterDescription.IsInfoDispatcher;
                this.IsNetMartixHandler = nvrAdapterDescription.IsNetMartixHandler;
                this.IsBookmarkServer = nvrAdapterDescription.IsBookmarkServer;
                this.IsMapServer = nvrAdapterDescription.IsMapServer;
                this.IsEventManager = nvrAdapterDescription.IsEventManager;
                this.IsSynopsis = nvrAdapterDescription.IsSynopsis;
                this.IsAssets = nvrAdapterDescription.IsAssets;
                this.AdapterType = nvrAdapterDescription.AdapterType;
            }

            /// <summary>
            /// The flags are stored as given; nothing checks them against the type. Create uses
            /// them only to decide whether to attempt each cast.
            /// </summary>
            public NVRAdapterDescription(Assembly nvrAdpaterAssembly,
                        Type adpaterType, 
                        bool isLayoutServer, 
                        bool isInfoDispatcher, 
                        bool isNetMatrixHandler, 
                        bool isBookmarkServer, 
                        bool isMapServer, 
                        bool isEventManager,
                        bool isSynopsis,
                        bool isAssets)
            {
                this.NVRAdpaterAssembly = nvrAdpaterAssembly;
                this.IsLayoutServer = isLayoutServer;
                this.IsInfoDispatcher = isInfoDispatcher;
                this.IsNetMartixHandler = isNetMatrixHandler;
                this.IsBookmarkServer = isBookmarkServer;
                this.IsMapServer = isMapServer;
                this.IsEventManager = isEventManager;
                this.IsSynopsis = isSynopsis;
                this.IsAssets = isAssets;
                
                this.AdapterType = adpaterType;
            }
            #endregion
    
            #region Public Methods

            /// <summary>
            /// Creates the instance through the stored assembly using the type's full name and a
            /// parameterless constructor. If the type is not found, CreateInstance returns null and
            /// every field stays null. Each cast uses "as", so an interface the object does not
            /// implement yields null instead of an exception.
            /// </summary>
            private CreateResult Create()
            {
                CreateResult result = new CreateResult();
                
                // Exceptions from the adapter's constructor propagate to whichever getter
                // triggered creation.
                Object instance = NVRAdpaterAssembly.CreateInstance(AdapterType.FullName);
                result.NVRAdapter   = instance as INVRAdapter;
                
                if (IsLayoutServer)
                {
                    result.LayoutServer = instance as ILayoutServer;
                }

                if (IsInfoDispatcher)
                {
                    result.InfoDispatcher = instance as IInfoDispatcher;
                }

                if (IsNetMartixHandler)
                {
                    result.NetMatrixHandler = instance as INetMatrixHandler;
                }

                if (IsBookmarkServer)
                {
                    result.BookmarkServer = instance as IBookmarkServer;
                }

                if (IsMapServer)
                {
                    result.MapServer = instance as IMapServer;
                }

                if (IsEventManager)
                {
                    result.EventManager = instance as IEventManager;
                }

                if (IsSynopsis)
                {
                    result.Synopsis = instance as ISynopsis;
                }

                if (IsAssets)
                {
                    result.Assets = instance as IAssets;
                }

                return result;
            }

            /// <summary>
            /// Callers that already hold the previous instance keep it. Only later getter calls
            /// receive a new one.
            /// </summary>
            public void ClearCache()
            {
                _createResult = null;
            }
            
            /// <summary>
            /// All the Get methods share one instance, so an adapter obtained here is the same
            /// object as its layout server or map server until the cache is cleared.
            /// </summary>
            public INVRAdapter GetINVRAdapter()
            {
                return this.CreateResult.NVRAdapter;
            }

            public ILayoutServer GetILayoutServer()
            {
                return this.CreateResult.LayoutServer;
            }

            public IInfoDispatcher GetIInfoDispatcher()
            {
                return this.CreateResult.InfoDispatcher;
            }

            public INetMatrixHandler GetINetMatrixHandler()
            {
                return this.CreateResult.NetMatrixHandler;
            }

            public IBookmarkServer GetIBookmarkServer()
            {
                return this.CreateResult.BookmarkServer;
            }

            public IMapServer GetIMapServer()
            {
                return this.CreateResult.MapServer;
            }

            public IEventManager GetIEventManager()
            {
                return this.CreateResult.EventManager;
            }

            public ISynopsis GetISynopsis()
            {
                return this.CreateResult.Synopsis;
            }

            public IAssets GetIAssets()
            {
                return this.CreateResult.Assets;
            }
            #endregion
            
            #region Overrides Methods
            /// <summary>
            /// Returns an empty string when no assembly is set or the created object does not
            /// implement INVRAdapter. Otherwise it returns the adapter's protocol, creating the
            /// instance if needed.
            /// </summary>
            public override string ToString()
            {
                if (NVRAdpaterAssembly != null)
                {
                    INVRAdapter adapter = this.GetINVRAdapter();
                    if (adapter != null)
                    {
                        return adapter.Protocol();
                    }
                }

                return "";
            }
            #endregion

            #region Implements IComparable<NVRAdapterDescription> 

            /// <summary>
            /// Uses culture-sensitive string comparison of the two protocol strings. For example,
            /// "A" sorts before "B", and two adapters with the same protocol compare as 0. The
            /// other description must not be null.
            /// </summary>
            public int CompareTo(NVRAdapterDescription other)
            {
                return this.ToString().CompareTo(other.ToString());
            }

            #endregion

            #region Implements IEquatable<NVRAdapterDescription>

            /// <summary>
            /// Two descriptions of different classes are equal whenever their adapters report the
            /// same protocol. Two descriptions that both return an empty string are equal as well.
            /// </summary>
            public bool Equals(NVRAdapterDescription other)
            {
                return this.ToString().Equals(other.ToString());
            }

            #endregion

            #region Implements ICloneable

            /// <summary>
            /// Gives the same result as the copy constructor: all public fields are copied, but the
            /// cache is not, so the clone creates its own instance.
            /// </summary>
            public object Clone()
            {
                NVRAdapterDescription result =  new NVRAdapterDescription(
                    this.NVRAdpaterAssembly, 
                    this.AdapterType, 
                    this.IsLayoutServer, 
                    this.IsInfoDispatcher, 
                    this.IsNetMartixHandler, 
                    this.IsBookmarkServer, 
                    this.IsMapServer, 
                    this.IsEventManager, 
                    this.IsSynopsis,
                    this.IsAssets);

                return result;
            }

            #endregion
        }
        #endregion

        #region UseExecutingAssembly
        /// <summary>
        /// Class use when you want the repository to keep on looking in the executable assembly instead of the entry assembly
        /// you need to call the Set method before the first use of NvrAdapterRepository
        /// </summary>
        public class UseExecutingAssembly
        {
            /// <summary>
            /// Read only once, in the repository's static constructor. Changing it afterwards does
            /// not move the scan to another folder.
            /// </summary>
            public static bool bUseExecutingAssembly;

            /// <summary>
            /// Switches folder selection to the assembly containing the repository, even when an
            /// entry assembly exists. It must be called before any member of NvrAdapterRepository
            /// is touched.
            /// </summary>
            public static void Set()
            {
                bUseExecutingAssembly = true;
            }
        }
#endregion
    }
}
