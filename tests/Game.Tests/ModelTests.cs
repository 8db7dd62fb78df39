/*
 * Checks that scenario and room models come back unchanged from XML and from a binary format, and
 * that the localization helpers read gettext .mo data and write .pot text. BuildScenario and
 * BuildRoom fill models with distinctive values, and AssertScenario and AssertRoom check each
 * value after the round trip, including the links back to the owning scenario and room. The room
 * is built against the scenario that was already read back, so its Scenario link can be checked by
 * reference. BuildMo assembles a .mo byte image from alternating original and translation strings
 * for the localization test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Obrerix.Model;
using Obrerix.Serialization;
using SpriteAnimations;
using Xunit;

namespace Game.Tests
{
    using HorizontalAlignment = Obrerix.Model.HorizontalAlignment;

    public class ModelTests
    {
        /// <summary>
        /// One item and two challenges; the second challenge keeps whatever Create gives it, and
        /// AssertScenario expects that to read back as weight 1 with no tags.
        /// </summary>
        private static ScenarioModel BuildScenario()
        {
            var scenario = ScenarioModel.Create();
            scenario.StartingRoom = "hall";
            var item = ItemModel.Create(scenario);
            item.Id = "key";
            item.Description = "A rusty key";
            item.Image = "key.png";
            var challenge = ChallengeModel.Create(scenario);
            challenge.Tags.Add("math");
            challenge.Tags.Add("easy");
            challenge.Weight = 2.5f;
            ChallengeModel.Create(scenario);
            return scenario;
        }

        /// <summary>
        /// One entity of each of four kinds, in the order AssertRoom expects when it casts
        /// RoomEntities by index.
        /// </summary>
        private static RoomModel BuildRoom(ScenarioModel scenario)
        {
            var room = RoomModel.Create(scenario);
            room.Id = "hall";
            room.Scrollable = false;
            var doodad = DoodadModel.Create(room);
            doodad.X = 10;
            var idle = new SpriteAnimation { Id = "Idle", AnimationType = SpriteAnimationType.PingPong, Framerate = 8 };
            idle.CreateFrame("idle0");
            // Only the second frame gets a duration, so the first frame's default is also
            // round-tripped; AssertRoom expects it as "idle0:1".
            idle.CreateFrame("idle1", 3);
            doodad.Animations.Add(idle);
            var button = ButtonModel.Create(room);
            button.AnimationOn.CreateFrame("on");
            var region = RegionModel.Create(room);
            region.Width = 40;
            var text = TextModel.Create(room);
            text.Text = "Welcome";
            text.HorizontalAlignment = HorizontalAlignment.Center;
            return room;
        }

        private static void AssertScenario(ScenarioModel scenario)
        {
            Assert.Equal("hall", scenario.StartingRoom);
            // Assert.Single also fails if the round trip dropped or duplicated the item.
            var item = Assert.Single(scenario.Items);
            Assert.Equal(new[] { "key", "A rusty key", "key.png" }, new[] { item.Id, item.Description, item.Image });
            Assert.Same(scenario, item.Scenario);
            Assert.Equal(new[] { "math", "easy" }, scenario.Challenges[0].Tags);
            // The second challenge's weight was never set, so 1 is what an unset weight reads back
            // as.
            Assert.Equal(new[] { 2.5f, 1f }, scenario.Challenges.Select(challenge => challenge.Weight));
        }

        private static void AssertRoom(RoomModel room, ScenarioModel scenario)
        {
            Assert.Same(scenario, room.Scenario);
            Assert.False(room.Scrollable);
            // Order matters, because the following lines cast entities by position.
            Assert.Equal(new[] { typeof(DoodadModel), typeof(ButtonModel), typeof(RegionModel), typeof(TextModel) }, room.RoomEntities.Select(entity => entity.GetType()));
            Assert.All(room.RoomEntities, entity => Assert.Same(room, entity.Room));
            var doodad = (DoodadModel)room.RoomEntities[0];
            var idle = Assert.Single(doodad.Animations);
            Assert.Equal(10, doodad.X);
            Assert.Equal(new object[] { "Idle", SpriteAnimationType.PingPong, 8 }, new object[] { idle.Id, idle.AnimationType, idle.Framerate });
            // Frames are flattened to "image:duration" so order, images and durations are checked
            // in one comparison.
            Assert.Equal(new[] { "idle0:1", "idle1:3" }, idle.Frames.Select(frame => frame.Image + ":" + frame.Duration));
            Assert.Equal("on", ((ButtonModel)room.RoomEntities[1]).AnimationOn.Frames.Single().Image);
            Assert.Equal(40, ((RegionModel)room.RoomEntities[2]).Width);
            var text = (TextModel)room.RoomEntities[3];
            Assert.Equal("Welcome", text.Text);
            Assert.Equal(HorizontalAlignment.Center, text.HorizontalAlignment);
        }

        [Fact]
        public void ScenarioAndRoomGoThroughXml()
        {
            var scenario = ScenarioSerializer.FromXml(ScenarioSerializer.ToXml(BuildScenario()));
            AssertScenario(scenario);

            // The room's Scenario link is compared with Assert.Same, so the room must be built and
            // read back with this deserialized scenario, not a fresh one.
            var room = RoomSerializer.FromXml(scenario, RoomSerializer.ToXml(BuildRoom(scenario)));
            AssertRoom(room, scenario);
        }

        [Fact]
        public void ScenarioAndRoomGoThroughTheCompiledBinaryModel()
        {
            // The binary path leaves the decode to a callback; this serializer is asked for the
            // exact model type, with null as its second argument.
            var model = new Obrerix.Data.Serializer();
            var scenario = ScenarioSerializer.FromBinary(ScenarioSerializer.ToBinary(BuildScenario()),
                stream => (ScenarioModel)model.Deserialize(stream, null, typeof(ScenarioModel)));
            AssertScenario(scenario);

            var room = RoomSerializer.FromBinary(scenario, RoomSerializer.ToBinary(BuildRoom(scenario)),
                stream => (RoomModel)model.Deserialize(stream, null, typeof(RoomModel)));
            AssertRoom(room, scenario);
        }

        // Writes a GNU gettext .mo file: header, then the original and translation tables, then the strings.
        internal static byte[] BuildMo(params string[] pairs)
        {
            // Pairs alternate original and translation, so count is the number of pairs, and an
            // odd last string is ignored. The header takes 28 bytes (seven uints), and each of the
            // two tables holds count entries of length and offset (8 bytes each). The strings
            // therefore start at 28 + 16·count, which is 76 for the three pairs in the test.
            var count = pairs.Length / 2;
            var strings = new MemoryStream();
            var tables = new uint[count * 4];
            var stringsStart = (uint)(28 + count * 16);
            // All originals are written first (column 0), then all translations. Entry i of column
            // c lands at uint index (c·count + i)·2, so the two tables sit back to back in the
            // order the header points to.
            for (var column = 0; column < 2; column++)
            {
                for (var i = 0; i < count; i++)
                {
                    var bytes = Encoding.UTF8.GetBytes(pairs[i * 2 + column]);
                    tables[(column * count + i) * 2] = (uint)bytes.Length;
                    // Offsets are absolute in the file: stringsStart plus the bytes written so
                    // far. The length excludes the zero byte written after each string.
                    tables[(column * count + i) * 2 + 1] = stringsStart + (uint)strings.Length;
                    strings.Write(bytes, 0, bytes.Length);
                    strings.WriteByte(0);
                }
            }
            var mo = new MemoryStream();
            var writer = new BinaryWriter(mo);
            // The header holds the magic number, revision 0, the string count, the original table
            // at 28, the translation table at 28 + 8·count, a hash table of size 0, and the hash
            // offset. BinaryWriter writes each value little-endian.
            foreach (var value in new uint[] { 0x950412de, 0, (uint)count, 28, (uint)(28 + count * 8), 0, stringsStart })
            {
                writer.Write(value);
            }
            foreach (var value in tables)
            {
                writer.Write(value);
            }
            writer.Write(strings.ToArray());
            return mo.ToArray();
        }

        [Fact]
        public void LocalizationReadsMoAndWritesPot()
        {
            // The first pair is the header entry with an empty msgid, and the expected table
            // leaves it out.
            var mo = BuildMo("", "Content-Type: text/plain; charset=UTF-8\n", "Hello", "Olá", "Yes", "Sim");
            var table = Localization.ParseMO(new MemoryStream(mo));

            Assert.Equal(new Dictionary<string, string> { { "Hello", "Olá" }, { "Yes", "Sim" } }, table);

            var pot = Localization.CreatePOT(new[] { "Hello", "Yes" });
            // Each id gets an empty msgstr and a blank line after it, joined with
            // Environment.NewLine.
            Assert.Equal("msgid \"Hello\"\nmsgstr \"\"\n\nmsgid \"Yes\"\nmsgstr \"\"\n\n".Replace("\n", Environment.NewLine), pot);
            // A quote, a backslash and a newline in the id must come out escaped as \", \\ and \n.
            Assert.StartsWith(@"msgid ""Say \""hi\"" \\ bye\n""", Localization.CreatePOT(new[] { "Say \"hi\" \\ bye\n" }));
        }
    }
}
