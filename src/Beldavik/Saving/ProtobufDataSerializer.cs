/*
 * Turns SaveState and DataStorage objects into protobuf bytes and back, and writes and reads a
 * length-prefixed binary header for each save, all as protected overrides of DataSerializer. Every
 * protobuf call goes through one static RuntimeTypeModel. That model is taught Unity's vector,
 * quaternion and colour structs, and it swaps DataStorage for a private contract. On saving, the
 * contract pulls the storage's private dictionary by reflection and turns each value into an entry
 * tagged with its kind. On loading, it builds a fresh DataStorage through Set. A value of a type
 * the entries cannot hold is dropped with a warning instead of failing the whole save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// The game's save format. A save file holds the ID "BSAV", the format version, a header
    /// (its length, then title, unique ID, timestamp, type and game version) and the SaveState as
    /// protobuf. DataStorage values are written one entry per key, typed by their kind.
    /// </summary>
    public class ProtobufDataSerializer : DataSerializer
    {
        #region Variables

        /// <summary>
        /// The same array instance is handed out by FormatID on every call, so no caller may change
        /// its contents.
        /// </summary>
        private static readonly byte[] m_formatID = Encoding.ASCII.GetBytes("BSAV");
        private const byte k_formatVersion = 1;

        /// <summary>
        /// Built once, when the class is initialized, and shared by every instance and every
        /// Serialize and Deserialize call.
        /// </summary>
        private static readonly RuntimeTypeModel m_model = CreateModel();

        #endregion

        #region DataSerializer Implementation

        protected override byte[] FormatID
        {
            get { return m_formatID; }
        }

        protected override byte FormatVersion
        {
            get { return k_formatVersion; }
        }

        protected override void Serialize(Stream stream, SaveState saveState)
        {
            m_model.Serialize(stream, saveState);
        }

        protected override void Serialize(Stream stream, DataStorage saveData)
        {
            // The cast runs DataStorageContract's implicit operator, so what reaches the bytes is
            // the list of entries and not DataStorage itself.
            m_model.Serialize(stream, (DataStorageContract)saveData);
        }

        protected override void Deserialize(Stream stream, out SaveState saveState)
        {
            // A null existing instance makes protobuf-net create a new SaveState instead of
            // merging into one.
            saveState = (SaveState)m_model.Deserialize(stream, null, typeof(SaveState));
        }

        protected override void Deserialize(Stream stream, out DataStorage saveData)
        {
            // The result is read as a contract; assigning it to a DataStorage then runs the
            // implicit operator that rebuilds the storage through Set.
            saveData = (DataStorageContract)m_model.Deserialize(stream, null, typeof(DataStorageContract));
        }

        /// <summary>
        /// The header starts with the byte count of the rest, so that a reader can skip it and newer
        /// headers may grow.
        /// </summary>
        protected override void WriteSaveGameHeader(BinaryWriter writer, SaveGame saveGame)
        {
            // The header is built in a side buffer first, because its length has to be written
            // before its bytes.
            using (MemoryStream headerStream = new MemoryStream())
            {
                // headerWriter is not disposed, because disposing a BinaryWriter closes its
                // stream, and headerStream's Length cannot be read once it is closed; the using
                // block frees headerStream afterwards.
                BinaryWriter headerWriter = new BinaryWriter(headerStream, Encoding.UTF8);
                // Write(string) puts a 7-bit encoded byte count before the UTF-8 bytes, which
                // ReadString expects; a title "Act 1" becomes 0x05 followed by five bytes. Null is
                // swapped for an empty string because Write(string) throws on null.
                headerWriter.Write(saveGame.Title ?? string.Empty);
                headerWriter.Write(saveGame.UniqueID ?? string.Empty);
                // ToBinary keeps the DateTimeKind along with the ticks, and FromBinary restores it
                // on reading.
                headerWriter.Write(saveGame.Timestamp.ToBinary());
                // The type is stored by its number, so renumbering SaveGameType changes how old
                // headers are read.
                headerWriter.Write((int)saveGame.Type);
                headerWriter.Write(saveGame.Version ?? string.Empty);
                // Flushing ensures every written byte is in headerStream before its Length is
                // taken.
                headerWriter.Flush();

                // BinaryWriter writes the Int32 little-endian, so a 40-byte header starts with 28
                // 00 00 00.
                writer.Write((int)headerStream.Length);
                writer.Write(headerStream.ToArray());
                writer.Flush();
            }
        }

        /// <summary>
        /// Reads the fields in exactly the order WriteSaveGameHeader writes them, so a change to
        /// one method must be made in the other. The whole block is read before any field is
        /// parsed. Because of this, a longer header from a writer with more fields still leaves the
        /// reader at the SaveState, and any fields after Version are simply not read.
        /// </summary>
        protected override SaveGame ReadSaveGameHeader(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            byte[] header = reader.ReadBytes(length);
            // A length of zero gives null, and so does a length larger than the bytes left: if the
            // length says 60 but only 20 bytes remain, ReadBytes returns 20 and the header is
            // refused.
            if (length <= 0 || header.Length != length)
            {
                return null;
            }

            using (MemoryStream headerStream = new MemoryStream(header))
            {
                BinaryReader headerReader = new BinaryReader(headerStream, Encoding.UTF8);
                SaveGame saveGame = new SaveGame();
                saveGame.Title = headerReader.ReadString();
                saveGame.UniqueID = headerReader.ReadString();
                saveGame.Timestamp = DateTime.FromBinary(headerReader.ReadInt64());
                // The cast does not check the number, so a value with no SaveGameType member is
                // kept as it is.
                saveGame.Type = (SaveGameType)headerReader.ReadInt32();
                saveGame.Version = headerReader.ReadString();
                return saveGame;
            }
        }

        #endregion

        #region Model

        /// <summary>
        /// The engine's value types are written by their fields; DataStorage goes through its
        /// contract.
        /// </summary>
        private static RuntimeTypeModel CreateModel()
        {
            // Create gives a model apart from protobuf-net's default one, so these registrations
            // affect only this serializer.
            RuntimeTypeModel model = RuntimeTypeModel.Create();
            // Unity's structs have no protobuf attributes. false skips looking for them, and the
            // listed names get field numbers 1, 2, 3 and so on in the order given: for Vector3, x
            // is 1, y is 2 and z is 3. Reordering the names would therefore misread old files.
            AddFields(model, typeof(Vector2), "x", "y");
            AddFields(model, typeof(Vector3), "x", "y", "z");
            AddFields(model, typeof(Vector4), "x", "y", "z", "w");
            AddFields(model, typeof(Quaternion), "x", "y", "z", "w");
            AddFields(model, typeof(Color), "r", "g", "b", "a");
            AddFields(model, typeof(Color32), "r", "g", "b", "a");

            // With a surrogate, protobuf-net writes a DataStorage as a DataStorageContract and
            // converts between them through the contract's two implicit operators, so both
            // operators are needed.
            model.Add(typeof(DataStorage), false).SetSurrogate(typeof(DataStorageContract));
            return model;
        }

        private static void AddFields(RuntimeTypeModel model, Type type, params string[] fields)
        {
            model.Add(type, false).Add(fields);
        }

        #endregion

        #region DataStorage Contract

        /// <summary>
        /// The kinds of value a DataStorage entry can hold in a file.
        /// </summary>
        private enum ValueKind
        {
            /// <summary>
            /// Every entry stores one of these numbers, so an existing number must keep its
            /// meaning, and a new kind needs a new number.
            /// </summary>
            Null = 0, Bool = 1, Int = 2, Long = 3, Float = 4, Double = 5, String = 6, Bytes = 7,
            Vector2 = 8, Vector3 = 9, Quaternion = 10, Color = 11, Enum = 12
        }

        /// <summary>
        /// One key of a DataStorage with its value, in the member of its kind. An enum keeps its
        /// type name and number.
        /// </summary>
        [ProtoContract]
        private class DataStorageEntry
        {
            /// <summary>
            /// Only the members its kind calls for are filled: one member for most kinds, while an
            /// enum uses both text and integer.
            /// </summary>
            [ProtoMember(1)] public string key;
            [ProtoMember(2)] public ValueKind kind;
            [ProtoMember(3)] public long integer;
            [ProtoMember(4)] public double real;
            [ProtoMember(5)] public string text;
            [ProtoMember(6)] public byte[] bytes;
            /// <summary>
            /// A single Vector4 holds every vector-like kind. A Vector2 leaves z and w at zero, a
            /// Vector3 leaves w at zero, and a Color fills all four with r, g, b and a.
            /// </summary>
            [ProtoMember(7)] public Vector4 vector;

            /// <summary>
            /// Returns null for a value of any type not tested below, so that the caller can leave
            /// it out.
            /// </summary>
            public static DataStorageEntry From(string key, object value)
            {
                DataStorageEntry entry = new DataStorageEntry();
                entry.key = key;

                // A bool is stored as 1 or 0. int and long share integer, and float and double
                // share real; a float widens to double exactly, so it reads back unchanged.
                // Quaternion has no conversion to Vector4, so it is copied field by field. A boxed
                // enum matches neither int nor long, so it reaches the Enum test, which keeps the
                // assembly-qualified type name plus the number; an enum member worth 3 stores
                // integer 3.
                if (value == null) { entry.kind = ValueKind.Null; }
                else if (value is bool) { entry.kind = ValueKind.Bool; entry.integer = (bool)value ? 1 : 0; }
                else if (value is int) { entry.kind = ValueKind.Int; entry.integer = (int)value; }
                else if (value is long) { entry.kind = ValueKind.Long; entry.integer = (long)value; }
                else if (value is float) { entry.kind = ValueKind.Float; entry.real = (float)value; }
                else if (value is double) { entry.kind = ValueKind.Double; entry.real = (double)value; }
                else if (value is string) { entry.kind = ValueKind.String; entry.text = (string)value; }
                else if (value is byte[]) { entry.kind = ValueKind.Bytes; entry.bytes = (byte[])value; }
                else if (value is Vector2) { entry.kind = ValueKind.Vector2; entry.vector = (Vector2)value; }
                else if (value is Vector3) { entry.kind = ValueKind.Vector3; entry.vector = (Vector3)value; }
                else if (value is Quaternion) { Quaternion q = (Quaternion)value; entry.kind = ValueKind.Quaternion; entry.vector = new Vector4(q.x, q.y, q.z, q.w); }
                else if (value is Color) { entry.kind = ValueKind.Color; entry.vector = (Color)value; }
                else if (value is Enum) { entry.kind = ValueKind.Enum; entry.text = value.GetType().AssemblyQualifiedName; entry.integer = Convert.ToInt64(value); }
                else { return null; }

                return entry;
            }

            /// <summary>
            /// Reverses From by choosing the member named by kind and converting it back to the
            /// stored type. A Null entry, an unknown kind number and an enum whose type cannot be
            /// found all give null.
            /// </summary>
            public object ToValue()
            {
                switch (kind)
                {
                    case ValueKind.Bool: return integer != 0;
                    // Int entries were written from an int, so narrowing the long back loses
                    // nothing.
                    case ValueKind.Int: return (int)integer;
                    case ValueKind.Long: return integer;
                    case ValueKind.Float: return (float)real;
                    case ValueKind.Double: return real;
                    // If text or bytes is absent after reading, an empty string or an empty array
                    // comes back instead of null.
                    case ValueKind.String: return text ?? string.Empty;
                    case ValueKind.Bytes: return bytes ?? new byte[0];
                    case ValueKind.Vector2: return (Vector2)vector;
                    case ValueKind.Vector3: return (Vector3)vector;
                    case ValueKind.Quaternion: return new Quaternion(vector.x, vector.y, vector.z, vector.w);
                    case ValueKind.Color: return (Color)vector;
                    case ValueKind.Enum:
                        // Type.GetType returns null rather than throwing when the name is not
                        // found. An enum that was renamed, moved or placed in another assembly
                        // therefore loads as null.
                        Type type = Type.GetType(text);
                        // A number the enum no longer defines still comes back, typed as the enum,
                        // with that number.
                        return type != null && type.IsEnum ? Enum.ToObject(type, integer) : null;
                    default: return null;
                }
            }
        }

        /// <summary>
        /// A DataStorage as written in a file. DataStorage keeps its values in a protected dictionary
        /// with no way to list them, so the contract reads and fills that dictionary by reflection,
        /// as a field-level serializer would.
        /// </summary>
        [ProtoContract]
        private class DataStorageContract
        {
            /// <summary>
            /// Looked up once. If DataStorage renames m_storage or changes its type, this yields
            /// null or the cast below fails, and then saving any DataStorage throws.
            /// </summary>
            private static readonly FieldInfo m_storageField = typeof(DataStorage).GetField("m_storage", BindingFlags.NonPublic | BindingFlags.Instance);

            /// <summary>
            /// Entries follow the dictionary's enumeration order; loading does not depend on that
            /// order.
            /// </summary>
            [ProtoMember(1)] public List<DataStorageEntry> entries = new List<DataStorageEntry>();

            public static implicit operator DataStorageContract(DataStorage storage)
            {
                if (storage == null)
                {
                    return null;
                }

                DataStorageContract contract = new DataStorageContract();
                // This is the storage's live dictionary and not a copy, so the storage must not
                // change while the foreach runs, or the enumeration throws.
                Dictionary<string, object> values = (Dictionary<string, object>)m_storageField.GetValue(storage);
                foreach (KeyValuePair<string, object> pair in values)
                {
                    DataStorageEntry entry = DataStorageEntry.From(pair.Key, pair.Value);
                    if (entry != null)
                    {
                        contract.entries.Add(entry);
                    }
                    else
                    {
                        // pair.Value cannot be null here, because From turns null into a Null
                        // entry. A value such as a List<int> ends up here and is left out of the
                        // save.
                        Debug.LogWarning("The value of '" + pair.Key + "' (" + pair.Value.GetType().Name + ") cannot be saved and is left out.");
                    }
                }
                return contract;
            }

            public static implicit operator DataStorage(DataStorageContract contract)
            {
                if (contract == null)
                {
                    return null;
                }

                // Values go back in through the public Set and not through reflection; a Null
                // entry still calls Set, with null.
                DataStorage storage = new DataStorage();
                foreach (DataStorageEntry entry in contract.entries)
                {
                    // An entry with a null key is skipped, because there is no key to set.
                    if (entry != null && entry.key != null)
                    {
                        storage.Set(entry.key, entry.ToValue());
                    }
                }
                return storage;
            }
        }

        #endregion
    }
}
