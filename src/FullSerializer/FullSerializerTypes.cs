/*
 * Enums and a callback interface for the serializer: fsDataType names the seven kinds a serialized
 * value can take, and fsMemberSerialization offers three member-selection modes.
 */
using System;

namespace FullSerializer
{
    public enum fsDataType
    {
        Array,
        Object,
        Double,
        Int64,
        Boolean,
        String,
        Null
    }

    public interface fsISerializationCallbacks
    {
        void OnBeforeSerialize(Type storageType);
        /// <summary>
        /// Data is passed by ref, so an implementation may rewrite or replace the fsData in place.
        /// </summary>
        void OnAfterSerialize(Type storageType, ref fsData data);
        void OnBeforeDeserialize(Type storageType, ref fsData data);
        void OnAfterDeserialize(Type storageType);
    }

    public enum fsMemberSerialization
    {
        OptIn,
        OptOut,
        Default
    }
}
