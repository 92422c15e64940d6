/*
 * Turns an object into two byte arrays and back: a property list holding a count and the names of
 * the members actually written, and a values block holding those members' encoded values back to
 * back, optionally gzip-compressed. Each direction has a MemoryStream overload using the
 * BinaryReader/BinaryWriter converters and a ByteBuffer overload using the native ones, and the
 * two formats are not interchangeable. The caller's stream or buffer is shared scratch space: each
 * method locks it, expects it empty at the start and empties it again before returning normally.
 * Values have no tags or lengths, so reading depends on consuming them in the order the names were
 * written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELRARIO.Internal.Validation.Common;
using QuaneRia.OTS;
using System.IO.Compression;
using ELRARIO.Internal.Logging;
using ELRARIO.Exceptions;

namespace ELRARIO.Internal.Convertion
{
    internal class DataConvertionManager
    {
        private Logger logger;
        internal DataConvertionManager(Logger log)
        {
            this.logger = log;
        }

        internal object GetObject(byte[] properties, byte[] values, DataStorage data, MemoryStream memStream, bool useCompression)
        {
            lock (memStream)
            {
                object value = data.CreateInstance();
                // An instance that DataStorage cannot create is logged and raised as an
                // ELRARIOEventHandlingException.
                if (value == null)
                {
                    string exceptionMessage = "The class + \"" + data.Type.FullName + "\" can not be instanced.";
                    this.logger.Get().Error(exceptionMessage);
                    throw new ELRARIOEventHandlingException(exceptionMessage);
                }

                // Writing and then rewinding to 0 reads back only the properties array because the
                // stream starts empty.
                memStream.Write(properties, 0, properties.Length);
                memStream.Position = 0;
                BinaryReader propReader = new BinaryReader(memStream);

                long propLength = propReader.ReadInt64();
                // Each name takes at least one byte, so a negative count or a count above the
                // array length cannot be genuine; a 10-byte list cannot claim 11 names.
                if (propLength < 0 || propLength > properties.Length)
                {
                    string exceptionMessage = "The property list for class \"" + data.Type.FullName + "\" is malformed.";
                    this.logger.Get().Error(exceptionMessage);
                    throw new ELRARIOEventHandlingException(exceptionMessage);
                }
                string[] propNames = new string[propLength];
                for (long i = 0; i < propLength; i++)
                    propNames[i] = propReader.ReadString();

                // The reader still wraps the same stream, so after this swap propReader reads
                // values, not names.
                memStream.SetLength(0);
                if (useCompression)
                {
                    byte[] newValues = this.DecompressData(values);
                    memStream.Write(newValues, 0, newValues.Length);
                }
                else
                    memStream.Write(values, 0, values.Length);
                memStream.Position = 0;

                // Names unknown to DataStorage are passed over, and each known one reads its value
                // from the current position.
                for (long i = 0; i < propNames.LongLength; i++)
                {
                    PropertyStorage prop = null;
                    if (data.Properties.TryGetValue(propNames[i], out prop))
                        prop.ReadValue(value, propReader);
                }
                memStream.SetLength(0);
                return value;
            }
        }

        /// <summary>
        /// Follows the same steps as the stream overload with the native converters, with Rewind
        /// and Reclaim in place of resetting Position and clearing the length.
        /// </summary>
        internal object GetObject(byte[] properties, byte[] values, DataStorage data, ByteBuffer buffer, bool useCompression)
        {
            lock (buffer)
            {
                object value = data.CreateInstance();
                if (value == null)
                {
                    string exceptionMessage = "The class + \"" + data.Type.FullName + "\" can not be instanced.";
                    this.logger.Get().Error(exceptionMessage);
                    throw new ELRARIOEventHandlingException(exceptionMessage);
                }

                buffer.PutArrayU8AsI8(properties);
                buffer.Rewind();

                long propLength = buffer.ReadI64();
                if (propLength < 0 || propLength > properties.Length)
                {
                    string exceptionMessage = "The property list for class \"" + data.Type.FullName + "\" is malformed.";
                    this.logger.Get().Error(exceptionMessage);
                    throw new ELRARIOEventHandlingException(exceptionMessage);
                }
                string[] propNames = new string[propLength];
                for (long i = 0; i < propLength; i++)
                    propNames[i] = buffer.ReadString();

                buffer.Reclaim();
                if (useCompression)
                    buffer.PutArrayU8AsI8(this.DecompressData(values));
                else
                    buffer.PutArrayU8AsI8(values);
                buffer.Rewind();

                for (long i = 0; i < propNames.LongLength; i++)
                {
                    PropertyStorage prop = null;
                    if (data.Properties.TryGetValue(propNames[i], out prop))
                        prop.ReadValue(value, buffer);
                }

                buffer.Reclaim();
                return value;
            }
        }

        /// <summary>
        /// Values are written first, and each PropertyStorage reports whether it wrote anything;
        /// only those names are recorded. With three properties of which one is null, propLength is
        /// 2 and the values block holds two entries.
        /// </summary>
        internal void GetArrays(object instance, out byte[] properties, out byte[] values, DataStorage data, MemoryStream memStream, bool useCompression)
        {
            lock (memStream)
            {
                BinaryWriter propWriter = new BinaryWriter(memStream);
                long propLength = 0;
                // Sized for the worst case; only the first propLength slots are filled and
                // written.
                string[] propNames = new string[data.Properties.Count];
                foreach (KeyValuePair<string, PropertyStorage> prop in data.Properties)
                {
                    if (prop.Value.WriteValue(instance, propWriter))
                    {
                        propNames[propLength] = prop.Key;
                        propLength++;
                    }
                }
                // The values block is captured and optionally compressed before the stream is
                // cleared and reused for the name list.
                if (useCompression)
                    values = this.CompressData(memStream.ToArray());
                else
                    values = memStream.ToArray();
                memStream.SetLength(0);

                // The header is a 64-bit count followed by each name as a BinaryWriter
                // length-prefixed string.
                propWriter.Write(propLength);
                for (long i = 0; i < propLength; i++)
                    propWriter.Write(propNames[i]);
                properties = memStream.ToArray();

                memStream.SetLength(0);
            }
        }

        /// <summary>
        /// ByteBuffer counterpart of the stream overload: values first, then the count and names
        /// through PutI64 and PutString, with GetArray capturing each part.
        /// </summary>
        internal void GetArrays(object instance, out byte[] properties, out byte[] values, DataStorage data, ByteBuffer buffer, bool useCompression)
        {
            lock (buffer)
            {
                long propLength = 0;
                string[] propNames = new string[data.Properties.Count];
                foreach (KeyValuePair<string, PropertyStorage> prop in data.Properties)
                {
                    if (prop.Value.WriteValue(instance, buffer))
                    {
                        propNames[propLength] = prop.Key;
                        propLength++;
                    }
                }
                if (useCompression)
                    values = this.CompressData(buffer.GetArray());
                else
                    values = buffer.GetArray();
                buffer.Reclaim();

                buffer.PutI64(propLength);
                for (long i = 0; i < propLength; i++)
                    buffer.PutString(propNames[i]);
                properties = buffer.GetArray();

                buffer.Reclaim();
            }
        }

        /// <summary>
        /// The GZipStream leaves output open and is closed before ToArray, so the gzip footer is
        /// flushed into the result.
        /// </summary>
        internal byte[] CompressData(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                GZipStream zipstream = new GZipStream(output, CompressionMode.Compress, true);
                zipstream.Write(data, 0, data.Length);
                zipstream.Close();
                return output.ToArray();
            }
        }

        /// <summary>
        /// Copies decompressed bytes in 100-byte chunks until Read returns 0, which marks the end
        /// of the compressed data.
        /// </summary>
        internal byte[] DecompressData(byte[] compressedData)
        {
            using (MemoryStream input = new MemoryStream(compressedData))
            using (MemoryStream output = new MemoryStream())
            {
                GZipStream zipstream = new GZipStream(input, CompressionMode.Decompress);
                byte[] buffer = new byte[100];
                while (true)
                {
                    int bytes = zipstream.Read(buffer, 0, 100);
                    if (bytes == 0)
                        break;
                    output.Write(buffer, 0, bytes);
                }
                zipstream.Close();
                return output.ToArray();
            }
        }
    }
}
