/*
 * Writes arbitrary objects as JSON-like text straight onto a FileStream, byte by byte, without
 * building an intermediate string. writeObjectToStream picks a branch from the runtime kind of
 * value: enums become their name, arrays and lists go through the array writers, and dictionaries
 * and other objects go through the object writers. Each element or field value is routed back to
 * writeObjectToStream or to writePrimitiveToStream, depending on its TypeCode. Numbers, dates and
 * floats are formatted by BufferUtils into the caller's scratch buffer, which is reused from
 * offset 0 for every value, so one buffer must not serve two writers at once. Reflected public
 * fields are cached per type in publicFieldsMap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using com.telbeno.common.utils;

namespace com.telbeno.common.log
{
    public class LogUtils
    {
		/// <summary>
		/// Written for null array and list elements, while a null root value passed to
		/// writeObjectToStream is written as the upper-case text NULL instead.
		/// </summary>
		public static readonly byte[] NULL = Encoding.ASCII.GetBytes("null");
        private static readonly byte[] TRUE = Encoding.ASCII.GetBytes("true");
        private static readonly byte[] FALSE = Encoding.ASCII.GetBytes("false");

        /// <summary>
        /// Single ASCII bytes for the JSON delimiters, each written with one WriteByte call.
        /// </summary>
        public const byte OBJ_START = (byte) '{';
        public const byte OBJ_END = (byte) '}';
        public const byte ARRAY_START = (byte) '[';
        public const byte ARRAY_END = (byte) ']';

		/// <summary>
		/// Public instance fields per runtime type, filled lazily by jsonObjectToStream so
		/// reflection runs only on the first write of each type.
		/// </summary>
		public static Dictionary<Type, FieldInfo[]> publicFieldsMap = new Dictionary<Type, FieldInfo[]>();

		public static void writeObjectToStream(byte[] buffer, FileStream stream, object obj)
        {
            if (obj == null)
            {
                stringToStream(stream, "NULL", int.MaxValue);
            }
            else if(obj is Enum)
            {   
                // Enum values print as their declared name; a value with no member of its own,
                // such as a combination of flags, falls back to its integer text.
                var type = obj.GetType();
                var name = Enum.GetName(type, obj);
                if(name == null)
                    name = ((int)obj).ToString();
                stringToStream(stream, name, int.MaxValue);
            }
            else if(obj is Array)
            {
                // Arrays are tested before IList because every array also implements IList.
                jsonArrayToStream(buffer, stream, obj);
            }
            else if(obj is IList)
            {
                jsonListToStream(buffer, stream, obj);
            }
            else if (obj is IDictionary)
            {
                jsonDictionaryToStream(buffer, stream, obj);
            }
            else
            {
                // Within this class, values only reach here with TypeCode.Object, because the
                // array, list and field writers send primitives to writePrimitiveToStream first.
                jsonObjectToStream(buffer, stream, obj);
            }
        }

        public static void jsonObjectToStream(byte[] buffer, FileStream stream, object obj)
		{
			stream.WriteByte(OBJ_START); // {

			Type t = obj.GetType();
			// The first write of a type reflects its public instance fields and stores them, and
			// later writes reuse that array; properties are never written.
			if (!publicFieldsMap.TryGetValue(t, out var fields))
			{
				fields = obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
				publicFieldsMap.Add(t, fields);
			}

			// wroteOne puts a comma before every written field except the first. Null fields are
			// skipped entirely, so fields a=true, b=null, c="x" give {"a":true,"c":"x"}, in the
			// order GetFields returned them.
			bool wroteOne = false;
			for (int i = 0; i < fields.Length; i++)
			{
				FieldInfo fi = fields[i];
				object fieldvalue = fi.GetValue(obj);
				if (fieldvalue == null)
				{
					continue;
                }
				if (wroteOne) 
					stream.WriteByte((byte) ',');
				wroteOne = true;

				writeJsonField(buffer, stream, fi.Name, fieldvalue);
            }

            stream.WriteByte(OBJ_END); // }
        }

        /// <summary>
        /// Classes, structs, arrays and collections report TypeCode.Object, which is how callers
        /// choose between the object and primitive writers. Enums report their underlying integer
        /// code, so enums nested in arrays, lists or fields are written as numbers, not names.
        /// </summary>
        public static TypeCode getTypeCode(object obj)
        {
            return Type.GetTypeCode(obj.GetType());
        }

        private static void jsonArrayToStream(byte[] buffer, FileStream stream, object obj)
        {
            Array array = (Array) obj;

            stream.WriteByte(ARRAY_START); // [
            for (int i = 0; i < array.Length; i++)
            {
                object val = array.GetValue(i);
                // Unlike objects and dictionaries, null elements are kept as null so element
                // positions stay intact.
                if (val == null)
                {
                    stream.Write(NULL, 0, NULL.Length);
                }
                else
                {
                    TypeCode typecode = getTypeCode(val);
                    if (typecode == TypeCode.Object)
                        writeObjectToStream(buffer, stream, val);
                    else
                        writePrimitiveToStream(typecode, buffer, stream, val);
                }
                // A comma follows every element but the last, so three elements give [a,b,c] and
                // an empty array gives [].
                if (i < array.Length - 1)
                    stream.WriteByte((byte) ',');
            }
            stream.WriteByte(ARRAY_END); // ]
        }

        private static void jsonListToStream(byte[] buffer, FileStream stream, object obj)
        {
            // Same output shape as jsonArrayToStream, but it indexes through IList, which covers
            // List<T> and other non-array lists.
            IList array = (IList) obj;

            stream.WriteByte(ARRAY_START); // [
            for (int i = 0; i < array.Count; i++)
            {
                object val = array[i];
                if (val == null)
                {
                    stream.Write(NULL, 0, NULL.Length);
				}
                else
                {
                    TypeCode typecode = getTypeCode(val);
                    if (typecode == TypeCode.Object)
                        writeObjectToStream(buffer, stream, val);
                    else
                        writePrimitiveToStream(typecode, buffer, stream, val);
                }

                if (i < array.Count - 1)
                    stream.WriteByte((byte) ',');
            }
            stream.WriteByte(ARRAY_END); // ]
        }
        
        private static void jsonDictionaryToStream(byte[] buffer, FileStream stream, object obj)
        {
            // Entries with a null value are left out. Each key goes through writeJsonField, so it
            // needs a primitive TypeCode, and a key of TypeCode.Object makes
            // writePrimitiveToStream throw.
            IDictionary dict = (IDictionary) obj;
            stream.WriteByte(OBJ_START); // {
            IDictionaryEnumerator enumerator = dict.GetEnumerator();
            bool wroteOne = false;
            while (enumerator.MoveNext())
            {
                object entryKey = enumerator.Key;
                object value = enumerator.Value;
                if (value == null)
                    continue;
                if (wroteOne)
                    stream.WriteByte((byte) ',');
                wroteOne = true;

                writeJsonField(buffer, stream, entryKey, value);
            }
            stream.WriteByte(OBJ_END); // }
        }

        public static void writeJsonField(byte[] buffer, FileStream stream, object key, object value)
        {
            // The key is formatted by its own TypeCode and always quoted, so a numeric dictionary
            // key still appears inside quotes.
            stream.WriteByte((byte) '\"'); // key MUST be inside ""
            writePrimitiveToStream(getTypeCode(key), buffer, stream, key);
            stream.WriteByte((byte) '\"');

            stream.WriteByte((byte) ':');

            TypeCode typecode = getTypeCode(value);
            // Only strings and DateTime values get quotes, while numbers and booleans stay bare.
            if (typecode == TypeCode.String || typecode == TypeCode.DateTime)
                stream.WriteByte((byte) '\"'); // value MUST be inside "" for strings and datetime

            if (typecode == TypeCode.Object)
            {
				// A Type value has TypeCode.Object, so it is written as its full name instead of
				// by reflecting over its fields, and that name gets no quotes.
				if (value is Type type)
					stringToStream(stream, type.FullName, int.MaxValue);
				else
					writeObjectToStream(buffer, stream, value);
            }
            else
            {
                writePrimitiveToStream(typecode, buffer, stream, value);
            }
            
            if (typecode == TypeCode.String || typecode == TypeCode.DateTime)
                stream.WriteByte((byte) '\"');
        }
        
        public static void writePrimitiveToStream(TypeCode typecode, byte[] buffer, FileStream stream, object obj)
        {
            // size stays 0 for Boolean and String, which write straight to the stream, and for any
            // TypeCode not listed, so the final buffer write is skipped for them.
            int size = 0;
            switch (typecode)
            {
                case TypeCode.Boolean:
                    var val = (bool) obj;
                    stream.Write(val ? TRUE : FALSE, 0, val ? TRUE.Length : FALSE.Length);
                    break;
                case TypeCode.String:
                    var str = (string) obj;
                    stringToStream(stream, str);
                    break;
                case TypeCode.Int16: // short
                    size = BufferUtils.numberToBuffer((short) obj, buffer, 0);
                    break;
                case TypeCode.Int32: // int
                    size = BufferUtils.numberToBuffer((int) obj, buffer, 0);
                    break;
                case TypeCode.Int64: // long
                    size = BufferUtils.numberToBuffer((long) obj, buffer, 0);
                    break;
                case TypeCode.UInt16: // ushort
                    size = BufferUtils.numberToBuffer((ushort) obj, buffer, 0);
                    break;
                case TypeCode.UInt32: // uint
                    size = BufferUtils.numberToBuffer((uint) obj, buffer, 0);
                    break;
                case TypeCode.UInt64: // ulong
                    size = BufferUtils.numberToBuffer((ulong) obj, buffer, 0);
                    break;
                case TypeCode.SByte:
                case TypeCode.Byte:
                    // SByte and Byte are widened to int so the int formatter handles them.
                    size = BufferUtils.numberToBuffer(Convert.ToInt32(obj), buffer, 0);
                    break;
                case TypeCode.Double:
                case TypeCode.Decimal:
                    // Decimal is converted to double first, so it is formatted with double
                    // precision.
                    size = BufferUtils.doubleToBuffer(Convert.ToDouble(obj), buffer, 4, 0);
                    break;
                case TypeCode.Single: // float
                    size = BufferUtils.floatToBuffer((float) obj, buffer, 2, 0);
                    break;
                case TypeCode.DateTime:
                    size = BufferUtils.datetimeToBuffer((DateTime) obj, buffer);
                    break;
                case TypeCode.Object:
                    // Composite values must come through writeObjectToStream, so this case throws
                    // instead of writing them.
                    throw new Exception("objects should not be treated here");
            }
            
            // Only the first size bytes of the shared buffer belong to this value, and the rest
            // may hold an earlier value.
            if (size != 0)
                stream.Write(buffer, 0, size);
        }
        
        /// <summary>
        /// Writes the string's UTF-8 bytes and stops at the first zero byte. When fixedSize is given,
        /// output is cut to that many bytes and padded with spaces up to it.
        /// </summary>
        public static void stringToStream(FileStream stream, string stringvalue, int fixedSize = Int32.MaxValue)
        {
            // strings are truncated on buffersize
            // any unused space is filled with ' '
			if (stringvalue == null)
				stringvalue = "NULL";
			
            // The length is counted in UTF-8 bytes, not characters: "héllo" is 6 bytes because é
            // takes 2.
            byte[] bytes = UTF8Encoding.UTF8.GetBytes(stringvalue);
            int length = bytes.Length;
            // Pinned so the encoded bytes cannot move while they are read through the raw pointer.
            // The handle is released in finally even if a write throws.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            IntPtr ptr = handle.AddrOfPinnedObject();
            // The cut is by bytes, so with fixedSize 4 the 6 bytes of "héllo" are reduced to 4.
            length = length > fixedSize ? fixedSize : length;

            try 
            {
                for (int i = 0; i < length; i++)
                {
                    // Reads one byte at the current pointer, and a zero byte ends the write early,
                    // so a string holding '\0' is cut there.
                    byte val = Marshal.ReadByte(ptr, 0);
                    if (val == 0)
                    {
                        break;
                    }
                    stream.WriteByte(val);
                    // The buffer holds UTF-8 bytes, so the pointer steps by 1.
                    ptr = IntPtr.Add(ptr, 1);
                }
            }
            finally
            {
                handle.Free();
            }

            // fill rest of buffer if any was left over.
            if(fixedSize != Int32.MaxValue)
            {
                // Pads with spaces up to fixedSize, so "héllo" with fixedSize 8 writes 6 bytes and
                // then 2 spaces. With the default size no padding is written.
                for (int j = 0; j < fixedSize - length; j++)
                    stream.WriteByte((byte) ' ');
            }
        }
    }
}
