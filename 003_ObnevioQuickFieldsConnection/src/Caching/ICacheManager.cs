using System;
using System.Runtime.Serialization;

namespace Obnevio.QuickFields.Connection.Caching
{
    /// <summary>
    /// Enumeration used to indicate which cached data to expire.
    /// </summary>
    [DataContract(Namespace = "")]
    public enum CacheKey : short
    {
        /// <summary>
        /// Zero is the default for an unset CacheKey, so None marks "nothing to expire" rather than
        /// a real entry.
        /// </summary>
        [QFDisplayName("None")] None = 0,

        //
        // individual items (same as ItemType)
        //

        [QFDisplayName("session")]              Session = 1,
        /// <summary>
        /// Only None, Session and DocumentClass share a value with ItemType. From 3 onward the
        /// numbering follows its own list, so a raw value cannot be cast between the two enums.
        /// </summary>
        [QFDisplayName("documentclass")]        DocumentClass = 2,
        [QFDisplayName("user")]                 User = 3,
        [QFDisplayName("document")]             Document = 4,
        [QFDisplayName("page")]                 Page = 5,
        [QFDisplayName("token")]                Token = 6,
        [QFDisplayName("message")]              Message = 7,
        [QFDisplayName("annotation")]           Annotation = 8,
        [QFDisplayName("version")]              Version = 9,
        [QFDisplayName("accessright")]          AccessRight = 10,
        [QFDisplayName("metadata")]             Metadata = 11,
        [QFDisplayName("sample")]               Sample = 12,
        [QFDisplayName("service")]              Service = 13,
        [QFDisplayName("image")]                Image = 14,
        [QFDisplayName("text")]                 Text = 15,
        [QFDisplayName("process")]              Process = 16,
        [QFDisplayName("settings")]             Settings = 17,
        [QFDisplayName("runtimeinstance")]      RuntimeInstance = 18,
        [QFDisplayName("runtimeresult")]        RuntimeResult = 19,
        [QFDisplayName("sessiondocumentclasses")]  SessionDocumentClasses = 20,

        //
        // collections of items
        //

        [QFDisplayName("sessions")]             Sessions = 101,
        /// <summary>
        /// Each collection key is its single-item key plus 100 up to SettingsInfo (for example
        /// Session 1 becomes Sessions 101, and Settings 17 becomes SettingsInfo 117). Keep this
        /// offset when adding a matching pair.
        /// </summary>
        [QFDisplayName("documentclasses")]      DocumentClasses = 102,
        [QFDisplayName("users")]                Users = 103,
        [QFDisplayName("documents")]            Documents = 104,
        [QFDisplayName("pages")]                Pages = 105,
        [QFDisplayName("tokens")]               Tokens = 106,
        [QFDisplayName("messages")]             Messages = 107,
        [QFDisplayName("annotations")]          Annotations = 108,
        [QFDisplayName("versions")]             Versions = 109,
        [QFDisplayName("accessrights")]         AccessRights = 110,
        [QFDisplayName("metadatainfo")]         MetadataInfo = 111,
        [QFDisplayName("samples")]              Samples = 112,
        [QFDisplayName("services")]             Services = 113,
        [QFDisplayName("images")]               Images = 114,
        [QFDisplayName("texts")]                Texts = 115,
        [QFDisplayName("processes")]            Processes = 116,
        [QFDisplayName("settingsinfo")]         SettingsInfo = 117,
        /// <summary>
        /// Locations through ServiceData have no single-item counterpart, and 123 is left
        /// unassigned.
        /// </summary>
        [QFDisplayName("locations")]            Locations = 118,
        [QFDisplayName("documentsearch")]       DocumentSearch = 119,
        [QFDisplayName("scripts")]              Scripts = 120,
        [QFDisplayName("root")]                 Root = 121,
        [QFDisplayName("runtimeinstances")]     RuntimeInstances = 122,
        [QFDisplayName("servicedata")]          ServiceData = 124,
    }

    /// <summary>
    /// Interface for managing cache data.
    /// </summary>
    public interface ICacheManager
    {
        /// <summary>
        /// The default cache item lifetime in seconds.
        /// </summary>
        int DefaultLifetime { get; set; }
        /// <summary>
        /// The number of items in the cache.
        /// </summary>
        long Count { get; }
        /// <summary>
        /// Indexer for the cache.
        /// </summary>
        /// <param name="key">The key for the cached item.</param>
        /// <returns>The object for the key, if the key is invalid returns null.</returns>
        object this[string key] { get; }
        /// <summary>
        /// Indicates if the cache contains the key.
        /// </summary>
        /// <param name="key">The cache key.</param>
        /// <returns>Returns true if the cached item exists, false otherwise.</returns>
        bool Contains(string key);
        /// <summary>
        /// Retrieves the cached object represented by the key.
        /// </summary>
        /// <param name="key">The cache key.</param>
        /// <returns>The cached object, if the key is not valid returns null.</returns>
        object GetData(string key);
        /// <summary>
        /// Inserts an object into the cache with a given key.
        /// If the cache currently contains the given key it is overwritten.
        /// </summary>
        /// <param name="key">The cache key.</param>
        /// <param name="value">The data to be cached.</param>
        void SetData(string key, object value);
        /// <summary>
        /// Inserts an object into the cache with an expiration.
        /// If the cache currently contains the given key it is overwritten.
        /// </summary>
        /// <param name="key">The cache key.</param>
        /// <param name="value">The data to be cached.</param>
        /// <param name="lifetimeInSeconds">The lifetime in seconds.</param>
        void SetData(string key, object value, int lifetimeInSeconds);
        /// <summary>
        /// Inserts an object into the cache with an expiration.
        /// If the cache currently contains the given key it is overwritten.
        /// </summary>
        /// <param name="key">The cache key.</param>
        /// <param name="value">The data to be cached.</param>
        /// <param name="lifetimeInSeconds">The lifetime in seconds.</param>
        /// <param name="dependencyKey">A cache key that this item's expiration is dependent on via a cache key.</param>
        void SetData(string key, object value, int lifetimeInSeconds, string dependencyKey);
        /// <summary>
        /// Removes a cached object from the cache.
        /// </summary>
        /// <param name="key">The cache key.</param>
        void Remove(string key);
    }
}
