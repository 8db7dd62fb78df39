/*
 * A rectangular room entity that shows a string with font size, line spacing, color, bold,
 * multiline and two alignment settings, whose enums are declared beside it. Create adds it to a
 * room and sets its Room link.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

namespace Obrerix.Model
{
    [ProtoContract]
    public class TextModel : AreaRoomEntityModel
    {
        public TextModel()
        {
            Id = "text";
            FontSize = 30f;
            LineSpacing = 20f;
            Text = string.Empty;
            // Color is kept as a string and is not parsed here.
            Color = "#000000";
            Multiline = false;
            Bold = false;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// Members whose DefaultValue matches the constructor (Bold, Multiline and both alignments)
        /// are left out of XML at their defaults; FontSize, LineSpacing and Color have none and are
        /// always written.
        /// </summary>
        [ProtoMember(8)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Bold { get; set; }

        [ProtoMember(4)]
        [XmlAttribute]
        public string Color { get; set; }

        [ProtoMember(1)]
        [XmlAttribute]
        public float FontSize { get; set; }

        /// <summary>
        /// XmlSerializer writes the enum member name, such as Center, while protobuf writes its
        /// underlying number, so reordering the enum members changes binary data.
        /// </summary>
        [ProtoMember(6)]
        [XmlAttribute]
        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment HorizontalAlignment { get; set; }

        [ProtoMember(3)]
        [XmlAttribute]
        public float LineSpacing { get; set; }

        [ProtoMember(5)]
        [XmlAttribute]
        [DefaultValue(false)]
        public bool Multiline { get; set; }

        /// <summary>
        /// An element rather than an attribute, so the text is written as element content.
        /// </summary>
        [ProtoMember(2)]
        [XmlElement]
        public string Text { get; set; }

        [ProtoMember(7)]
        [XmlAttribute]
        [DefaultValue(VerticalAlignment.Top)]
        public VerticalAlignment VerticalAlignment { get; set; }

        public static TextModel Create(RoomModel room)
        {
            var entity = new TextModel();
            room.RoomEntities.Add(entity);
            entity.Initialize(room);
            return entity;
        }
    }

    /// <summary>
    /// Specifies the horizontal alignment of the text.
    /// </summary>
    [ProtoContract]
    public enum HorizontalAlignment
    {
        /// <summary>
        /// Left alignment.
        /// </summary>
        [ProtoEnum]
        Left,

        /// <summary>
        /// Center alignment.
        /// </summary>
        [ProtoEnum]
        Center,

        /// <summary>
        /// Right alignment.
        /// </summary>
        [ProtoEnum]
        Right
    }

    /// <summary>
    /// Specifies the vertical alignment of the text.
    /// </summary>
    [ProtoContract]
    public enum VerticalAlignment
    {
        /// <summary>
        /// Top alignment.
        /// </summary>
        [ProtoEnum]
        Top,

        /// <summary>
        /// Middle alignment.
        /// </summary>
        [ProtoEnum]
        Middle,

        /// <summary>
        /// Bottom alignment.
        /// </summary>
        [ProtoEnum]
        Bottom
    }
}
