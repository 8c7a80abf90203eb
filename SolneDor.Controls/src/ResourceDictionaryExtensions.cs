namespace SolneDor.Controls
{
    using System;
    using System.Reflection;
    using System.Windows;

    using SolneDor.Base;

    /// <summary>
    /// Extension methods that handle applications own ResourceDictionaries.
    /// </summary>
    public static class ResourceDictionaryExtensions
    {
        /// <summary>
        /// The single sync object used when loading dictionaries.
        /// </summary>
        private static readonly object StyleResourcesLock = new object();

        /// <summary>
        /// The logger is keyed to the declaring type, which is the same as
        /// typeof(ResourceDictionaryExtensions).
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The name of OUR CAYUGA style resource dictionary.
        /// This is the file name without file extension.
        /// </summary>
        private const string RESOURCE_NAME_CAYUGA = "StyleResources";

        /// <summary>
        /// The name of OUR Window style resource dictionary.
        /// This is the file name without file extension.
        /// </summary>
        private const string RESOURCE_NAME_WINDOW = "StyleResourcesWindow";

        /// <summary>
        /// The name of OUR Image resources.
        /// This is the file name without file extension.
        /// </summary>
        private const string RESOURCE_NAME_IMAGES = "XamlImageResources";

        #region Properties

        /// <summary>
        ///  Contains the loaded OUR CAYUGA style resource dictionary.
        /// </summary>
        private static ResourceDictionary StyleResourcesCayuga { get; set; }

        /// <summary>
        /// Contains the loaded OUR Window style resource dictionary.
        /// </summary>
        private static ResourceDictionary StyleResourcesWindow { get; set; }

        /// <summary>
        /// Contains the loaded OUR image resource dictionary.
        /// </summary>
        private static ResourceDictionary StyleResourcesImages { get; set; }
        #endregion

        /// <summary>
        /// Adds the applications style resource dictionaries to the given resource dictionary.
        /// </summary>
        /// <param name="res">The dictionary.</param>
        public static void AddStyleResources(this ResourceDictionary res)
        {
            // Only InvalidOperationException is caught and logged. Other failures from loading or
            // merging reach the caller.
            try
            {
                // The three dictionaries are loaded once per process and the same instances are
                // merged into every caller's dictionary.
                EnsureAllResourcesAreLoaded();

                // Now we can add them.
                res.MergedDictionaries.Add(StyleResourcesCayuga);
                // Merge order matters: when keys clash, later merged dictionaries win. Window and
                // image resources therefore override the style resources.
                res.MergedDictionaries.Add(StyleResourcesWindow);
                res.MergedDictionaries.Add(StyleResourcesImages);
            }
            catch (InvalidOperationException e)
            {
                Log.Info("AddStyleResources", $"{e}");
            }
        }

        /// <summary>
        /// Sets the CAYUGA style dictionary.
        /// </summary>
        /// <param name="res">The dictionary.</param>
        public static void SetStyleResources(this ResourceDictionary res)
        {
            // A dictionary set here replaces any StyleResources.xaml that is loaded later.
            // EnsureIsLoaded skips loading once the field is non-null.
            lock (StyleResourcesLock)
            {
                StyleResourcesCayuga = res;
            }
        }

        /// <summary>
        /// Gets the resource dictionary for our styles.
        /// </summary>
        public static ResourceDictionary CayugaResources
        {
            get
            {
                // Double-checked lock: the unlocked check avoids locking after the first load, and
                // the inner check stops a second load by a racing thread.
                if (StyleResourcesCayuga == null)
                    lock (StyleResourcesLock)
                        if (StyleResourcesCayuga == null)
                            StyleResourcesCayuga = Application.LoadComponent(new Uri("/SolneDor.Controls;component/StyleResources.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;

                return StyleResourcesCayuga;
            }
        }

        /// <summary>
        /// Ensures that all our own resource dictionaries are loaded.
        /// </summary>
        private static void EnsureAllResourcesAreLoaded()
        {
            // Load our style resources
            EnsureIsLoaded(RESOURCE_NAME_CAYUGA, () => StyleResourcesCayuga, dictionary => StyleResourcesCayuga = dictionary);

            // Load our window resources
            EnsureIsLoaded(RESOURCE_NAME_WINDOW, () => StyleResourcesWindow, dictionary => StyleResourcesWindow = dictionary);

            // Load our ImageResources resources
            EnsureIsLoaded(RESOURCE_NAME_IMAGES, () => StyleResourcesImages, dictionary => StyleResourcesImages = dictionary);
        }

        /// <summary>
        /// Loads the given dictionary if it is not loaded yet.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="getResource">a function that returns the currently loaded dictionary</param>
        /// <param name="setResource">an action that stores the loaded dictionary</param>
        private static void EnsureIsLoaded(string resourceName, Func<ResourceDictionary> getResource, Action<ResourceDictionary> setResource)
        {
            // All three dictionaries share one lock, so loads run one at a time. The first null
            // check skips the lock once a dictionary is set.
            if (getResource() == null)
                lock (StyleResourcesLock)
                    if (getResource() == null)
                        setResource(LoadResources(resourceName));
        }

        /// <summary>
        /// Loads the resources.
        /// </summary>
        /// <param name="name">The name.</param>
        private static ResourceDictionary LoadResources(string name)
        {
            // The "as" cast yields null if the XAML root is not a ResourceDictionary; the next
            // call then tries the load again.
            return Application.LoadComponent(new Uri($"/SolneDor.Controls;component/{name}.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
        }
    }
}
