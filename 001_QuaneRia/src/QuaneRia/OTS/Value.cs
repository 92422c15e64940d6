/*
 * Wraps a native value handle from QuaneRiaAPI.dll and converts between .NET scalars, arrays,
 * prices and date-times and their native forms. Each static Create-style factory passes a managed
 * value to a native createFrom call and throws InvalidOperationException on any nonzero status.
 * The typed properties read values back through matching get calls; arrays first ask for their
 * size and then fill a managed array, either in bulk or index by index. Date-times cross the
 * boundary as milliseconds counted from the epoch held in epoch_, and separate members exist for
 * local time, UTC and raw counts. ToString(RecordValue) uses the record's type to choose the
 * reader and renders either one value or a bracketed, length-capped list for array deltas,
 * printing numbers with the shared culture built once by the static constructor.
 */
namespace QuaneRia.OTS
{
  using System;
  using System.Runtime.InteropServices;
  using System.Text;

  /// <summary>
  /// Every getter passes the instance itself to the native library as the handle argument. The
  /// factories receive new instances through out parameters or return values.
  /// </summary>
  class Value : MHObject
  {
    /// <summary>
    /// A clone of the invariant culture with its group separators removed and its decimal digits
    /// set to 8. The static constructor builds it once, and ToString formats every number with it.
    /// </summary>
    static readonly System.Globalization.CultureInfo MH_InvariantNumericCulture;
    /// <summary>
    /// Tick count of the epoch that native date-times count from. Native values are milliseconds,
    /// so each conversion multiplies or divides by 10,000 ticks per millisecond after subtracting
    /// or adding this count.
    /// </summary>
    static readonly long epoch_;
    /// <summary>
    /// Pattern used for a single date-time in ToString: four-digit year, month, day, 24-hour clock,
    /// seconds and three digits of milliseconds.
    /// </summary>
    static readonly string date_time_format_;

    /// <summary>
    /// Scalar getters, one per element type. Each takes the value instance as its native handle and
    /// returns the stored element directly. The signed-byte getter is declared to return char on
    /// the managed side.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern char MH_Value_getI8(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern byte MH_Value_getU8(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern System.Int16 MH_Value_getI16(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern System.UInt16 MH_Value_getU16(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getI32(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern uint MH_Value_getU32(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern long MH_Value_getI64(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern ulong MH_Value_getU64(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern float MH_Value_getFloat(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern double MH_Value_getDouble(Value nativeHandle);

    /// <summary>
    /// The price comes back as a NativePrice struct, and the Price property wraps it in a new Price
    /// on each read.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern NativePrice MH_Value_getPrice(Value nativeHandle);

    /// <summary>
    /// The returned struct's value field holds milliseconds from the epoch. The managed side turns
    /// this into ticks by multiplying by 10,000 and adding epoch_.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern NativeDateTime MH_Value_getDateTime(Value nativeHandle);

    /// <summary>
    /// Copies the text into buffer. bufferLength goes in as the buffer's capacity and is passed by
    /// ref so the native side can write a length back. The String getter treats a zero return as
    /// failure, grows the buffer to the written-back length and retries once.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr MH_Value_getString(Value nativeHandle, StringBuilder buffer, ref int bufferLength);

    /// <summary>
    /// Array access comes in groups per element type: a Size call, an At call for one index and,
    /// for most numeric types, a bulk call that fills a managed array already sized from the Size
    /// result.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getI8ArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern sbyte MH_Value_getI8ArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getI8Array(Value nativeHandle, sbyte[] data);

    /// <summary>
    /// Ex variant of the bulk signed-byte reader; only ArrI8AsU8Ex calls it.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getI8ArrayEx(Value nativeHandle, sbyte[] data);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getU8ArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern byte MH_Value_getU8ArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getU8Array(Value nativeHandle, byte[] data);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getI16ArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern Int16 MH_Value_getI16ArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getI16Array(Value nativeHandle, Int16[] data);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getU16ArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern System.UInt16 MH_Value_getU16ArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getU16Array(Value nativeHandle, System.UInt16[] data);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getI32ArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern Int32 MH_Value_getI32ArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getI32Array(Value nativeHandle, Int32[] data);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getU32ArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getU32ArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getU32Array(Value nativeHandle, UInt32[] data);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getI64ArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern Int64 MH_Value_getI64ArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getI64Array(Value nativeHandle, Int64[] data);

