/*
 * Binds one property or field of a type to getter and setter delegates and to two converter pairs
 * chosen by its type: managed ones for BinaryReader/BinaryWriter and native ones for the QuaneRia
 * ByteBuffer. DataConvertionManager calls WriteValue and ReadValue while walking a stream or
 * buffer, and uses WriteValue's result to decide which names go into the property list. Every read
 * and write does nothing when the source, stream, converter or value is null.
 */
using System;
using System.IO;
using System.Reflection;
using ELRARIO.Attributes.Data;
using ELRARIO.Internal.Reflection;
using ELRARIO.Internal.Convertion;

namespace ELRARIO.Internal.Validation.Common
{
    internal class PropertyStorage
    {
        private ReflectionHelper.GetHandler getHandler;
        private ReflectionHelper.SetHandler setHandler;
        private BinaryConvertionManagerNative.ConvertToBytesNative binaryWriterNative;
        private BinaryConvertionManagerNative.ConvertFromBytesNative binaryReaderNative;
        private BinaryConvertionManagerManaged.ConvertToBytesNative binaryWriter;
        private BinaryConvertionManagerManaged.ConvertFromBytesNative binaryReader;
        
        private string name = string.Empty;

        internal PropertyStorage(Type source, ELRARIOProperty prop, PropertyInfo info)
        {
            this.getHandler = ReflectionHelper.CreateGetHandler(source, info);
            this.setHandler = ReflectionHelper.CreateSetHandler(source, info);
            BinaryConvertionManagerNative.GetDelegates(info.PropertyType, out this.binaryWriterNative, out this.binaryReaderNative);
            BinaryConvertionManagerManaged.GetDelegates(info.PropertyType, out this.binaryWriter, out this.binaryReader);
            // The ELRARIOProperty name is used when it is non-empty, otherwise the member's own
            // name; this is the name stored in the property list.
            this.name = string.IsNullOrEmpty(prop.ELRARIOPropertyName) ? info.Name : prop.ELRARIOPropertyName;
        }

        /// <summary>
        /// Field overload, identical except that the converters are chosen from FieldType.
        /// </summary>
        internal PropertyStorage(Type source, ELRARIOProperty prop, FieldInfo info)
        {
            this.getHandler = ReflectionHelper.CreateGetHandler(source, info);
            this.setHandler = ReflectionHelper.CreateSetHandler(source, info);
            BinaryConvertionManagerNative.GetDelegates(info.FieldType, out this.binaryWriterNative, out this.binaryReaderNative);
            BinaryConvertionManagerManaged.GetDelegates(info.FieldType, out this.binaryWriter, out this.binaryReader);
            this.name = string.IsNullOrEmpty(prop.ELRARIOPropertyName) ? info.Name : prop.ELRARIOPropertyName;
        }

        internal void ReadValue(object source, BinaryReader data)
        {
            if (source == null || data == null || this.binaryReader == null)
                return;
            object value = binaryReader(data);
            // A null decoded value leaves the member as the instance already has it.
            if (value == null)
                return;
            this.setHandler(source, value);
        }

        internal void ReadValue(object source, QuaneRia.OTS.ByteBuffer data)
        {
            if (source == null || data == null || this.binaryReaderNative == null)
                return;
            object value = this.binaryReaderNative(data);
            if (value == null)
                return;
            this.setHandler(source, value);
        }

        /// <summary>
        /// Returns false without writing for a null value or an unsupported type, so such members
        /// never appear in the name list; a null string property, for example, is left as the newly
        /// created instance has it after a round trip.
        /// </summary>
        internal bool WriteValue(object source, BinaryWriter data)
        {
            if (source == null || data == null || this.binaryWriter == null)
                return false;
            object value = this.getHandler(source);
            if (value == null)
                return false;
            binaryWriter(data, value);
            return true;
        }

        /// <summary>
        /// ByteBuffer counterpart of the writer above, using the native converter.
        /// </summary>
        internal bool WriteValue(object source, QuaneRia.OTS.ByteBuffer data)
        {
            if (source == null || data == null || this.binaryWriterNative == null)
                return false;
            object value = this.getHandler(source);
            if (value == null)
                return false;
            this.binaryWriterNative(data, value);
            return true;
        }

        internal string Name
        {
            get { return this.name; }
        }
    }
}
