/*
 * Encode walks a value recursively through Write, putting one tag byte before each payload in a
 * UTF-8 BinaryWriter, and Decode rebuilds it with Read, which mirrors Write tag by tag. Decoding
 * is strict: an unknown tag, a bad count, a null table key, an unknown object type or leftover
 * bytes all throw FormatException, which Prefs.ReadFile catches. A round trip does not keep every
 * CLR type. Narrow integers and enums come back as int, unsigned types as long, decimal as double,
 * any dictionary as Hashtable and any other collection as ArrayList.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;

namespace InternalMessages
{
    // The binary form of the saved state (the local prefs files and, LZF-compressed and base64'd,
    // the state the server save carries). Each value is a type tag followed by its payload;
    // tables keep their key types (the state has int-keyed tables) and lists keep their order.
    public class BinMsg
    {
        /// <summary>
        /// These tag values are written into stored files, so files written earlier only decode
        /// while the numbers stay the same.
        /// </summary>
        private const byte TNull = 0, TFalse = 1, TTrue = 2, TInt = 3, TLong = 4, TFloat = 5, TDouble = 6,
            TString = 7, TTable = 8, TList = 9, TBytes = 10, TDate = 11, TObject = 12;

        public static byte[] Encode(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                Write(writer, value);
                writer.Flush();
                // Encode(5) gives 03 05 00 00 00, the tag followed by the little-endian int;
                // Encode("ab") gives 07 02 61 62, BinaryWriter's length-prefixed UTF-8 string.
                return stream.ToArray();
            }
        }

        public static object Decode(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                object value = Read(reader);
                // The message must fill the whole buffer; extra bytes mean the data is not a
                // single BinMsg value.
                if (reader.BaseStream.Position != reader.BaseStream.Length)
                    throw new FormatException("BinMsg: trailing bytes after the message");
                return value;
            }
        }

        private static void Write(BinaryWriter w, object value)
        {
            // Case order matters: bool and int come before the wider cases, and byte[] and
            // IDictionary come before ICollection, because byte arrays and Hashtables are also
            // ICollection.
            switch (value)
            {
                case null: w.Write(TNull); return;
                case bool b: w.Write(b ? TTrue : TFalse); return;
                case int i: w.Write(TInt); w.Write(i); return;
                case long l: w.Write(TLong); w.Write(l); return;
                case float f: w.Write(TFloat); w.Write(f); return;
                case double d: w.Write(TDouble); w.Write(d); return;
                case string s: w.Write(TString); w.Write(s); return;
                case byte[] bytes: w.Write(TBytes); w.Write(bytes.Length); w.Write(bytes); return;
                case DateTime date: w.Write(TDate); w.Write(date.ToBinary()); return;
                // Stored as the Int32 value, so it reads back as a plain int, not the enum type.
                case Enum e: w.Write(TInt); w.Write(Convert.ToInt32(e)); return;
                case short or ushort or byte or sbyte or char: w.Write(TInt); w.Write(Convert.ToInt32(value)); return;
                // A ulong above long.MaxValue makes Convert.ToInt64 throw OverflowException.
                case uint or ulong: w.Write(TLong); w.Write(Convert.ToInt64(value)); return;
                case decimal m: w.Write(TDouble); w.Write((double)m); return;
                case IDictionary table:
                    w.Write(TTable);
                    w.Write(table.Count);
                    // Keys carry their own tags, so an int key 3 reads back as int 3, not "3".
                    foreach (DictionaryEntry entry in table)
                    {
                        Write(w, entry.Key);
                        Write(w, entry.Value);
                    }
                    return;
                case ICollection list:
                    w.Write(TList);
                    w.Write(list.Count);
                    foreach (object item in list)
                        Write(w, item);
                    return;
                default:
                    // A plain data object (such as the IAPUserData kept in the state) by its type
                    // name and public fields, so it reads back as the same type.
                    if (value.GetType().GetConstructor(Type.EmptyTypes) == null)
                        throw new NotSupportedException("BinMsg cannot encode a " + value.GetType().FullName);
                    // Only public instance fields are written; properties and private fields do
                    // not survive a round trip.
                    FieldInfo[] fields = value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
                    w.Write(TObject);
                    // Read looks this name up only in this class's own assembly.
                    w.Write(value.GetType().FullName);
                    w.Write(fields.Length);
                    foreach (FieldInfo field in fields)
                    {
                        w.Write(field.Name);
                        Write(w, field.GetValue(value));
                    }
                    return;
            }
        }

        private static object Read(BinaryReader r)
        {
            byte tag = r.ReadByte();
            switch (tag)
            {
                case TNull: return null;
                case TFalse: return false;
                case TTrue: return true;
                case TInt: return r.ReadInt32();
                case TLong: return r.ReadInt64();
                case TFloat: return r.ReadSingle();
                case TDouble: return r.ReadDouble();
                case TString: return r.ReadString();
                // Count limits the length to the bytes that remain, so a corrupt length cannot
                // force a huge allocation.
                case TBytes: return r.ReadBytes(Count(r));
                // ToBinary keeps the DateTime Kind, so local and UTC times read back as written.
                case TDate: return DateTime.FromBinary(r.ReadInt64());
                case TTable:
                {
                    int count = Count(r);
                    Hashtable table = new Hashtable(count);
                    for (int i = 0; i < count; i++)
                    {
                        object key = Read(r);
                        // Hashtable rejects null keys, so a null key is reported as a format error
                        // first.
                        if (key == null)
                            throw new FormatException("BinMsg: null table key");
                        // A repeated key keeps its last value.
                        table[key] = Read(r);
                    }
                    return table;
                }
                case TList:
                {
                    int count = Count(r);
                    ArrayList list = new ArrayList(count);
                    for (int i = 0; i < count; i++)
                        list.Add(Read(r));
                    return list;
                }
                case TObject:
                {
                    string typeName = r.ReadString();
                    Type type = typeof(BinMsg).Assembly.GetType(typeName);
                    if (type == null)
                        throw new FormatException("BinMsg: unknown object type " + typeName);
                    // Needs a public parameterless constructor, which Write checked before
                    // encoding.
                    object obj = Activator.CreateInstance(type);
                    int count = Count(r);
                    for (int i = 0; i < count; i++)
                    {
                        // A field that no longer exists is skipped, but its value is still read,
                        // so the stream stays aligned.
                        FieldInfo field = type.GetField(r.ReadString(), BindingFlags.Instance | BindingFlags.Public);
                        object fieldValue = Read(r);
                        // A value of another type is converted; for example, a short field written
                        // as TInt reads back as int and is converted to short.
                        if (field != null)
                            field.SetValue(obj, fieldValue == null || field.FieldType.IsInstanceOfType(fieldValue)
                                ? fieldValue : Convert.ChangeType(fieldValue, field.FieldType));
                    }
                    return obj;
                }
                default:
                    throw new FormatException("BinMsg: unknown type tag " + tag);
            }
        }

        /// <summary>
        /// Every element takes at least one byte, so a negative count or one above the remaining
        /// bytes cannot be valid.
        /// </summary>
        private static int Count(BinaryReader r)
        {
            int count = r.ReadInt32();
            if (count < 0 || count > r.BaseStream.Length - r.BaseStream.Position)
                throw new FormatException("BinMsg: bad element count " + count);
            return count;
        }
    }
}

// The server controllers and the map call it by its simple name.
public class BinMsg : InternalMessages.BinMsg
{
}
