/*
 * Maps a .NET type to a matched pair of BinaryWriter and BinaryReader callbacks, so values boxed
 * as object can be written and read back in one binary form. GetDelegates picks the pair for a
 * type; the private Set methods then unbox and write, and the Get methods read and box. Each
 * writer's byte layout must match its reader exactly, because the stream holds no type tags
 * between values.
 */
using System;
using System.IO;

namespace ELRARIO.Internal.Convertion
{
  internal class BinaryConvertionManagerManaged
  {
    internal delegate object ConvertFromBytesNative(BinaryReader reader);
    internal delegate void ConvertToBytesNative(BinaryWriter writer, object value);

    /// <summary>
    /// Each nullable type shares the pair of its underlying type. A boxed non-null
    /// Nullable&lt;T&gt; is a boxed T, so the same unboxing cast in the writer works for both.
    /// </summary>
    internal static void GetDelegates(Type type, out ConvertToBytesNative writer, out ConvertFromBytesNative reader)
    {
      if (type == typeof(bool) ||
        type == typeof(bool?))
      {
        writer = SetBoolean;
        reader = GetBoolean;
      }
      else if (type == typeof(byte) ||
           type == typeof(byte?))
      {
        writer = SetByte;
        reader = GetByte;
      }
      else if (type == typeof(sbyte) ||
          type == typeof(sbyte?))
      {
        writer = SetSByte;
        reader = GetSByte;
      }
      else if (type == typeof(char) ||
        type == typeof(char?))
      {
        writer = SetChar;
        reader = GetChar;
      }
      else if (type == typeof(short) ||
        type == typeof(short?))
      {
        writer = SetShort;
        reader = GetShort;
      }
      else if (type == typeof(ushort) ||
           type == typeof(ushort?))
      {
        writer = SetUShort;
        reader = GetUShort;
      }
      else if (type == typeof(int) ||
        type == typeof(int?))
      {
        writer = SetInt;
        reader = GetInt;
      }
      else if (type == typeof(uint) ||
         type == typeof(uint?))
      {
        writer = SetUInt;
        reader = GetUInt;
      }
      else if (type == typeof(long) ||
         type == typeof(long?))
      {
        writer = SetLong;
        reader = GetLong;
      }
      else if (type == typeof(ulong) ||
         type == typeof(ulong?))
      {
        writer = SetULong;
        reader = GetULong;
      }
      else if (type == typeof(float) ||
         type == typeof(float?))
      {
        writer = SetFloat;
        reader = GetFloat;
      }
      else if (type == typeof(double) ||
          type == typeof(double?))
      {
        writer = SetDouble;
        reader = GetDouble;
      }
      else if (type == typeof(DateTime) ||
        type == typeof(DateTime?))
      {
        writer = SetDateTime;
        reader = GetDateTime;
      }
      else if (type == typeof(string))
      {
        writer = SetString;
        reader = GetString;
      }
      else if (type == typeof(byte[]))
      {
        writer = SetByteArray;
        reader = GetByteArray;
      }
      else if (type.IsEnum)
      {
        // An enum uses the pair of its underlying integral type, so an int-backed enum is written
        // as 4 bytes. Unboxing a boxed enum to its underlying type is allowed, but the reader
        // hands back the plain integral value, not the enum.
        Type enumType = Enum.GetUnderlyingType(type);
        GetDelegates(enumType, out writer, out reader);
      }
      else
      {
        // Any other type, such as a custom class or struct, gets two nulls, which callers have to
        // test for before use.
        writer = null;
        reader = null;
      }
    }
    private static object GetBoolean(BinaryReader reader)
    {
      return reader.ReadBoolean();
    }

    private static void SetBoolean(BinaryWriter writer, object value)
    {
      // A bool takes one byte, 0 or 1.
      writer.Write((bool)value);
    }

    private static object GetByte(BinaryReader reader)
    {
      return reader.ReadByte();
    }

    private static void SetByte(BinaryWriter writer, object value)
    {
      writer.Write((byte)value);
    }

    private static object GetSByte(BinaryReader reader)
    {
      return reader.ReadSByte();
    }

    private static void SetSByte(BinaryWriter writer, object value)
    {
      writer.Write((sbyte)value);
    }

    private static object GetChar(BinaryReader reader)
    {
      return reader.ReadChar();
    }

    private static void SetChar(BinaryWriter writer, object value)
    {
      // A char goes through the writer's text encoding, UTF-8 by default, so it can take more than
      // one byte. The reader must use the same encoding to get the same char back.
      writer.Write((char)value);
    }

    private static object GetShort(BinaryReader reader)
    {
      return reader.ReadInt16();
    }

    private static void SetShort(BinaryWriter writer, object value)
    {
      writer.Write((short)value);
    }

    private static object GetUShort(BinaryReader reader)
    {
      return reader.ReadUInt16();
    }

    private static void SetUShort(BinaryWriter writer, object value)
    {
      writer.Write((ushort)value);
    }

    private static object GetInt(BinaryReader reader)
    {
      return reader.ReadInt32();
    }

    private static void SetInt(BinaryWriter writer, object value)
    {
      // BinaryWriter writes integers little-endian, so the int 258 becomes the bytes 02 01 00 00.
      writer.Write((int)value);
    }

    private static object GetUInt(BinaryReader reader)
    {
      return reader.ReadUInt32();
    }

    private static void SetUInt(BinaryWriter writer, object value)
    {
      writer.Write((uint)value);
    }

    private static object GetLong(BinaryReader reader)
    {
      return reader.ReadInt64();
    }

    private static void SetLong(BinaryWriter writer, object value)
    {
      writer.Write((long)value);
    }

    private static object GetULong(BinaryReader reader)
    {
      return reader.ReadUInt64();
    }

    private static void SetULong(BinaryWriter writer, object value)
    {
      writer.Write((ulong)value);
    }

    private static object GetFloat(BinaryReader reader)
    {
      return reader.ReadSingle();
    }

    private static void SetFloat(BinaryWriter writer, object value)
    {
      writer.Write((float)value);
    }

    private static object GetDouble(BinaryReader reader)
    {
      return reader.ReadDouble();
    }

    private static void SetDouble(BinaryWriter writer, object value)
    {
      writer.Write((double)value);
    }

    private static object GetDateTime(BinaryReader reader)
    {
      // Only the tick count crosses the stream, so the DateTime read back has Kind Unspecified,
      // whatever Kind was written.
      return new DateTime(reader.ReadInt64());
    }

    private static void SetDateTime(BinaryWriter writer, object value)
    {
      writer.Write(((DateTime)value).Ticks);
    }

    private static object GetString(BinaryReader reader)
    {
      return reader.ReadString();
    }

    private static void SetString(BinaryWriter writer, object value)
    {
      // BinaryWriter prefixes a string with its byte length as a 7-bit encoded integer. With
      // UTF-8, "abc" is written as 03 61 62 63.
      writer.Write((string)value);
    }

    private static object GetByteArray(BinaryReader reader)
    {
      // The length arrives as an 8-byte long and is cast to int for ReadBytes. ReadBytes returns
      // fewer bytes than asked if the stream ends first.
      long length = reader.ReadInt64();
      byte[] data = reader.ReadBytes((int)length);
      return data;
    }

    private static void SetByteArray(BinaryWriter writer, object value)
    {
      byte[] data = (byte[])value;
      // The length is written as an 8-byte long ahead of the data, so a 3-byte array takes 8 + 3 =
      // 11 bytes.
      writer.Write(data.LongLength);
      writer.Write(data);
    }

  }
}
