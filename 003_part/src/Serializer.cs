/*
 * Converts scenarios, rooms, room entities, items, challenges and sprite animations to and from
 * the protobuf wire format through a protobuf-net TypeModel. GetKeyImpl turns a type into a key
 * from its position in knownTypes, and Serialize and Deserialize send that key to one Write or
 * Read overload per type. Inheritance is stored as nesting: a base-type writer first emits the
 * derived part as a sub-message under a per-subtype field number, then its own fields. A base-type
 * reader lets the nested reader create the derived object, then sets base fields on it.
 * Default-valued fields are omitted and unknown fields skipped.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Obrerix.Data
{
    /// <summary>
    /// Holds no instance state. Every Write and Read overload is static and works only on the
    /// object and the writer or reader passed in, so the model can serve several streams at once
    /// without sharing anything but the read-only knownTypes table.
    /// </summary>
    public sealed class Serializer : ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// The position of each type in this array is its key: 0 AnimationRoomEntityModel through
        /// 10 DoodadModel, 11 to 13 the sprite animation types, 14 EntityModel, 15 and 16 the
        /// alignments. GetKeyImpl, Serialize and Deserialize all depend on this order, so inserting
        /// or reordering an entry changes every key after it and must be matched in all three
        /// switches.
        /// </summary>
        private static readonly Type[] knownTypes = new Type[]{typeof(Obrerix.Model.AnimationRoomEntityModel), typeof(Obrerix.Model.RoomEntityModel), typeof(Obrerix.Model.ScenarioModel), typeof(Obrerix.Model.RoomModel), typeof(Obrerix.Model.ItemModel), typeof(Obrerix.Model.ChallengeModel), typeof(Obrerix.Model.AreaRoomEntityModel), typeof(Obrerix.Model.RegionModel), typeof(Obrerix.Model.TextModel), typeof(Obrerix.Model.ButtonModel), typeof(Obrerix.Model.DoodadModel), typeof(SpriteAnimations.SpriteAnimation), typeof(SpriteAnimations.SpriteAnimationFrame), typeof(SpriteAnimations.SpriteAnimationType), typeof(Obrerix.Model.EntityModel), typeof(Obrerix.Model.HorizontalAlignment), typeof(Obrerix.Model.VerticalAlignment)};

        /// <summary>
        /// Writes a SpriteAnimation as fields 1 to 4: animation type, framerate, one sub-message
        /// per frame, then Id. Each field is a separate block so its local val cannot leak into the
        /// next one. Frames are written through the SpriteAnimationFrame overload, so a frame's
        /// layout is defined in one place only.
        /// </summary>
        private static void Write(SpriteAnimations.SpriteAnimation obj, ProtoBuf.ProtoWriter writer)
        {
            // Only the exact SpriteAnimation type is accepted; an instance of any class deriving
            // from it is rejected here because no subtype field exists for it, and its extra data
            // would otherwise be silently lost.
            if (obj.GetType() != typeof(SpriteAnimations.SpriteAnimation)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SpriteAnimations.SpriteAnimation), obj.GetType());
            {
                SpriteAnimations.SpriteAnimationType val = obj.AnimationType;
                // The default enum value, which is 0, is omitted. On read a missing field 1 leaves
                // AnimationType as the object already holds it, so a round trip of the default
                // value relies on that initial value being 0 as well.
                if (val != default(SpriteAnimations.SpriteAnimationType))
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                    // Only the integer values 0 through 6 are encoded; each case writes the same
                    // number it matched. For example AnimationType cast to 3 writes varint 3,
                    // while a value cast to 7 reaches the default branch.
                    switch ((int)val)
                    {
                        case 0:
                            ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                            break;
                        case 1:
                            ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                            break;
                        case 2:
                            ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                            break;
                        case 3:
                            ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                            break;
                        case 4:
                            ProtoBuf.ProtoWriter.WriteInt32(4, writer);
                            break;
                        case 5:
                            ProtoBuf.ProtoWriter.WriteInt32(5, writer);
                            break;
                        case 6:
                            ProtoBuf.ProtoWriter.WriteInt32(6, writer);
                            break;
                        default:
                            // An out-of-range enum value stops the write with an exception instead
                            // of emitting a number that the reader would reject later.
                            ProtoBuf.ProtoWriter.ThrowEnumException(writer, val);
                            break;
                    }
                }
            }
            {
                int val = obj.Framerate;
                // A framerate of 0 is not written, so a reader leaves Framerate at whatever value
                // the object already holds. Negative values are written, as WriteInt32 encodes
                // them as a ten-byte varint.
                if (val != 0)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteInt32(val, writer);
                }
            }
            {
                System.Collections.Generic.List<SpriteAnimations.SpriteAnimationFrame> val = obj.Frames;
                // A null Frames list and an empty one produce identical output: no field 3 at all.
                // The reader cannot tell them apart and leaves Frames unchanged in both cases.
                if (val != null)
                {
                    System.Collections.Generic.List<SpriteAnimations.SpriteAnimationFrame>.Enumerator en = val.GetEnumerator();
                    while (en.MoveNext())
                    {
                        SpriteAnimations.SpriteAnimationFrame item = en.Current;
                        // Each frame becomes its own length-delimited field 3 entry; repeating the
                        // header per item is how a repeated message field is encoded. Three frames
                        // produce three field 3 entries in list order, which the reader appends in
                        // that same order.
                        ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
                        // StartSubItem reserves room for the length prefix and EndSubItem fills it
                        // in after the nested Write, so the two calls must always be paired around
                        // exactly one nested message.
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                        Write(item, writer);
                        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                    }
                }
            }
            {
                string val = obj.Id;
                // A null Id is omitted, while an empty string is written as a zero-length field 4.
                if (val != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
        }

        /// <summary>
        /// Entry point used by Deserialize for key 13. A null incoming value starts from the enum's
        /// default; the result is returned boxed as object.
        /// </summary>
        internal static object ReadSpriteAnimationType(object value, ProtoBuf.ProtoReader reader)
        {
            return value == null ? Read(default(SpriteAnimations.SpriteAnimationType), reader) : Read((SpriteAnimations.SpriteAnimationType)value, reader);
        }

        /// <summary>
        /// Fills obj or a new SpriteAnimation from the current message. The reader returns field
        /// numbers one at a time until ReadFieldHeader yields 0 at the end of the message, so
        /// fields may arrive in any order and a field that appears twice simply overwrites the
        /// earlier value, except for the frames list, which accumulates.
        /// </summary>
        private static SpriteAnimations.SpriteAnimation Read(SpriteAnimations.SpriteAnimation obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            // The object is created lazily on the first field seen, in whichever
                            // case that is, because the caller may pass null and nothing is known
                            // about the message until a header has been read. NoteObject registers
                            // the new instance with the reader before it is filled.
                            if (obj == null)
                            {
                                var newVal = new SpriteAnimations.SpriteAnimation();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            SpriteAnimations.SpriteAnimationType val;
                            int token = reader.ReadInt32();
                            // Values 0 to 6 are cast directly to the enum; anything else raises an
                            // enum exception. The assignment after the throw only satisfies
                            // definite assignment of val.
                            switch (token)
                            {
                                case 0:
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                case 6:
                                    val = (SpriteAnimations.SpriteAnimationType)token;
                                    break;
                                default:
                                    reader.ThrowEnumException(typeof(SpriteAnimations.SpriteAnimationType), token);
                                    val = default(SpriteAnimations.SpriteAnimationType);
                                    break;
                            }
                            obj.AnimationType = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                var newVal = new SpriteAnimations.SpriteAnimation();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            int val = reader.ReadInt32();
                            obj.Framerate = val;
                        }
                        continue;
                    case 3:
                        {
                            if (obj == null)
                            {
                                var newVal = new SpriteAnimations.SpriteAnimation();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            // Merges into an existing Frames list when there is one. For example,
                            // an object whose Frames already holds 2 frames, read from a message
                            // with 3 field 3 entries, ends with 5 frames in the same list
                            // instance.
                            System.Collections.Generic.List<SpriteAnimations.SpriteAnimationFrame> val = obj.Frames;
                            System.Collections.Generic.List<SpriteAnimations.SpriteAnimationFrame> originalList = val;
                            if (val == null)
                                val = new System.Collections.Generic.List<SpriteAnimations.SpriteAnimationFrame>();
                            // The field number is remembered so TryReadFieldHeader can consume
                            // every directly following entry with the same number in this one
                            // pass; an entry with another number ends the loop and is returned to
                            // the outer switch.
                            int listFieldNumber = reader.FieldNumber;
                            do
                            {
                                System.Collections.Generic.List<SpriteAnimations.SpriteAnimationFrame> list = val;
                                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                                // Each entry is read into a fresh frame because null is passed, so
                                // frames are never merged into one another.
                                SpriteAnimations.SpriteAnimationFrame item = Read((SpriteAnimations.SpriteAnimationFrame)null, reader);
                                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                list.Add(item);
                            }
                            while (reader.TryReadFieldHeader(listFieldNumber));
                            // Only a newly created list needs assigning; when the existing list
                            // was appended to in place, val is set to null so the property setter
                            // is not called. If Frames was null and 3 entries arrive, the new
                            // 3-item list is assigned here.
                            val = originalList == val ? null : val;
                            if (val != null)
                                obj.Frames = val;
                        }
                        continue;
                    case 4:
                        {
                            if (obj == null)
                            {
                                var newVal = new SpriteAnimations.SpriteAnimation();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            string val = reader.ReadString();
                            // A null result leaves Id untouched; the assignment happens only for
                            // an actual string.
                            if (val != null)
                                obj.Id = val;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                var newVal = new SpriteAnimations.SpriteAnimation();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                        }
                        // Unknown field numbers are skipped rather than rejected, so data holding
                        // fields this reader does not know still loads; the object is still
                        // created first so the method returns a non-null result.
                        reader.SkipField();
                        break;
                }
            // A message with no fields at all, such as a zero-length frame entry, still produces a
            // new instance with whatever values its construction gives.
            if (obj == null)
            {
                var newVal = new SpriteAnimations.SpriteAnimation();
                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                obj = newVal;
            }
            return obj;
        }

        /// <summary>
        /// Writes a frame as field 1 duration and field 2 image. A duration of 0 and a null image
        /// are both omitted, so a frame with neither produces an empty sub-message.
        /// </summary>
        private static void Write(SpriteAnimations.SpriteAnimationFrame obj, ProtoBuf.ProtoWriter writer)
        {
            if (obj.GetType() != typeof(SpriteAnimations.SpriteAnimationFrame)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SpriteAnimations.SpriteAnimationFrame), obj.GetType());
            {
                int val = obj.Duration;
                if (val != 0)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteInt32(val, writer);
                }
            }
            {
                string val = obj.Image;
                if (val != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
        }

        /// <summary>
        /// Reads a frame's duration and image, creating the frame on its first field or after the
        /// loop if the message is empty. Repeated duration or image fields keep the last value
        /// read.
        /// </summary>
        private static SpriteAnimations.SpriteAnimationFrame Read(SpriteAnimations.SpriteAnimationFrame obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null)
                            {
                                var newVal = new SpriteAnimations.SpriteAnimationFrame();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            int val = reader.ReadInt32();
                            obj.Duration = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                var newVal = new SpriteAnimations.SpriteAnimationFrame();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            string val = reader.ReadString();
                            if (val != null)
                                obj.Image = val;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                var newVal = new SpriteAnimations.SpriteAnimationFrame();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            if (obj == null)
            {
                var newVal = new SpriteAnimations.SpriteAnimationFrame();
                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                obj = newVal;
            }
            return obj;
        }

        /// <summary>
        /// Writes a bare SpriteAnimationType for key 13 as field 1, unlike the in-message form this
        /// always writes, even for value 0.
        /// </summary>
        private static void Write(SpriteAnimations.SpriteAnimationType obj, ProtoBuf.ProtoWriter writer)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            switch ((int)obj)
            {
                case 0:
                    ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                    break;
                case 1:
                    ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                    break;
                case 2:
                    ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                    break;
                case 3:
                    ProtoBuf.ProtoWriter.WriteInt32(3, writer);
                    break;
                case 4:
                    ProtoBuf.ProtoWriter.WriteInt32(4, writer);
                    break;
                case 5:
                    ProtoBuf.ProtoWriter.WriteInt32(5, writer);
                    break;
                case 6:
                    ProtoBuf.ProtoWriter.WriteInt32(6, writer);
                    break;
                default:
                    ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                    break;
            }
        }

        /// <summary>
        /// Used by Deserialize for key 15; a null value starts from the default alignment and the
        /// read result is returned boxed.
        /// </summary>
        internal static object ReadHorizontalAlignment(object value, ProtoBuf.ProtoReader reader)
        {
            return value == null ? Read(default(Obrerix.Model.HorizontalAlignment), reader) : Read((Obrerix.Model.HorizontalAlignment)value, reader);
        }

        /// <summary>
        /// Used by Deserialize for key 16 with the same null handling as the horizontal variant.
        /// </summary>
        internal static object ReadVerticalAlignment(object value, ProtoBuf.ProtoReader reader)
        {
            return value == null ? Read(default(Obrerix.Model.VerticalAlignment), reader) : Read((Obrerix.Model.VerticalAlignment)value, reader);
        }

        /// <summary>
        /// Reads one Int32 directly from the current position, without reading a field header
        /// first; values 0 to 6 are accepted and the incoming obj plays no part in the result.
        /// </summary>
        private static SpriteAnimations.SpriteAnimationType Read(SpriteAnimations.SpriteAnimationType obj, ProtoBuf.ProtoReader reader)
        {
            SpriteAnimations.SpriteAnimationType val;
            int token = reader.ReadInt32();
            switch (token)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    val = (SpriteAnimations.SpriteAnimationType)token;
                    break;
                default:
                    reader.ThrowEnumException(typeof(SpriteAnimations.SpriteAnimationType), token);
                    val = default(SpriteAnimations.SpriteAnimationType);
                    break;
            }
            return val;
        }

        /// <summary>
        /// Writes an AnimationRoomEntityModel. The subtype part comes first: a DoodadModel goes
        /// under field 3 and a ButtonModel under field 4, each as a nested message, and only then
        /// the animation list as field 1 and the scale as field 2. The nesting order lets the
        /// reader build the derived object before any base field needs a target.
        /// </summary>
        private static void Write(Obrerix.Model.AnimationRoomEntityModel obj, ProtoBuf.ProtoWriter writer)
        {
            // The as tests run in order and the first match wins. A DoodadModel instance writes
            // field 3; its own writer then insists on the exact DoodadModel type.
            Obrerix.Model.DoodadModel doodad = obj as Obrerix.Model.DoodadModel;
            if (doodad != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write(doodad, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else
            {
                Obrerix.Model.ButtonModel button = obj as Obrerix.Model.ButtonModel;
                if (button != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                    Write(button, writer);
                    ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
                else
                {
                    // An object of exactly AnimationRoomEntityModel writes no subtype field; any
                    // other class deriving from it that is not a doodad or button is rejected.
                    if (obj.GetType() != typeof(Obrerix.Model.AnimationRoomEntityModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.AnimationRoomEntityModel), obj.GetType());
                }
            }
            {
                System.Collections.Generic.List<SpriteAnimations.SpriteAnimation> val = obj.Animations;
                // Each animation in the list becomes one field 1 sub-message written by the
                // SpriteAnimation overload, so a list of 2 animations yields two field 1 entries.
                if (val != null)
                {
                    System.Collections.Generic.List<SpriteAnimations.SpriteAnimation>.Enumerator en = val.GetEnumerator();
                    while (en.MoveNext())
                    {
                        SpriteAnimations.SpriteAnimation item = en.Current;
                        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                        Write(item, writer);
                        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                    }
                }
            }
            {
                float val = obj.Scale;
                // Scale is written as a 4-byte fixed float only when it is not 0f, so a scale of
                // 0.5f writes field 2 and a scale of 0f writes nothing.
                if (val != 0f)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Fixed32, writer);
                    ProtoBuf.ProtoWriter.WriteSingle(val, writer);
                }
            }
        }

        /// <summary>
        /// Reads the base part of an animation room entity. This reader never constructs an
        /// AnimationRoomEntityModel itself; the object must either be passed in or be created by
        /// the nested doodad or button reader, which is why the writer puts the subtype field
        /// before fields 1 and 2.
        /// </summary>
        private static Obrerix.Model.AnimationRoomEntityModel Read(Obrerix.Model.AnimationRoomEntityModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            // If a base field arrives before any object exists, the reader cannot
                            // make one and raises ThrowCannotCreateInstance instead.
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.AnimationRoomEntityModel));
                                obj = null;
                            }
                            System.Collections.Generic.List<SpriteAnimations.SpriteAnimation> val = obj.Animations;
                            System.Collections.Generic.List<SpriteAnimations.SpriteAnimation> originalList = val;
                            if (val == null)
                                val = new System.Collections.Generic.List<SpriteAnimations.SpriteAnimation>();
                            int listFieldNumber = reader.FieldNumber;
                            do
                            {
                                System.Collections.Generic.List<SpriteAnimations.SpriteAnimation> list = val;
                                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                                SpriteAnimations.SpriteAnimation item = Read((SpriteAnimations.SpriteAnimation)null, reader);
                                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                list.Add(item);
                            }
                            while (reader.TryReadFieldHeader(listFieldNumber));
                            val = originalList == val ? null : val;
                            if (val != null)
                                obj.Animations = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.AnimationRoomEntityModel));
                                obj = null;
                            }
                            float val = reader.ReadSingle();
                            obj.Scale = val;
                        }
                        continue;
                    case 3:
                        {
                            // When the caller passed an object of another type, a new DoodadModel
                            // is created and ProtoReader.Merge is given the existing and new
                            // objects; reading continues on the object Merge returns. When obj is
                            // null or already a DoodadModel, this step is skipped.
                            if (obj != null && !(obj is Obrerix.Model.DoodadModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.AnimationRoomEntityModel existing = obj;
                                var created = new Obrerix.Model.DoodadModel();
                                ProtoBuf.ProtoReader.NoteObject(created, reader);
                                obj = (Obrerix.Model.AnimationRoomEntityModel)ProtoBuf.ProtoReader.Merge(source, existing, created);
                            }
                            // The nested doodad reader runs inside its own sub-item; with a null
                            // obj it creates the DoodadModel, and the returned instance replaces
                            // obj so later fields 1 and 2 are set on it.
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            Obrerix.Model.DoodadModel result = Read((Obrerix.Model.DoodadModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    case 4:
                        {
                            // Same conversion as the doodad case, but towards ButtonModel for
                            // field 4.
                            if (obj != null && !(obj is Obrerix.Model.ButtonModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.AnimationRoomEntityModel existing = obj;
                                var created = new Obrerix.Model.ButtonModel();
                                ProtoBuf.ProtoReader.NoteObject(created, reader);
                                obj = (Obrerix.Model.AnimationRoomEntityModel)ProtoBuf.ProtoReader.Merge(source, existing, created);
                            }
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            Obrerix.Model.ButtonModel result = Read((Obrerix.Model.ButtonModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.AnimationRoomEntityModel));
                                obj = null;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            // An empty message with no object passed in also fails here, as this type is never
            // created by this reader.
            if (obj == null)
            {
                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.AnimationRoomEntityModel));
                obj = null;
            }
            return obj;
        }

        /// <summary>
        /// Writes a RoomEntityModel. The subtype part is written first, field 5 for an
        /// AnimationRoomEntityModel and field 6 for an AreaRoomEntityModel, then the base fields 1
        /// to 4 and 7 to 9. Field numbers 5 and 6 are therefore reserved for subtypes and sit in
        /// the middle of the base field numbers.
        /// </summary>
        private static void Write(Obrerix.Model.RoomEntityModel obj, ProtoBuf.ProtoWriter writer)
        {
            // A DoodadModel or ButtonModel also matches here, since both derive from
            // AnimationRoomEntityModel; that writer then adds the next level of nesting.
            Obrerix.Model.AnimationRoomEntityModel animation = obj as Obrerix.Model.AnimationRoomEntityModel;
            if (animation != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, writer);
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write(animation, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else
            {
                Obrerix.Model.AreaRoomEntityModel area = obj as Obrerix.Model.AreaRoomEntityModel;
                if (area != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, writer);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                    Write(area, writer);
                    ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
                else
                {
                    if (obj.GetType() != typeof(Obrerix.Model.RoomEntityModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.RoomEntityModel), obj.GetType());
                }
            }
            {
                bool val = obj.Interactive;
                // Interactive is written only when false, so true is the value assumed when field
                // 1 is absent. Reading back true therefore depends on the object starting as true.
                if (val != true)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
                }
            }
            {
                bool val = obj.Visible;
                // Visible follows the same rule as Interactive: only false is written.
                if (val != true)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
                }
            }
            {
                int val = obj.X;
                // X and Y are written only when non-zero; a position of 0,12 writes field 4 only.
                if (val != 0)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteInt32(val, writer);
                }
            }
            {
                int val = obj.Y;
                if (val != 0)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteInt32(val, writer);
                }
            }
            {
                float val = obj.Parallax;
                // Parallax counts 1f as its default, so 1f is omitted while 0.5f or 0f is written
                // as field 7. An object read back without field 7 keeps its own initial parallax.
                if (val != 1f)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Fixed32, writer);
                    ProtoBuf.ProtoWriter.WriteSingle(val, writer);
                }
            }
            {
                bool val = obj.Draggable;
                // Draggable, unlike Interactive and Visible, treats false as the default and is
                // written only when true.
                if (val != false)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
                }
            }
            {
                float val = obj.Thickness;
                // Thickness also counts 1f as its default and is written as field 9 only when it
                // differs.
                if (val != 1f)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(9, ProtoBuf.WireType.Fixed32, writer);
                    ProtoBuf.ProtoWriter.WriteSingle(val, writer);
                }
            }
        }

        /// <summary>
        /// Reads the base part of a room entity. Like the animation reader it never creates an
        /// instance; fields 5 and 6 delegate to the animation and area readers, whose result
        /// becomes the object that the remaining base fields are set on.
        /// </summary>
        private static Obrerix.Model.RoomEntityModel Read(Obrerix.Model.RoomEntityModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.RoomEntityModel));
                                obj = null;
                            }
                            bool val = reader.ReadBoolean();
                            obj.Interactive = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.RoomEntityModel));
                                obj = null;
                            }
                            bool val = reader.ReadBoolean();
                            obj.Visible = val;
                        }
                        continue;
                    case 3:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.RoomEntityModel));
                                obj = null;
                            }
                            int val = reader.ReadInt32();
                            obj.X = val;
                        }
                        continue;
                    case 4:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.RoomEntityModel));
                                obj = null;
                            }
                            int val = reader.ReadInt32();
                            obj.Y = val;
                        }
                        continue;
                    case 5:
                        {
                            // An existing object that is not an AnimationRoomEntityModel cannot be
                            // converted, because this type cannot be created here;
                            // ThrowCannotCreateInstance is raised instead of building a
                            // replacement.
                            if (obj != null && !(obj is Obrerix.Model.AnimationRoomEntityModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.RoomEntityModel existing = obj;
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.AnimationRoomEntityModel));
                                obj = (Obrerix.Model.RoomEntityModel)ProtoBuf.ProtoReader.Merge(source, existing, null);
                            }
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            // With a null obj the cast passes null down, and the chain of nested
                            // readers ends at the doodad or button reader, which creates the
                            // concrete instance.
                            Obrerix.Model.AnimationRoomEntityModel result = Read((Obrerix.Model.AnimationRoomEntityModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    case 6:
                        {
                            // Same rule for an area room entity under field 6: a mismatched
                            // existing object is rejected since no instance can be built at this
                            // level.
                            if (obj != null && !(obj is Obrerix.Model.AreaRoomEntityModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.RoomEntityModel existing = obj;
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.AreaRoomEntityModel));
                                obj = (Obrerix.Model.RoomEntityModel)ProtoBuf.ProtoReader.Merge(source, existing, null);
                            }
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            Obrerix.Model.AreaRoomEntityModel result = Read((Obrerix.Model.AreaRoomEntityModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    case 7:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.RoomEntityModel));
                                obj = null;
                            }
                            float val = reader.ReadSingle();
                            // Parallax is assigned exactly as read, 1f included; the default only
                            // matters for fields that are absent.
                            obj.Parallax = val;
                        }
                        continue;
                    case 8:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.RoomEntityModel));
                                obj = null;
                            }
                            bool val = reader.ReadBoolean();
                            obj.Draggable = val;
                        }
                        continue;
                    case 9:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.RoomEntityModel));
                                obj = null;
                            }
                            float val = reader.ReadSingle();
                            obj.Thickness = val;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.RoomEntityModel));
                                obj = null;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            // An empty room entity message with no object passed in raises here, as there is no
            // concrete type to choose.
            if (obj == null)
            {
                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.RoomEntityModel));
                obj = null;
            }
            return obj;
        }

        /// <summary>
        /// Writes any entity. The subtype is written first as a nested field, 3 scenario, 4 room, 5
        /// room entity, 6 item, 7 challenge, followed by field 1 Id, field 2 Name and field 8
        /// Localizable. For a DoodadModel the output is field 5 containing field 5 containing field
        /// 3 with the doodad fields, then the animation, room entity and entity fields as each
        /// level closes.
        /// </summary>
        private static void Write(Obrerix.Model.EntityModel obj, ProtoBuf.ProtoWriter writer)
        {
            // The tests are checked in order and the first match wins; each concrete model matches
            // exactly one branch because the five subtypes are separate branches of the hierarchy.
            Obrerix.Model.ScenarioModel scenario = obj as Obrerix.Model.ScenarioModel;
            if (scenario != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write(scenario, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else
            {
                Obrerix.Model.RoomModel room = obj as Obrerix.Model.RoomModel;
                if (room != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                    Write(room, writer);
                    ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
                else
                {
                    Obrerix.Model.RoomEntityModel roomEntity = obj as Obrerix.Model.RoomEntityModel;
                    if (roomEntity != null)
                    {
                        ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.String, writer);
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                        Write(roomEntity, writer);
                        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                    }
                    else
                    {
                        Obrerix.Model.ItemModel item = obj as Obrerix.Model.ItemModel;
                        if (item != null)
                        {
                            ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, writer);
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                            Write(item, writer);
                            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                        }
                        else
                        {
                            Obrerix.Model.ChallengeModel challenge = obj as Obrerix.Model.ChallengeModel;
                            if (challenge != null)
                            {
                                ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.String, writer);
                                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                                Write(challenge, writer);
                                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                            }
                            else
                            {
                                // An object of exactly EntityModel writes only its base fields; an
                                // unrecognised derived class is rejected.
                                if (obj.GetType() != typeof(Obrerix.Model.EntityModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.EntityModel), obj.GetType());
                            }
                        }
                    }
                }
            }
            {
                string val = obj.Id;
                // Id and Name are omitted when null and written as strings otherwise, fields 1 and
                // 2.
                if (val != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
            {
                string val = obj.Name;
                if (val != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
            {
                bool val = obj.Localizable;
                // Localizable is written only when false, so true is assumed when field 8 is
                // missing.
                if (val != true)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
                }
            }
        }

        /// <summary>
        /// Reads any entity and returns the most derived object found. For a null obj and a
        /// TextModel message, field 5 calls the room entity reader, field 6 the area reader and
        /// field 4 the text reader, which creates the TextModel; each level returns it upward and
        /// base fields 1, 2 and 8 are then set on that same object.
        /// </summary>
        private static Obrerix.Model.EntityModel Read(Obrerix.Model.EntityModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            // Id or Name arriving before any subtype field cannot be stored, as no
                            // EntityModel is created here; the writer's subtype-first order avoids
                            // this.
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.EntityModel));
                                obj = null;
                            }
                            string val = reader.ReadString();
                            if (val != null)
                                obj.Id = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.EntityModel));
                                obj = null;
                            }
                            string val = reader.ReadString();
                            if (val != null)
                                obj.Name = val;
                        }
                        continue;
                    case 3:
                        {
                            // For concrete subtypes the existing object can be replaced: a new
                            // ScenarioModel is created, registered, and handed with the old object
                            // to ProtoReader.Merge, and reading continues on the object Merge
                            // returns.
                            if (obj != null && !(obj is Obrerix.Model.ScenarioModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.EntityModel existing = obj;
                                var created = new Obrerix.Model.ScenarioModel();
                                ProtoBuf.ProtoReader.NoteObject(created, reader);
                                obj = (Obrerix.Model.EntityModel)ProtoBuf.ProtoReader.Merge(source, existing, created);
                            }
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            Obrerix.Model.ScenarioModel result = Read((Obrerix.Model.ScenarioModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    case 4:
                        {
                            if (obj != null && !(obj is Obrerix.Model.RoomModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.EntityModel existing = obj;
                                var created = new Obrerix.Model.RoomModel();
                                ProtoBuf.ProtoReader.NoteObject(created, reader);
                                obj = (Obrerix.Model.EntityModel)ProtoBuf.ProtoReader.Merge(source, existing, created);
                            }
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            Obrerix.Model.RoomModel result = Read((Obrerix.Model.RoomModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    case 5:
                        {
                            // Room entities cannot be instantiated at this level, so a mismatched
                            // existing object is rejected here, whereas the scenario, room, item
                            // and challenge cases create a replacement.
                            if (obj != null && !(obj is Obrerix.Model.RoomEntityModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.EntityModel existing = obj;
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.RoomEntityModel));
                                obj = (Obrerix.Model.EntityModel)ProtoBuf.ProtoReader.Merge(source, existing, null);
                            }
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            Obrerix.Model.RoomEntityModel result = Read((Obrerix.Model.RoomEntityModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    case 6:
                        {
                            if (obj != null && !(obj is Obrerix.Model.ItemModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.EntityModel existing = obj;
                                var created = new Obrerix.Model.ItemModel();
                                ProtoBuf.ProtoReader.NoteObject(created, reader);
                                obj = (Obrerix.Model.EntityModel)ProtoBuf.ProtoReader.Merge(source, existing, created);
                            }
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            Obrerix.Model.ItemModel result = Read((Obrerix.Model.ItemModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    case 7:
                        {
                            if (obj != null && !(obj is Obrerix.Model.ChallengeModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.EntityModel existing = obj;
                                var created = new Obrerix.Model.ChallengeModel();
                                ProtoBuf.ProtoReader.NoteObject(created, reader);
                                obj = (Obrerix.Model.EntityModel)ProtoBuf.ProtoReader.Merge(source, existing, created);
                            }
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            Obrerix.Model.ChallengeModel result = Read((Obrerix.Model.ChallengeModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    case 8:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.EntityModel));
                                obj = null;
                            }
                            bool val = reader.ReadBoolean();
                            // Localizable is set directly from the stream value, false or true.
                            obj.Localizable = val;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.EntityModel));
                                obj = null;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            // An empty entity message with no object supplied raises, as no subtype field says
            // which type to build.
            if (obj == null)
            {
                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.EntityModel));
                obj = null;
            }
            return obj;
        }

        /// <summary>
        /// Writes a scenario: field 1 per item, field 2 starting room, field 3 version, field 4 per
        /// challenge. Its own entity fields are written by the EntityModel writer that wraps this
        /// one.
        /// </summary>
        private static void Write(Obrerix.Model.ScenarioModel obj, ProtoBuf.ProtoWriter writer)
        {
            if (obj.GetType() != typeof(Obrerix.Model.ScenarioModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.ScenarioModel), obj.GetType());
            {
                System.Collections.Generic.List<Obrerix.Model.ItemModel> val = obj.Items;
                if (val != null)
                {
                    System.Collections.Generic.List<Obrerix.Model.ItemModel>.Enumerator en = val.GetEnumerator();
                    while (en.MoveNext())
                    {
                        Obrerix.Model.ItemModel item = en.Current;
                        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                        // Each item is written through the EntityModel writer, so every list entry
                        // carries the full envelope: field 6 for the item part plus the item's Id,
                        // Name and Localizable.
                        Write((Obrerix.Model.EntityModel)item, writer);
                        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                    }
                }
            }
            {
                string val = obj.StartingRoom;
                // StartingRoom is stored as a plain string; a null value is omitted.
                if (val != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
            {
                int val = obj.Version;
                // Version 0 is omitted; the reader leaves Version untouched when field 3 is
                // absent.
                if (val != 0)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteInt32(val, writer);
                }
            }
            {
                System.Collections.Generic.List<Obrerix.Model.ChallengeModel> val = obj.Challenges;
                if (val != null)
                {
                    System.Collections.Generic.List<Obrerix.Model.ChallengeModel>.Enumerator en = val.GetEnumerator();
                    while (en.MoveNext())
                    {
                        Obrerix.Model.ChallengeModel item = en.Current;
                        ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                        // Challenges are likewise written with their entity envelope, field 7
                        // inside each field 4 entry.
                        Write((Obrerix.Model.EntityModel)item, writer);
                        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a scenario's own fields and creates the ScenarioModel when none is passed, which
        /// is how the entity reader obtains one for field 3.
        /// </summary>
        private static Obrerix.Model.ScenarioModel Read(Obrerix.Model.ScenarioModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ScenarioModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            System.Collections.Generic.List<Obrerix.Model.ItemModel> val = obj.Items;
                            System.Collections.Generic.List<Obrerix.Model.ItemModel> originalList = val;
                            if (val == null)
                                val = new System.Collections.Generic.List<Obrerix.Model.ItemModel>();
                            int listFieldNumber = reader.FieldNumber;
                            do
                            {
                                System.Collections.Generic.List<Obrerix.Model.ItemModel> list = val;
                                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                                // Each entry is read as a whole entity and then cast to ItemModel;
                                // an entry whose envelope names another subtype, such as a room,
                                // fails the cast with an InvalidCastException.
                                Obrerix.Model.ItemModel item = (Obrerix.Model.ItemModel)Read((Obrerix.Model.EntityModel)null, reader);
                                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                list.Add(item);
                            }
                            while (reader.TryReadFieldHeader(listFieldNumber));
                            // As with the frames list, only a list created here is assigned back;
                            // entries read into an existing Items list are simply appended to it.
                            val = originalList == val ? null : val;
                            if (val != null)
                                obj.Items = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ScenarioModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            string val = reader.ReadString();
                            if (val != null)
                                obj.StartingRoom = val;
                        }
                        continue;
                    case 3:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ScenarioModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            int val = reader.ReadInt32();
                            obj.Version = val;
                        }
                        continue;
                    case 4:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ScenarioModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            System.Collections.Generic.List<Obrerix.Model.ChallengeModel> val = obj.Challenges;
                            System.Collections.Generic.List<Obrerix.Model.ChallengeModel> originalList = val;
                            if (val == null)
                                val = new System.Collections.Generic.List<Obrerix.Model.ChallengeModel>();
                            int listFieldNumber = reader.FieldNumber;
                            do
                            {
                                System.Collections.Generic.List<Obrerix.Model.ChallengeModel> list = val;
                                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                                // Challenge entries are read through the entity reader and cast,
                                // so each must carry the field 7 envelope.
                                Obrerix.Model.ChallengeModel item = (Obrerix.Model.ChallengeModel)Read((Obrerix.Model.EntityModel)null, reader);
                                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                list.Add(item);
                            }
                            while (reader.TryReadFieldHeader(listFieldNumber));
                            val = originalList == val ? null : val;
                            if (val != null)
                                obj.Challenges = val;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ScenarioModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            if (obj == null)
            {
                var newVal = new Obrerix.Model.ScenarioModel();
                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                obj = newVal;
            }
            return obj;
        }

        /// <summary>
        /// Writes a room: image as field 1, each room entity as field 2, version as field 3, and
        /// Scrollable as field 4 only when false.
        /// </summary>
        private static void Write(Obrerix.Model.RoomModel obj, ProtoBuf.ProtoWriter writer)
        {
            if (obj.GetType() != typeof(Obrerix.Model.RoomModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.RoomModel), obj.GetType());
            {
                string val = obj.Image;
                if (val != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
            {
                System.Collections.Generic.List<Obrerix.Model.RoomEntityModel> val = obj.RoomEntities;
                if (val != null)
                {
                    System.Collections.Generic.List<Obrerix.Model.RoomEntityModel>.Enumerator en = val.GetEnumerator();
                    while (en.MoveNext())
                    {
                        Obrerix.Model.RoomEntityModel item = en.Current;
                        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(item, writer);
                        // Room entities go through the EntityModel writer, so a TextModel entry is
                        // nested as field 5, then field 6, then field 4 inside its field 2 entry.
                        Write((Obrerix.Model.EntityModel)item, writer);
                        ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                    }
                }
            }
            {
                int val = obj.Version;
                if (val != 0)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteInt32(val, writer);
                }
            }
            {
                bool val = obj.Scrollable;
                // Scrollable treats true as its default; a false value is the only one written.
                if (val != true)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
                }
            }
        }

        /// <summary>
        /// Reads a room's own fields, creating the RoomModel on its first field or after an empty
        /// message.
        /// </summary>
        private static Obrerix.Model.RoomModel Read(Obrerix.Model.RoomModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.RoomModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            string val = reader.ReadString();
                            if (val != null)
                                obj.Image = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.RoomModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            System.Collections.Generic.List<Obrerix.Model.RoomEntityModel> val = obj.RoomEntities;
                            System.Collections.Generic.List<Obrerix.Model.RoomEntityModel> originalList = val;
                            if (val == null)
                                val = new System.Collections.Generic.List<Obrerix.Model.RoomEntityModel>();
                            int listFieldNumber = reader.FieldNumber;
                            do
                            {
                                System.Collections.Generic.List<Obrerix.Model.RoomEntityModel> list = val;
                                ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                                // Each entry is read as an entity and cast to RoomEntityModel, so
                                // the concrete room entity type comes from the nested subtype
                                // fields in the stream.
                                Obrerix.Model.RoomEntityModel item = (Obrerix.Model.RoomEntityModel)Read((Obrerix.Model.EntityModel)null, reader);
                                ProtoBuf.ProtoReader.EndSubItem(token, reader);
                                list.Add(item);
                            }
                            while (reader.TryReadFieldHeader(listFieldNumber));
                            // A newly built list is assigned to RoomEntities; an existing list is
                            // appended to in place and left assigned.
                            val = originalList == val ? null : val;
                            if (val != null)
                                obj.RoomEntities = val;
                        }
                        continue;
                    case 3:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.RoomModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            int val = reader.ReadInt32();
                            obj.Version = val;
                        }
                        continue;
                    case 4:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.RoomModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            bool val = reader.ReadBoolean();
                            obj.Scrollable = val;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.RoomModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            if (obj == null)
            {
                var newVal = new Obrerix.Model.RoomModel();
                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                obj = newVal;
            }
            return obj;
        }

        /// <summary>
        /// Writes an item's description as field 1 and image as field 2, omitting either when null.
        /// </summary>
        private static void Write(Obrerix.Model.ItemModel obj, ProtoBuf.ProtoWriter writer)
        {
            if (obj.GetType() != typeof(Obrerix.Model.ItemModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.ItemModel), obj.GetType());
            {
                string val = obj.Description;
                if (val != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
            {
                string val = obj.Image;
                if (val != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
        }

        /// <summary>
        /// Reads an item's description and image; a null string from the reader leaves the property
        /// unchanged.
        /// </summary>
        private static Obrerix.Model.ItemModel Read(Obrerix.Model.ItemModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ItemModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            string val = reader.ReadString();
                            if (val != null)
                                obj.Description = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ItemModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            string val = reader.ReadString();
                            if (val != null)
                                obj.Image = val;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ItemModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            if (obj == null)
            {
                var newVal = new Obrerix.Model.ItemModel();
                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                obj = newVal;
            }
            return obj;
        }

        /// <summary>
        /// Writes each tag as its own field 1 string and the weight as field 2.
        /// </summary>
        private static void Write(Obrerix.Model.ChallengeModel obj, ProtoBuf.ProtoWriter writer)
        {
            if (obj.GetType() != typeof(Obrerix.Model.ChallengeModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.ChallengeModel), obj.GetType());
            {
                System.Collections.Generic.List<string> val = obj.Tags;
                if (val != null)
                {
                    System.Collections.Generic.List<string>.Enumerator en = val.GetEnumerator();
                    while (en.MoveNext())
                    {
                        string item = en.Current;
                        // Tags are a repeated string field, one header per entry, so a list of 3
                        // tags writes three field 1 strings in order.
                        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                        ProtoBuf.ProtoWriter.WriteString(item, writer);
                    }
                }
            }
            {
                float val = obj.Weight;
                // Weight counts 1f as its default and is omitted then; 2.5f would be written as a
                // fixed 4-byte float.
                if (val != 1f)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Fixed32, writer);
                    ProtoBuf.ProtoWriter.WriteSingle(val, writer);
                }
            }
        }

        /// <summary>
        /// Reads a challenge's tags and weight, creating the ChallengeModel lazily as the other
        /// concrete readers do.
        /// </summary>
        private static Obrerix.Model.ChallengeModel Read(Obrerix.Model.ChallengeModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ChallengeModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            System.Collections.Generic.List<string> val = obj.Tags;
                            System.Collections.Generic.List<string> originalList = val;
                            if (val == null)
                                val = new System.Collections.Generic.List<string>();
                            // Consecutive field 1 strings are consumed in one pass and appended;
                            // tags already in the list stay, so reading into a challenge with 2
                            // tags from 3 entries leaves 5.
                            int listFieldNumber = reader.FieldNumber;
                            do
                            {
                                val.Add(reader.ReadString());
                            }
                            while (reader.TryReadFieldHeader(listFieldNumber));
                            val = originalList == val ? null : val;
                            if (val != null)
                                obj.Tags = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ChallengeModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            float val = reader.ReadSingle();
                            // Weight is set exactly as read; only an absent field 2 leaves the
                            // current value.
                            obj.Weight = val;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ChallengeModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            if (obj == null)
            {
                var newVal = new Obrerix.Model.ChallengeModel();
                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                obj = newVal;
            }
            return obj;
        }

        /// <summary>
        /// Writes an area room entity: a RegionModel as field 3 or a TextModel as field 4 first,
        /// then height as field 1 and width as field 2, each only when non-zero.
        /// </summary>
        private static void Write(Obrerix.Model.AreaRoomEntityModel obj, ProtoBuf.ProtoWriter writer)
        {
            Obrerix.Model.RegionModel region = obj as Obrerix.Model.RegionModel;
            if (region != null)
            {
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.String, writer);
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write(region, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            else
            {
                Obrerix.Model.TextModel text = obj as Obrerix.Model.TextModel;
                if (text != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                    Write(text, writer);
                    ProtoBuf.ProtoWriter.EndSubItem(token, writer);
                }
                else
                {
                    // An object of exactly AreaRoomEntityModel writes no subtype field; other
                    // derived classes are rejected.
                    if (obj.GetType() != typeof(Obrerix.Model.AreaRoomEntityModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.AreaRoomEntityModel), obj.GetType());
                }
            }
            {
                int val = obj.Height;
                if (val != 0)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteInt32(val, writer);
                }
            }
            {
                int val = obj.Width;
                if (val != 0)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteInt32(val, writer);
                }
            }
        }

        /// <summary>
        /// Reads height and width for an area room entity. No instance is created here; it comes
        /// from the caller or from the region or text reader reached through field 3 or 4.
        /// </summary>
        private static Obrerix.Model.AreaRoomEntityModel Read(Obrerix.Model.AreaRoomEntityModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.AreaRoomEntityModel));
                                obj = null;
                            }
                            int val = reader.ReadInt32();
                            obj.Height = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.AreaRoomEntityModel));
                                obj = null;
                            }
                            int val = reader.ReadInt32();
                            obj.Width = val;
                        }
                        continue;
                    case 3:
                        {
                            // A mismatched existing object is swapped for a new RegionModel
                            // through ProtoReader.Merge before the region part is read.
                            if (obj != null && !(obj is Obrerix.Model.RegionModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.AreaRoomEntityModel existing = obj;
                                var created = new Obrerix.Model.RegionModel();
                                ProtoBuf.ProtoReader.NoteObject(created, reader);
                                obj = (Obrerix.Model.AreaRoomEntityModel)ProtoBuf.ProtoReader.Merge(source, existing, created);
                            }
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            Obrerix.Model.RegionModel result = Read((Obrerix.Model.RegionModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    case 4:
                        {
                            // Same replacement step for a TextModel under field 4.
                            if (obj != null && !(obj is Obrerix.Model.TextModel))
                            {
                                ProtoBuf.ProtoReader source = reader;
                                Obrerix.Model.AreaRoomEntityModel existing = obj;
                                var created = new Obrerix.Model.TextModel();
                                ProtoBuf.ProtoReader.NoteObject(created, reader);
                                obj = (Obrerix.Model.AreaRoomEntityModel)ProtoBuf.ProtoReader.Merge(source, existing, created);
                            }
                            ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                            Obrerix.Model.TextModel result = Read((Obrerix.Model.TextModel)obj, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, reader);
                            obj = result;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.AreaRoomEntityModel));
                                obj = null;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            // Reached only when no object was supplied and no subtype field appeared, since an
            // area entity cannot be created at this level.
            if (obj == null)
            {
                ProtoBuf.Meta.TypeModel.ThrowCannotCreateInstance(typeof(Obrerix.Model.AreaRoomEntityModel));
                obj = null;
            }
            return obj;
        }

        /// <summary>
        /// A region adds no fields of its own, so only the exact type is checked and an empty
        /// sub-message results.
        /// </summary>
        private static void Write(Obrerix.Model.RegionModel obj, ProtoBuf.ProtoWriter writer)
        {
            if (obj.GetType() != typeof(Obrerix.Model.RegionModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.RegionModel), obj.GetType());
        }

        /// <summary>
        /// With no known fields every field is skipped; the method's real job is creating the
        /// RegionModel when the area reader passes null.
        /// </summary>
        private static Obrerix.Model.RegionModel Read(Obrerix.Model.RegionModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    default:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.RegionModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            if (obj == null)
            {
                var newVal = new Obrerix.Model.RegionModel();
                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                obj = newVal;
            }
            return obj;
        }

        /// <summary>
        /// Writes text settings as fields 1 to 8. Float fields are omitted at 0f, strings when
        /// null, booleans when false, and alignments at their default value 0.
        /// </summary>
        private static void Write(Obrerix.Model.TextModel obj, ProtoBuf.ProtoWriter writer)
        {
            if (obj.GetType() != typeof(Obrerix.Model.TextModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.TextModel), obj.GetType());
            {
                float val = obj.FontSize;
                if (val != 0f)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Fixed32, writer);
                    ProtoBuf.ProtoWriter.WriteSingle(val, writer);
                }
            }
            {
                string val = obj.Text;
                // Text and Color are stored as plain strings without interpretation; Color is
                // written as whatever string the object holds.
                if (val != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
            {
                float val = obj.LineSpacing;
                if (val != 0f)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Fixed32, writer);
                    ProtoBuf.ProtoWriter.WriteSingle(val, writer);
                }
            }
            {
                string val = obj.Color;
                if (val != null)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
            {
                bool val = obj.Multiline;
                if (val != false)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
                }
            }
            {
                Obrerix.Model.HorizontalAlignment val = obj.HorizontalAlignment;
                // The alignment is written as varint 0, 1 or 2; the default 0 is skipped, and any
                // value outside 0 to 2 raises an enum exception.
                if (val != default(Obrerix.Model.HorizontalAlignment))
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.Variant, writer);
                    switch ((int)val)
                    {
                        case 0:
                            ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                            break;
                        case 1:
                            ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                            break;
                        case 2:
                            ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                            break;
                        default:
                            ProtoBuf.ProtoWriter.ThrowEnumException(writer, val);
                            break;
                    }
                }
            }
            {
                Obrerix.Model.VerticalAlignment val = obj.VerticalAlignment;
                // Vertical alignment uses the same three accepted values and the same default rule
                // under field 7.
                if (val != default(Obrerix.Model.VerticalAlignment))
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, writer);
                    switch ((int)val)
                    {
                        case 0:
                            ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                            break;
                        case 1:
                            ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                            break;
                        case 2:
                            ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                            break;
                        default:
                            ProtoBuf.ProtoWriter.ThrowEnumException(writer, val);
                            break;
                    }
                }
            }
            {
                bool val = obj.Bold;
                // Bold is written only when true.
                if (val != false)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
                }
            }
        }

        /// <summary>
        /// Reads text settings in any order, creating the TextModel on its first field. FontSize
        /// and LineSpacing arrive as fixed 32-bit floats.
        /// </summary>
        private static Obrerix.Model.TextModel Read(Obrerix.Model.TextModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.TextModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            float val = reader.ReadSingle();
                            obj.FontSize = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.TextModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            string val = reader.ReadString();
                            if (val != null)
                                obj.Text = val;
                        }
                        continue;
                    case 3:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.TextModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            float val = reader.ReadSingle();
                            obj.LineSpacing = val;
                        }
                        continue;
                    case 4:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.TextModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            string val = reader.ReadString();
                            if (val != null)
                                obj.Color = val;
                        }
                        continue;
                    case 5:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.TextModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            bool val = reader.ReadBoolean();
                            obj.Multiline = val;
                        }
                        continue;
                    case 6:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.TextModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            Obrerix.Model.HorizontalAlignment val;
                            int token = reader.ReadInt32();
                            // Only 0, 1 and 2 map to alignment values; a stored 3 raises an enum
                            // exception.
                            switch (token)
                            {
                                case 0:
                                case 1:
                                case 2:
                                    val = (Obrerix.Model.HorizontalAlignment)token;
                                    break;
                                default:
                                    reader.ThrowEnumException(typeof(Obrerix.Model.HorizontalAlignment), token);
                                    val = default(Obrerix.Model.HorizontalAlignment);
                                    break;
                            }
                            obj.HorizontalAlignment = val;
                        }
                        continue;
                    case 7:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.TextModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            Obrerix.Model.VerticalAlignment val;
                            int token = reader.ReadInt32();
                            // Vertical alignment accepts the same range 0 to 2 under field 7.
                            switch (token)
                            {
                                case 0:
                                case 1:
                                case 2:
                                    val = (Obrerix.Model.VerticalAlignment)token;
                                    break;
                                default:
                                    reader.ThrowEnumException(typeof(Obrerix.Model.VerticalAlignment), token);
                                    val = default(Obrerix.Model.VerticalAlignment);
                                    break;
                            }
                            obj.VerticalAlignment = val;
                        }
                        continue;
                    case 8:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.TextModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            bool val = reader.ReadBoolean();
                            obj.Bold = val;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.TextModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            if (obj == null)
            {
                var newVal = new Obrerix.Model.TextModel();
                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                obj = newVal;
            }
            return obj;
        }

        /// <summary>
        /// A button adds no fields; only its exact type is checked, giving an empty sub-message
        /// under field 4 of the animation part.
        /// </summary>
        private static void Write(Obrerix.Model.ButtonModel obj, ProtoBuf.ProtoWriter writer)
        {
            if (obj.GetType() != typeof(Obrerix.Model.ButtonModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.ButtonModel), obj.GetType());
        }

        /// <summary>
        /// Skips every field and exists to create the ButtonModel when the animation reader passes
        /// null.
        /// </summary>
        private static Obrerix.Model.ButtonModel Read(Obrerix.Model.ButtonModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    default:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.ButtonModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            if (obj == null)
            {
                var newVal = new Obrerix.Model.ButtonModel();
                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                obj = newVal;
            }
            return obj;
        }

        /// <summary>
        /// Writes a doodad's model string as field 1 and the three flags as fields 2 to 4, each
        /// flag only when true.
        /// </summary>
        private static void Write(Obrerix.Model.DoodadModel obj, ProtoBuf.ProtoWriter writer)
        {
            if (obj.GetType() != typeof(Obrerix.Model.DoodadModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Obrerix.Model.DoodadModel), obj.GetType());
            {
                string val = obj.Model;
                // Model is skipped when null or empty, so an empty Model reads back as whatever
                // the object already holds.
                if (val != null && val != "")
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                    ProtoBuf.ProtoWriter.WriteString(val, writer);
                }
            }
            {
                bool val = obj.Doodad3D;
                if (val != false)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
                }
            }
            {
                bool val = obj.Avatar3D;
                if (val != false)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
                }
            }
            {
                bool val = obj.Closeup3D;
                if (val != false)
                {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteBoolean(val, writer);
                }
            }
        }

        /// <summary>
        /// Reads the model string and the three flags, creating the DoodadModel lazily for the
        /// animation reader.
        /// </summary>
        private static Obrerix.Model.DoodadModel Read(Obrerix.Model.DoodadModel obj, ProtoBuf.ProtoReader reader)
        {
            int fieldNumber;
            while ((fieldNumber = reader.ReadFieldHeader()) > 0)
                switch (fieldNumber)
                {
                    case 1:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.DoodadModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            string val = reader.ReadString();
                            if (val != null)
                                obj.Model = val;
                        }
                        continue;
                    case 2:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.DoodadModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            bool val = reader.ReadBoolean();
                            obj.Doodad3D = val;
                        }
                        continue;
                    case 3:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.DoodadModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            bool val = reader.ReadBoolean();
                            obj.Avatar3D = val;
                        }
                        continue;
                    case 4:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.DoodadModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                            bool val = reader.ReadBoolean();
                            obj.Closeup3D = val;
                        }
                        continue;
                    default:
                        {
                            if (obj == null)
                            {
                                var newVal = new Obrerix.Model.DoodadModel();
                                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                                obj = newVal;
                            }
                        }
                        reader.SkipField();
                        break;
                }
            if (obj == null)
            {
                var newVal = new Obrerix.Model.DoodadModel();
                ProtoBuf.ProtoReader.NoteObject(newVal, reader);
                obj = newVal;
            }
            return obj;
        }

        /// <summary>
        /// Writes a bare HorizontalAlignment for key 15 as field 1, always including value 0.
        /// </summary>
        private static void Write(Obrerix.Model.HorizontalAlignment obj, ProtoBuf.ProtoWriter writer)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            switch ((int)obj)
            {
                case 0:
                    ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                    break;
                case 1:
                    ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                    break;
                case 2:
                    ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                    break;
                default:
                    ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                    break;
            }
        }

        /// <summary>
        /// Reads one Int32 from the current position without a field header; 0 to 2 are accepted
        /// and the incoming obj is not consulted.
        /// </summary>
        private static Obrerix.Model.HorizontalAlignment Read(Obrerix.Model.HorizontalAlignment obj, ProtoBuf.ProtoReader reader)
        {
            Obrerix.Model.HorizontalAlignment val;
            int token = reader.ReadInt32();
            switch (token)
            {
                case 0:
                case 1:
                case 2:
                    val = (Obrerix.Model.HorizontalAlignment)token;
                    break;
                default:
                    reader.ThrowEnumException(typeof(Obrerix.Model.HorizontalAlignment), token);
                    val = default(Obrerix.Model.HorizontalAlignment);
                    break;
            }
            return val;
        }

        /// <summary>
        /// Writes a bare VerticalAlignment for key 16 as field 1, always including value 0.
        /// </summary>
        private static void Write(Obrerix.Model.VerticalAlignment obj, ProtoBuf.ProtoWriter writer)
        {
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            switch ((int)obj)
            {
                case 0:
                    ProtoBuf.ProtoWriter.WriteInt32(0, writer);
                    break;
                case 1:
                    ProtoBuf.ProtoWriter.WriteInt32(1, writer);
                    break;
                case 2:
                    ProtoBuf.ProtoWriter.WriteInt32(2, writer);
                    break;
                default:
                    ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj);
                    break;
            }
        }

        /// <summary>
        /// Reads one Int32 directly; values outside 0 to 2 raise an enum exception.
        /// </summary>
        private static Obrerix.Model.VerticalAlignment Read(Obrerix.Model.VerticalAlignment obj, ProtoBuf.ProtoReader reader)
        {
            Obrerix.Model.VerticalAlignment val;
            int token = reader.ReadInt32();
            switch (token)
            {
                case 0:
                case 1:
                case 2:
                    val = (Obrerix.Model.VerticalAlignment)token;
                    break;
                default:
                    reader.ThrowEnumException(typeof(Obrerix.Model.VerticalAlignment), token);
                    val = default(Obrerix.Model.VerticalAlignment);
                    break;
            }
            return val;
        }

        /// <summary>
        /// Maps a type to the key used by Serialize and Deserialize. Every entity class at indexes
        /// 0 to 10 is sent to key 14, the EntityModel entry, so a top-level TextModel is written
        /// with its full entity envelope and read back through the entity reader. Other types keep
        /// their own index, and a type not in knownTypes gets -1 from Array.IndexOf.
        /// </summary>
        protected override int GetKeyImpl(Type type)
        {
            int index;
            switch (index = Array.IndexOf(knownTypes, type))
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    return 14;
                default:
                    return index;
            }
        }

        /// <summary>
        /// Dispatches a key to the matching Write overload after casting the boxed value; a key
        /// outside 0 to 16 writes nothing.
        /// </summary>
        protected override void Serialize(int key, object value, ProtoBuf.ProtoWriter dest)
        {
            switch (key)
            {
                case 0:
                    Write((Obrerix.Model.AnimationRoomEntityModel)value, dest);
                    break;
                case 1:
                    Write((Obrerix.Model.RoomEntityModel)value, dest);
                    break;
                case 2:
                    Write((Obrerix.Model.ScenarioModel)value, dest);
                    break;
                case 3:
                    Write((Obrerix.Model.RoomModel)value, dest);
                    break;
                case 4:
                    Write((Obrerix.Model.ItemModel)value, dest);
                    break;
                case 5:
                    Write((Obrerix.Model.ChallengeModel)value, dest);
                    break;
                case 6:
                    Write((Obrerix.Model.AreaRoomEntityModel)value, dest);
                    break;
                case 7:
                    Write((Obrerix.Model.RegionModel)value, dest);
                    break;
                case 8:
                    Write((Obrerix.Model.TextModel)value, dest);
                    break;
                case 9:
                    Write((Obrerix.Model.ButtonModel)value, dest);
                    break;
                case 10:
                    Write((Obrerix.Model.DoodadModel)value, dest);
                    break;
                case 11:
                    Write((SpriteAnimations.SpriteAnimation)value, dest);
                    break;
                case 12:
                    Write((SpriteAnimations.SpriteAnimationFrame)value, dest);
                    break;
                case 13:
                    Write((SpriteAnimations.SpriteAnimationType)value, dest);
                    break;
                case 14:
                    // Key 14 writes through the EntityModel writer, which produces the nested
                    // subtype fields needed to recover the concrete type when reading.
                    Write((Obrerix.Model.EntityModel)value, dest);
                    break;
                case 15:
                    Write((Obrerix.Model.HorizontalAlignment)value, dest);
                    break;
                case 16:
                    Write((Obrerix.Model.VerticalAlignment)value, dest);
                    break;
            }
        }

        /// <summary>
        /// Dispatches a key to the matching Read overload; value is the object to fill or null. The
        /// three enum keys go through helpers that unbox or default the value, and a key outside 0
        /// to 16 returns null.
        /// </summary>
        protected override object Deserialize(int key, object value, ProtoBuf.ProtoReader source)
        {
            switch (key)
            {
                case 0:
                    return Read((Obrerix.Model.AnimationRoomEntityModel)value, source);
                case 1:
                    return Read((Obrerix.Model.RoomEntityModel)value, source);
                case 2:
                    return Read((Obrerix.Model.ScenarioModel)value, source);
                case 3:
                    return Read((Obrerix.Model.RoomModel)value, source);
                case 4:
                    return Read((Obrerix.Model.ItemModel)value, source);
                case 5:
                    return Read((Obrerix.Model.ChallengeModel)value, source);
                case 6:
                    return Read((Obrerix.Model.AreaRoomEntityModel)value, source);
                case 7:
                    return Read((Obrerix.Model.RegionModel)value, source);
                case 8:
                    return Read((Obrerix.Model.TextModel)value, source);
                case 9:
                    return Read((Obrerix.Model.ButtonModel)value, source);
                case 10:
                    return Read((Obrerix.Model.DoodadModel)value, source);
                case 11:
                    return Read((SpriteAnimations.SpriteAnimation)value, source);
                case 12:
                    return Read((SpriteAnimations.SpriteAnimationFrame)value, source);
                case 13:
                    return ReadSpriteAnimationType(value, source);
                case 14:
                    // Returns the most derived object the stream describes, such as a RoomModel,
                    // typed as object, so callers cast it to the type they expect.
                    return Read((Obrerix.Model.EntityModel)value, source);
                case 15:
                    return ReadHorizontalAlignment(value, source);
                case 16:
                    return ReadVerticalAlignment(value, source);
                default:
                    return null;
            }
        }
    }
}
