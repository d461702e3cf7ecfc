using System;
using System.IO;
using System.Runtime.Serialization;

namespace Evvivio.Activities
{
    /// <summary>
    /// Object Cloner Using Of Final Object With Using DataContractSerializer
    /// </summary>
    public static class DataContractObjectCloner
    {
        /// <summary>
        /// Clone an object without having to mark it as Serializable
        /// </summary>
        public static T Clone<T>(T obj)
        {
            ArgumentNullException.ThrowIfNull(obj, nameof(obj));

            // Preserving object references brings shared instances and cycles back as shared and
            // cyclic instead of duplicated.
            var settings = new DataContractSerializerSettings { PreserveObjectReferences = true };
            var serializer = new DataContractSerializer(typeof(T), settings);
            using var ms = new MemoryStream();
            serializer.WriteObject(ms, obj);
            // Rewind so ReadObject starts at the beginning of the written data.
            ms.Position = 0;

            return (T) serializer.ReadObject(ms)!;
        }
    }
}