    /// <summary>
    /// The unsigned 64-bit readers hand elements back typed as Int64, so ArrU64 yields long values.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getU64ArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern Int64 MH_Value_getU64ArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getU64Array(Value nativeHandle, Int64[] data);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getFloatArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern float MH_Value_getFloatArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getFloatArray(Value nativeHandle, float[] data);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getDoubleArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern double MH_Value_getDoubleArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getDoubleArray(Value nativeHandle, double[] data);

    /// <summary>
    /// Price, date-time, string and enum arrays have only Size and At calls, so their getters fetch
    /// one element per index in a loop.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getPriceArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern NativePrice MH_Value_getPriceArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getDateTimeArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern NativeDateTime MH_Value_getDateTimeArrayAt(Value nativeHandle, UInt32 index);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getStringArraySize(Value nativeHandle);

    /// <summary>
    /// Same buffer contract as MH_Value_getString, applied to the element at index.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr MH_Value_getStringArrayAt(Value nativeHandle, UInt32 index, StringBuilder buffer, ref int bufferLength);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern UInt32 MH_Value_getEnumArraySize(Value nativeHandle);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_getEnumArrayAt(Value nativeHandle, UInt32 index);

    /// <summary>
    /// Factories: each one returns a status, where zero means success, and writes the new value to
    /// result and a pointer to error. The managed wrappers decide success from the status alone.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Ansi)]
    private static extern int MH_Value_createFromI8(sbyte value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromU8(byte value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromI16(System.Int16 value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromU16(System.UInt16 value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromI32(int value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromU32(uint value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromI64(long value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromU64(ulong value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromFloat(float value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromDouble(double value, out Value result, out IntPtr error);

    /// <summary>
    /// valueLength is the managed string's Length, which counts UTF-16 code units.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromString(string value, int valueLength, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromPrice(NativePrice value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromDateTime(NativeDateTime value, out Value result, out IntPtr error);

    /// <summary>
    /// Builds a value from an ArrayDelta. MH_Value_getDelta is the matching reader behind the
    /// ArrayDelta property.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromDelta(ArrayDelta value, out Value result, out IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern ArrayDelta MH_Value_getDelta(Value nativeHandle);

    /// <summary>
    /// Array factories take the array plus its element count. Every wrapper passes the array's own
    /// Length as that count.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Ansi)]
		private static extern int MH_Value_createFromArrI8(SByte[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    /// <summary>
    /// Ex variant of the signed-byte array factory; only CreateI8ArrFromU8Ex calls it.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Ansi)]
		private static extern int MH_Value_createFromArrI8Ex(SByte[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrI16(Int16[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrI32(Int32[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrI64(Int64[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrU8(Byte[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrU16(System.UInt16[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrU32(UInt32[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrU64(UInt64[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrFloat(Single[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrDouble(Double[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrPrice(NativePrice[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrDateTime(NativeDateTime[] value, Int32 valueLength, out Value result, out System.IntPtr error);

    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern int MH_Value_createFromArrString(string[] value, int valueLength, out Value result, out System.IntPtr error);

    /// <summary>
    /// Backs IsEmpty; the answer comes entirely from the native side.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern bool MH_Value_isEmpty(Value nativeHandle);

    /// <summary>
    /// Returns the new instance directly, with no status code or error pointer.
    /// </summary>
    [DllImport("QuaneRiaAPI.dll", CharSet = CharSet.Unicode)]
    private static extern Value MH_Value_createEmpty(RecordType recordType);
    
    //--------------------------------------------------------------------------
    // constructor
    //--------------------------------------------------------------------------
    internal Value()
    {
    }

    //--------------------------------------------------------------------------
    // .Net implementation
    //--------------------------------------------------------------------------
    static Value()
    {
      // Ticks count 100-nanosecond intervals, so epoch_ ends up as the epoch's tick count.
      // Subtracting it and then dividing by 10,000 gives milliseconds.
      var epochDateTime = new System.DateTime(1970, 1, 1);
      epoch_ = epochDateTime.Ticks;
      date_time_format_ = "yyyy-MM-dd HH:mm:ss.fff";

      // CultureInfo.InvariantCulture is read-only, so it has to be cloned before its NumberFormat
      // can be changed.
      System.Globalization.CultureInfo invariant_clone = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
      // Empty group separators and 8 decimal digits apply to the currency, number and percent
      // patterns used by the C, N and P format strings. With these strings, numbers print with no
      // thousands separators and with eight decimals.
      invariant_clone.NumberFormat.CurrencyGroupSeparator = "";
      invariant_clone.NumberFormat.CurrencyDecimalDigits = 8;
      invariant_clone.NumberFormat.NumberGroupSeparator = "";
      invariant_clone.NumberFormat.NumberDecimalDigits = 8;
      invariant_clone.NumberFormat.PercentGroupSeparator = "";
      invariant_clone.NumberFormat.PercentDecimalDigits = 8;

      // The static readonly field receives the fully configured clone once, before any member of
      // the class can use it.
      MH_InvariantNumericCulture = invariant_clone;
    }

    /// <summary>
    /// Every caller gets the same instance. The clone is writable, so changing its NumberFormat
    /// would change every later ToString result in this class.
    /// </summary>
    public static System.Globalization.CultureInfo InvariantNumericCulture
    {
      get
      {
        return MH_InvariantNumericCulture;
      }
    }
    
    /// <summary>
    /// Asks the native side whether this handle holds no value.
    /// </summary>
    public bool IsEmpty()
    {
      return MH_Value_isEmpty(this);
    }

    /// <summary>
    /// Unlike the Create overloads, no status is checked here; whatever instance the native call
    /// returns is handed back as it is.
    /// </summary>
    public static Value createEmpty(RecordType recordType)
    {
      return MH_Value_createEmpty(recordType);
    }

    /// <summary>
    /// Pattern shared by every factory below: call the native createFrom function, throw
    /// InvalidOperationException on any nonzero status, and otherwise return the instance written
    /// to result.
    /// </summary>
    public static Value Create(sbyte value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromI8(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(byte value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromU8(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(short value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromI16(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(ushort value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromU16(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(int value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromI32(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(uint value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromU32(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(long value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromI64(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(ulong value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromU64(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(float value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromFloat(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(double value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromDouble(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    /// <summary>
    /// value.Length is read before the native call, so a null string throws NullReferenceException
    /// without reaching the library. An empty string passes a length of zero.
    /// </summary>
    public static Value Create(string value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromString(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    /// <summary>
    /// Only the Price's NativePrice struct crosses to the native side.
    /// </summary>
    public static Value Create(Price value)
    {
      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromPrice(value.NativePrice, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    /// <summary>
    /// The Ticks are used as they are, whatever the DateTime's Kind, so the clock reading itself is
    /// what gets sent.
    /// </summary>
    public static Value Create(System.DateTime value)
    {
      NativeDateTime native_value = new NativeDateTime();
      // Example: a time one second after the epoch has 10,000,000 more ticks than epoch_, and
      // dividing gives 1000 milliseconds. Integer division truncates toward zero, so 15,000 extra
      // ticks give 1 and any sub-millisecond part is lost.
      native_value.value = (value.Ticks-epoch_) / 10000;

      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromDateTime(native_value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    /* Converts value to UTC time (DateTime.Kind=UTC) and passes it to the native API */
    public static Value CreateUTC(System.DateTime value)
    {
      NativeDateTime native_value = new NativeDateTime();
      // ToUniversalTime leaves a Utc value unchanged and treats Local and Unspecified values as
      // local times. The count sent is therefore always measured on the UTC clock.
      System.DateTime universal = value.ToUniversalTime();
      native_value.value = (universal.Ticks - epoch_) / 10000;

      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromDateTime(native_value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    /* Passes value directly to the native API */
    public static Value CreateNativeDateTime(long value)
    {
      NativeDateTime native_value = new NativeDateTime();
      // No epoch or unit conversion is applied: the long must already be milliseconds from the
      // epoch, in the form the NativeDateTime property returns.
      native_value.value = value;

      Value result;
      IntPtr error;
      if (0 != MH_Value_createFromDateTime(native_value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(ArrayDelta value)
    {
      Value result;
      IntPtr error;
      // The delta struct is handed to the native side as it is.
      if (0 != MH_Value_createFromDelta(value, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    /// <summary>
    /// value.Length is read first, so a null array throws NullReferenceException before the native
    /// call is made.
    /// </summary>
    public static Value Create(sbyte[] value)
    {
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrI8(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value CreateI8ArrFromU8(byte[] value)
    {
      // BlockCopy copies raw bytes, and both arrays have one-byte elements, so value.Length is
      // also the byte count. Each bit pattern is kept: 200 becomes -56, while 127 stays 127.
      sbyte[] svalue = new sbyte[value.Length];
      System.Buffer.BlockCopy(value, 0, svalue, 0, value.Length);
      Value result;
      System.IntPtr error;
      // The native side stores the signed copy; ArrI8AsU8 reverses the reinterpretation when
      // reading.
      if (0 != MH_Value_createFromArrI8(svalue, svalue.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    /// <summary>
    /// Copies the bytes the same way as CreateI8ArrFromU8, but builds the value through the Ex
    /// native factory.
    /// </summary>
    public static Value CreateI8ArrFromU8Ex(byte[] value)
    {
      sbyte[] svalue = new sbyte[value.Length];
      System.Buffer.BlockCopy(value, 0, svalue, 0, value.Length);
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrI8Ex(svalue, svalue.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(byte[] value)
    {
      Value result;
      System.IntPtr error;
      // Unsigned bytes go straight to the U8 factory with no copy, unlike the I8-from-U8 helpers
      // above.
      if (0 != MH_Value_createFromArrU8(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(short[] value)
    {
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrI16(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(ushort[] value)
    {
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrU16(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(int[] value)
    {
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrI32(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(uint[] value)
    {
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrU32(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(long[] value)
    {
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrI64(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(ulong[] value)
    {
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrU64(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(float[] value)
    {
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrFloat(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(double[] value)
    {
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrDouble(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(Price[] value)
    {
      // Each Price is reduced to its NativePrice struct in a new array, and then one bulk native
      // call receives that array. value.Length is the count for both.
      NativePrice[] native_value = new NativePrice[value.Length];
      for (int i = 0; i < value.Length; ++i)
      {
        native_value[i] = value[i].NativePrice;
      }

      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrPrice(native_value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(string[] value)
    {
      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrString(value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    public static Value Create(System.DateTime[] value)
    {
      // Each element goes through the same tick-to-millisecond conversion as Create(DateTime),
      // without regard to its Kind.
      NativeDateTime[] native_value = new NativeDateTime[value.Length];
      for (int i = 0; i < value.Length; ++i)
      {
        var native_value_i = new NativeDateTime();
        native_value_i.value = (value[i].Ticks-epoch_) / 10000;
        native_value[i] = native_value_i;
      }

      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrDateTime(native_value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    /* Converts values to UTC time (DateTime.Kind=UTC) and passes them to the native API */
    public static Value CreateUTC(System.DateTime[] value)
    {
      NativeDateTime[] native_value = new NativeDateTime[value.Length];
      for (int i = 0; i < value.Length; ++i)
      {
        var native_value_i = new NativeDateTime();
        // Each element is converted on its own, so an array that mixes Local and Utc values still
        // yields counts measured on one clock.
        var universal = value[i].ToUniversalTime();
        native_value_i.value = (universal.Ticks-epoch_) / 10000;
        native_value[i] = native_value_i;
      }

      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrDateTime(native_value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    /* Passes value directly to the native API */
    public static Value CreateNativeDateTime(long[] value)
    {
      // Each long is copied into a NativeDateTime as it is; the numbers must already be
      // milliseconds from the epoch.
      NativeDateTime[] native_value = new NativeDateTime[value.Length];
      for (int i = 0; i < value.Length; ++i)
      {
        var native_value_i = new NativeDateTime();
        native_value_i.value = value[i];
        native_value[i] = native_value_i;
      }

      Value result;
      System.IntPtr error;
      if (0 != MH_Value_createFromArrDateTime(native_value, value.Length, out result, out error))
      {
        throw new System.InvalidOperationException("Cannot create a value");
      }
      return result;
    }

    /// <summary>
    /// The signed byte arrives typed as char. Callers who want the signed number cast it to sbyte,
    /// as ToString does.
    /// </summary>
    public char I8
    {
      get
      {
        return MH_Value_getI8(this);
      }
    }

    public byte U8
    {
      get
      {
        return MH_Value_getU8(this);
      }
    }

    public Int16 I16
    {
      get
      {
        return MH_Value_getI16(this);
      }
    }

    public UInt16 U16
    {
      get
      {
        return MH_Value_getU16(this);
      }
    }

    public Int32 I32
    {
      get
      {
        return MH_Value_getI32(this);
      }
    }

    public UInt32 U32
    {
      get
      {
        return MH_Value_getU32(this);
      }
    }

    public Int64 I64
    {
      get
      {
        return MH_Value_getI64(this);
      }
    }

    public UInt64 U64
    {
      get
      {
        return MH_Value_getU64(this);
      }
    }

    public float Float
    {
      get
      {
        return MH_Value_getFloat(this);
      }
    }

    public double Double
    {
      get
      {
        return MH_Value_getDouble(this);
      }
    }

    public Price Price
    {
      get
      {
        // A new Price is built around the native struct on every access.
        return new Price(MH_Value_getPrice(this));
      }
    }

    /* Note: native value is UTC time (DateTime.Kind=UTC), converts during access to local time (defined by .NET framework as DateTime.Kind=Local) */
    public System.DateTime DateTime
    {
      get
      {
        // Reverse of Create: the milliseconds are multiplied by 10,000 and added to epoch_ to give
        // ticks, which are marked Utc and then shifted to the machine's time zone.
        NativeDateTime native_datetime = MH_Value_getDateTime(this);
        // Example: a stored 1000 becomes one second past the epoch in UTC before ToLocalTime runs.
        // If the sum falls outside DateTime's range, the constructor throws
        // ArgumentOutOfRangeException.
        return new System.DateTime(epoch_ + (native_datetime.value*10000), System.DateTimeKind.Utc).ToLocalTime();
      }
    }

    /* Note: native value is UTC time (DateTime.Kind=UTC) and it's returned as is */
    public System.DateTime DateTimeUTC
    {
      get
      {
        NativeDateTime native_datetime = MH_Value_getDateTime(this);
        // Same ticks as the DateTime property but without ToLocalTime. A value made by
        // Create(DateTime) therefore comes back with the same clock reading, truncated to the
        // millisecond and now marked Utc.
        return new System.DateTime(epoch_ + (native_datetime.value*10000), System.DateTimeKind.Utc);
      }
    }

    public long NativeDateTime
    {
      get
      {
        NativeDateTime native_datetime = MH_Value_getDateTime(this);
        // The raw millisecond count, suitable for passing back to CreateNativeDateTime unchanged.
        return native_datetime.value;
      }
    }

    public ArrayDelta ArrayDelta
    {
      get
      {
        // Returns the ArrayDelta struct from the native side. ToString reads the elements through
        // its Value member.
        return MH_Value_getDelta(this);
      }
    }

    public string String
    {
      get
      {
        // First attempt with room for 256 characters. bufferLength starts as the actual capacity,
        // because StringBuilder may allocate more than was asked for.
        StringBuilder buffer = new StringBuilder(256);
        int bufferLength = buffer.Capacity;
        if (MH_Value_getString(this, buffer, ref bufferLength) == System.IntPtr.Zero)
        {
          // After a failed first call, the buffer is grown to whatever length the native side
          // wrote back, and the call is repeated exactly once.
          buffer.EnsureCapacity(bufferLength);
          if (MH_Value_getString(this, buffer, ref bufferLength) == System.IntPtr.Zero)
          {
            // A second zero return ends the read with an exception, so the property never returns
            // partial text from a failed call.
            throw new System.InvalidOperationException("Unable to retrieve the string value");
          }
        }
        return buffer.ToString();
      }
    }

    public int Enum
    {
      get
      {
        // Enum values are read through the 32-bit integer getter. ToString maps the number to
        // display text through the record's enum table.
        return MH_Value_getI32(this);
      }
    }

    public Byte[] ArrI8AsU8
    {
      get
      {
        // The size is asked for first, so an empty native array returns a fresh zero-length array
        // without a bulk call.
        uint valueLength = MH_Value_getI8ArraySize(this);
        if (valueLength == 0)
        {
          return new byte[0];
        }
        else
        {
          sbyte[] svalue = new sbyte[valueLength];
          byte[] bvalue = new byte[valueLength];

          // The native side fills signed bytes, and BlockCopy then reinterprets them as unsigned,
          // so -1 is returned as 255 and -56 as 200.
          MH_Value_getI8Array(this, svalue);
          System.Buffer.BlockCopy(svalue, 0, bvalue, 0, bvalue.Length);
          return bvalue;
        }
      }
    }

    public Byte[] ArrI8AsU8Ex
    {
      get
      {
        uint valueLength = MH_Value_getI8ArraySize(this);
        if (valueLength == 0)
        {
          return new byte[0];
        }
        else
        {
          sbyte[] svalue = new sbyte[valueLength];
          byte[] bvalue = new byte[valueLength];

          // Same copy as ArrI8AsU8, but filled through the Ex bulk reader.
          MH_Value_getI8ArrayEx(this, svalue);
          System.Buffer.BlockCopy(svalue, 0, bvalue, 0, bvalue.Length);
          return bvalue;
        }
      }
    }

    public SByte[] ArrI8
    {
      get
      {
        uint valueLength = MH_Value_getI8ArraySize(this);
        if (valueLength == 0)
        {
          return new sbyte[0];
        }
        else
        {
          sbyte[] value = new sbyte[valueLength];
          // The bulk call writes straight into this array, which was sized from the count the
          // native side reported.
          MH_Value_getI8Array(this, value);
          return value;
        }
      }
    }

    public Byte[] ArrU8
    {
      get
      {
        uint valueLength = MH_Value_getU8ArraySize(this);
        if (valueLength == 0)
        {
          return new byte[0];
        }
        else
        {
          byte[] value = new byte[valueLength];
          MH_Value_getU8Array(this, value);
          return value;
        }
      }
    }

    public Int16[] ArrI16
    {
      get
      {
        uint valueLength = MH_Value_getI16ArraySize(this);
        if (valueLength == 0)
        {
          return new Int16[0];
        }
        else
        {
          Int16[] value = new Int16[valueLength];
          MH_Value_getI16Array(this, value);
          return value;
        }
      }
    }

    public System.UInt16[] ArrU16
    {
      get
      {
        uint valueLength = MH_Value_getU16ArraySize(this);
        if (valueLength == 0)
        {
          return new System.UInt16[0];
        }
        else
        {
          System.UInt16[] value = new System.UInt16[valueLength];
          MH_Value_getU16Array(this, value);
          return value;
        }
      }
    }

    public Int32[] ArrI32
    {
      get
      {
        uint valueLength = MH_Value_getI32ArraySize(this);
        if (valueLength == 0)
        {
          return new Int32[0];
        }
        else
        {
          Int32[] value = new Int32[valueLength];
          MH_Value_getI32Array(this, value);
          return value;
        }
      }
    }

    public UInt32[] ArrU32
    {
      get
      {
        uint valueLength = MH_Value_getU32ArraySize(this);
        if (valueLength == 0)
        {
          return new uint[0];
        }
        else
        {
          uint[] value = new uint[valueLength];
          MH_Value_getU32Array(this, value);
          return value;
        }
      }
    }

    public Int64[] ArrI64
    {
      get
      {
        uint valueLength = MH_Value_getI64ArraySize(this);
        if (valueLength == 0)
        {
          return new Int64[0];
        }
        else
        {
          Int64[] value = new Int64[valueLength];
          MH_Value_getI64Array(this, value);
          return value;
        }
      }
    }

    public Int64[] ArrU64
    {
      get
      {
        uint valueLength = MH_Value_getU64ArraySize(this);
        if (valueLength == 0)
        {
          return new Int64[0];
        }
        else
        {
          Int64[] value = new Int64[valueLength];
          // Elements arrive as Int64, so an unsigned value above long.MaxValue shows up negative
          // here. ToString casts each one back to ulong before printing it.
          MH_Value_getU64Array(this, value);
          return value;
        }
      }
    }

    public float[] ArrFloat
    {
      get
      {
        uint valueLength = MH_Value_getFloatArraySize(this);
        if (valueLength == 0)
        {
          return new float[0];
        }
        else
        {
          float[] value = new float[valueLength];
          MH_Value_getFloatArray(this, value);
          return value;
        }
      }
    }

    public double[] ArrDouble
    {
      get
      {
        uint valueLength = MH_Value_getDoubleArraySize(this);
        if (valueLength == 0)
        {
          return new double[0];
        }
        else
        {
          double[] value = new double[valueLength];
          MH_Value_getDoubleArray(this, value);
          return value;
        }
      }
    }

    public Price[] ArrPrice
    {
      get
      {
        uint valueLength = MH_Value_getPriceArraySize(this);
        if (valueLength == 0)
        {
          return new Price[0];
        }
        else
        {
          // Price has no bulk reader, so each element is fetched by index and wrapped in a new
          // Price.
          Price[] value = new Price[valueLength];
          for (uint i = 0; i < valueLength; ++i)
          {
            value[i] = new Price(MH_Value_getPriceArrayAt(this, i));
          }
          return value;
        }
      }
    }

    /* Note: native value is UTC time (DateTime.Kind=UTC), converts during access to local time (defined by .NET framework as DateTime.Kind=Local) */
    public System.DateTime[] ArrDateTime
    {
      get
      {
        uint valueLength = MH_Value_getDateTimeArraySize(this);
        if (valueLength == 0)
        {
          return new System.DateTime[0];
        }
        else
        {
          System.DateTime[] value = new System.DateTime[valueLength];
          for (uint i = 0; i < valueLength; ++i)
          {
            NativeDateTime native_datetime = MH_Value_getDateTimeArrayAt(this, i);
            // Same conversion as the DateTime property, applied to each element: milliseconds
            // times 10,000 plus epoch_, marked Utc, then converted to local time.
            value[i] = new System.DateTime(epoch_ + (native_datetime.value*10000), System.DateTimeKind.Utc).ToLocalTime();
          }
          return value;
        }
      }
    }

    /* Note: native value is UTC time (DateTime.Kind=UTC) and it's returned as is */
    public System.DateTime[] ArrDateTimeUTC
    {
      get
      {
        uint valueLength = MH_Value_getDateTimeArraySize(this);
        if (valueLength == 0)
        {
          return new System.DateTime[0];
        }
        else
        {
          System.DateTime[] value = new System.DateTime[valueLength];
          for (uint i = 0; i < valueLength; ++i)
          {
            NativeDateTime native_datetime = MH_Value_getDateTimeArrayAt(this, i);
            // Same ticks as ArrDateTime but left in UTC, which mirrors the DateTimeUTC property.
            value[i] = new System.DateTime(epoch_ + (native_datetime.value*10000), System.DateTimeKind.Utc);
          }
          return value;
        }
      }
    }

    public long[] ArrNativeDateTime
    {
      get
      {
        uint valueLength = MH_Value_getDateTimeArraySize(this);
        if (valueLength == 0)
        {
          return new System.Int64[0];
        }
        else
        {
          long[] value = new long[valueLength];
          for (uint i = 0; i < valueLength; ++i)
          {
            NativeDateTime native_datetime = MH_Value_getDateTimeArrayAt(this, i);
            // Raw millisecond counts, with no epoch offset or time-zone shift applied.
            value[i] = native_datetime.value;
          }
          return value;
        }
      }
    }

    public string[] ArrString
    {
      get
      {
        uint valueLength = MH_Value_getStringArraySize(this);
        if (valueLength == 0)
        {
          return new string[0];
        }
        else
        {
          string[] value = new string[valueLength];
          for (uint i = 0; i < valueLength; ++i)
          {
            // Each element gets its own 256-character buffer and the same retry-once pattern as
            // the String getter. If any element fails twice, the whole read throws, and no partial
            // array is returned.
            StringBuilder buffer = new StringBuilder(256);
            int bufferLength = buffer.Capacity;
            if (MH_Value_getStringArrayAt(this, i, buffer, ref bufferLength) == System.IntPtr.Zero)
            {
              buffer.EnsureCapacity(bufferLength);
              if (MH_Value_getStringArrayAt(this, i, buffer, ref bufferLength) == System.IntPtr.Zero)
              {
                throw new System.InvalidOperationException("Unable to retrieve the string value");
              }
            }
            value[i] = buffer.ToString();
          }          
          return value;
        }
      }
    }

    public int[] ArrEnum
    {
      get
      {
        uint valueLength = MH_Value_getEnumArraySize(this);
        if (valueLength == 0)
        {
          return new System.Int32[0];
        }
        else
        {
          int[] value = new int[valueLength];
          for (uint i = 0; i < valueLength; ++i)
          {
            // Enums are read one index at a time as plain ints; any mapping to names happens in
            // ToString.
            value[i] = MH_Value_getEnumArrayAt(this, i);
          }
          return value;
        }
      }
    }

    /// <summary>
    /// The reader is chosen from the record's type, not from the value, so the caller must pass the
    /// RecordValue this value belongs to. A type outside the listed cases throws
    /// InvalidOperationException.
    /// </summary>
    public string ToString(RecordValue rv)
    {
      // A single value renders on its own. An array delta renders as a bracketed list read from
      // the delta's own Value.
      if (!rv.IsArrayDelta)
      {
        Record record = rv.Record;
        RecordType type = record.Type;
        switch (type)
        {
          case RecordType.I8:
            // The I8 property hands the signed byte over as a char; it is shown as its number.
            return ((sbyte)this.I8).ToString(InvariantNumericCulture);
          case RecordType.I16:
            return this.I16.ToString(InvariantNumericCulture);
          case RecordType.I32:
            return this.I32.ToString(InvariantNumericCulture);
          case RecordType.I64:
            return this.I64.ToString(InvariantNumericCulture);
          case RecordType.Float:
            // Float and Double use the default general format with the invariant culture's decimal
            // point; for example, 1.5 prints as 1.5 whatever the machine's culture.
            return this.Float.ToString(InvariantNumericCulture);
          case RecordType.Double:
            return this.Double.ToString(InvariantNumericCulture);
          case RecordType.String:
            // Text is returned as the native side provides it, with no quoting.
            return this.String;
          case RecordType.U8:
            return this.U8.ToString(InvariantNumericCulture);
          case RecordType.U16:
            return this.U16.ToString(InvariantNumericCulture);
          case RecordType.U32:
            return this.U32.ToString(InvariantNumericCulture);
          case RecordType.U64:
            return this.U64.ToString(InvariantNumericCulture);
          case RecordType.Price:
            // Price supplies its own text form, so it does not use the shared numeric culture.
            return this.Price.ToString();
          case RecordType.DateTime:
            {
              // The DateTime getter has already shifted the value to local time, and the fixed
              // pattern then prints year, month, day, time and milliseconds.
              var dt = this.DateTime;
              return dt.ToString(date_time_format_);
            }
          case RecordType.Enum:
            // The record's enum table turns the stored number into its display text.
            return record.EnumTable.GetDisplayByValue(this.Enum);
          default:
            throw new System.InvalidOperationException();
        }
      }
      else
      {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // The opening bracket is written first. Because of it, sb.Length > 1 means an item has
        // already been written, and the first item gets no leading comma.
        sb.Append('[');

        Record record = rv.Record;
        RecordType type = record.Type;
        switch (type)
        {
          case RecordType.I8:
            // foreach evaluates this.ArrayDelta.Value.ArrI8 only once, so the native size and bulk
            // calls run once per rendering, not once per item.
            foreach (var item in this.ArrayDelta.Value.ArrI8)
            {
              // The signed byte is formatted as its number, as the other types are.
              var tmp = item;
              if (sb.Length > 1)
                sb.Append(',');
              sb.Append(tmp.ToString(InvariantNumericCulture));
              // Length cap: once the text passes 1000 characters, "..." is added and the loop
              // stops, and the item that crossed the limit stays whole. Example: at 998
              // characters, appending ",12345" reaches 1004, so "..." follows and no further items
              // are read.
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.I16:
            foreach (var item in this.ArrayDelta.Value.ArrI16)
            {
              if (sb.Length > 1)
                sb.Append(',');
              sb.Append(item.ToString(InvariantNumericCulture));
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.I32:
            foreach (var item in this.ArrayDelta.Value.ArrI32)
            {
              if (sb.Length > 1)
                sb.Append(',');
              sb.Append(item.ToString(InvariantNumericCulture));
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.I64:
            foreach (var item in this.ArrayDelta.Value.ArrI64)
            {
              if (sb.Length > 1)
                sb.Append(',');
              sb.Append(item.ToString(InvariantNumericCulture));
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.Float:
            foreach (float item in this.ArrayDelta.Value.ArrFloat)
            {
              float tmp = (float)item;
              if (sb.Length > 1)
                sb.Append(',');
              // Each float is printed with the invariant culture, so commas appear only as
              // separators and never as decimal marks.
              sb.Append(tmp.ToString(InvariantNumericCulture));
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.Double:
            foreach (double item in this.ArrayDelta.Value.ArrDouble)
            {
              double tmp = (double)item;
              if (sb.Length > 1)
                sb.Append(',');
              sb.Append(tmp.ToString(InvariantNumericCulture));
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.String:
            foreach (var item in this.ArrayDelta.Value.ArrString)
            {
              if (sb.Length > 1)
                sb.Append(',');
              // Strings are appended as they are, with no quotes or escaping around them.
              sb.Append(item);
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.U8:
            foreach (var item in this.ArrayDelta.Value.ArrU8)
            {
              if (sb.Length > 1)
                sb.Append(',');
              // Each unsigned byte prints as its number from 0 to 255.
              sb.Append(item.ToString(InvariantNumericCulture));
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.U16:
            foreach (var item in this.ArrayDelta.Value.ArrU16)
            {
              if (sb.Length > 1)
                sb.Append(',');
              sb.Append(item.ToString(InvariantNumericCulture));
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.U32:
            foreach (var item in this.ArrayDelta.Value.ArrU32)
            {
              if (sb.Length > 1)
                sb.Append(',');
              sb.Append(item.ToString(InvariantNumericCulture));
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.U64:
            foreach (var item in this.ArrayDelta.Value.ArrU64)
            {
              // Reinterprets the Int64 element as unsigned; in the default unchecked context, -1
              // becomes 18446744073709551615.
              ulong tmp = (ulong)item;
              if (sb.Length > 1)
                sb.Append(',');
              sb.Append(tmp.ToString(InvariantNumericCulture));
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.Price:
            foreach (var item in this.ArrayDelta.Value.ArrPrice)
            {
              if (sb.Length > 1)
                sb.Append(',');
              // Append(object) writes each Price through its ToString.
              sb.Append(item);
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.DateTime:
            foreach (var item in this.ArrayDelta.Value.ArrDateTime)
            {
              if (sb.Length > 1)
                sb.Append(',');
              // Entries go through Append(object), so each uses DateTime.ToString() with the
              // current culture rather than date_time_format_. They are already in local time, as
              // ArrDateTime returns them.
              sb.Append(item);
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          case RecordType.Enum:
            foreach (var item in this.ArrayDelta.Value.ArrEnum)
            {
              if (sb.Length > 1)
                sb.Append(',');
              // Each enum number is mapped through the same record's enum table as in the
              // single-value case.
              sb.Append(record.EnumTable.GetDisplayByValue(item));
              if (sb.Length > 1000)
                { sb.Append("..."); break; }
            }
            break;
          default:
            // Delta types with no case here throw, just as in the single-value branch.
            throw new System.InvalidOperationException();
        }
        
        // The closing bracket is always added, after any "...", so an empty delta renders as [].
        sb.Append(']');
        return sb.ToString();
      }
    }
	}
}
