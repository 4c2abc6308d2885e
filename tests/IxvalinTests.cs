/*
 * xUnit tests of the IXVALIN helpers and GUI pieces: reading numbers and booleans from text,
 * whole-element searches in comma-separated lists, the type and action Protocol gives client
 * commands, splitting "::" memory records, the band colours ProgressBarEx paints, a reflective
 * read of Utils' virtual-store property, and a Profile XML round trip. Each test stands alone.
 * Only the Profile test touches disk, and it uses a uniquely named temp file that it removes in
 * finally.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using IXVALIN;
using IXVALIN.Gui;
using RalsaRex;
using Xunit;

namespace RCFgui_Test.Tests
{
    public class IxvalinTests
    {
        [Theory]
        [InlineData("1", true)]
        [InlineData("True", true)]
        [InlineData("on", false)]
        public void NumericToBoolReadsButtonsAndBoolText(string value, bool expected)
        {
            // Only "1" and "True" count as true here, and "on" does not, so ToBool is not a
            // general reader of switch words.
            Assert.Equal(expected, Numeric.ToBool(value));
        }

        [Theory]
        [InlineData("14025.0", true, 14025.0)]
        [InlineData("", false, 0)]
        [InlineData("14.025 MHz", false, 0)]
        public void NumericReadsNumbersInvariantAndZeroOtherwise(string value, bool numeric, double expected)
        {
            Assert.Equal(numeric, Numeric.IsNumeric(value));
            Assert.Equal(expected, Numeric.ToDouble(value, NumberStyles.Number, CultureInfo.InvariantCulture));
        }

        /// <summary>The amp's power meter as AmpControlWindow.cs:365-437 sets it up for 1.5 kW.</summary>
        [Theory]
        [InlineData(1000, "ForestGreen")]
        [InlineData(1300, "Yellow")]
        [InlineData(1600, "Red")]
        public void ProgressBarExPaintsWarningAndOverloadPastTheirThresholds(int value, string colour)
        {
            // Maximum 2000 on a 200-pixel bar is 10 units a pixel, so the smallest case (1000)
            // already fills 100 pixels and the sampled pixel at x = 5 is always inside the filled
            // part.
            using (ProgressBarEx bar = new ProgressBarEx { Size = new Size(200, 20), Maximum = 2000, BackColor = Color.Black, ForeColor = Color.ForestGreen })
            using (Bitmap bmp = new Bitmap(200, 20))
            {
                // With overload at 1500 and warning at 1300, 1000 paints the ForeColor, 1300
                // (exactly on the warning threshold) paints the warning colour and 1600 the
                // overload colour. Because a pixel at the left end shows that colour, the whole
                // filled bar takes the band's colour rather than being shaded by position.
                bar.SetOverload(Color.Red, Color.DarkRed, 1500);
                bar.SetWarning(Color.Yellow, Color.DarkGoldenrod, 1300);
                bar.Value = value;
                bar.DrawToBitmap(bmp, new Rectangle(0, 0, 200, 20));
                // ARGB values are compared because Color equality also weighs whether a colour is
                // named, and a colour read back from a pixel never is.
                Assert.Equal(Color.FromName(colour).ToArgb(), bmp.GetPixel(5, 10).ToArgb());
            }
        }

        [Theory]
        [InlineData("TX,TXd,Test", "TX", true)]
        [InlineData("TXd,Test", "TX", false)]
        [InlineData("TX", "TXd", false)]
        [InlineData("", "TX", false)]
        public void CommaSeparatedValuesMatchWholeElements(string csv, string item, bool expected)
        {
            // The search matches whole elements only. "TX" is found in "TX,TXd,Test" but not in
            // "TXd,Test", and "TXd" is not found in "TX". An empty list contains nothing.
            Assert.Equal(expected, CommaSeparatedValues.Contains(csv, item));
        }

        [Fact]
        public void CommaSeparatedValuesCountAndIndexElements()
        {
            // Splitting empty text yields no elements rather than one empty element. ElementAt is
            // zero-based, and an index past the end (3 in a three-element list) returns "" instead
            // of throwing.
            Assert.Empty(CommaSeparatedValues.Split(""));
            Assert.Equal(3, CommaSeparatedValues.Count("LSB,USB,CW"));
            Assert.Equal("CW", CommaSeparatedValues.ElementAt("LSB,USB,CW", 2));
            Assert.Equal("", CommaSeparatedValues.ElementAt("LSB,USB,CW", 3));
        }

        [Theory]
        [InlineData("post::frequencyb::7000000", Protocol.CommandType.write, Protocol.Action.setfreqb)]
        [InlineData("post::button::TX::1", Protocol.CommandType.write, Protocol.Action.setbutn)]
        [InlineData("post::chat::/clearmem", Protocol.CommandType.admin, Protocol.Action.clearmem)]
        [InlineData("post::chat::/clear", Protocol.CommandType.admin, Protocol.Action.clearchat)]
        [InlineData("post::chat::/free", Protocol.CommandType.super, Protocol.Action.free)]
        [InlineData("post::check::cantune", Protocol.CommandType.allow, Protocol.Action.cantune)]
        [InlineData("post::verify::cantune", Protocol.CommandType.write, Protocol.Action.verifytune)]
        [InlineData("post::chat::/a hello", Protocol.CommandType.read, Protocol.Action.chat_to_admins)]
        [InlineData("GET /skin.png HTTP/1.1", Protocol.CommandType.http, Protocol.Action.http)]
        [InlineData("get memories 0 20", Protocol.CommandType.read, Protocol.Action.memories)]
        public void ProtocolClassifiesClientCommands(string command, Protocol.CommandType type, Protocol.Action action)
        {
            // Both calls classify the same raw text. Slash commands in chat map to admin, super or
            // read by their word, and "/clearmem" is told apart from "/clear". "check" is an allow
            // query while "verify" of the same word is a write. HTTP request lines and plain "get"
            // lines are recognised as well.
            Assert.Equal(type, Protocol.GetType(command));
            Assert.Equal(action, Protocol.GetAction(command));
        }

        [Theory]
        [InlineData("K1ABC::14.025 MHz::14025000::CW", 0, "K1ABC")]
        [InlineData("K1ABC::14.025 MHz::14025000::CW", 3, "CW")]
        [InlineData("A::14.025 MHz::14025000::CW", 0, "A")]
        [InlineData("A::14.025 MHz::14025000::CW", 1, "14.025 MHz")]
        public void ProtocolElementAtSplitsMemoryRecords(string record, int key, string expected)
        {
            // Fields are separated by "::" and the key is a zero-based field index. A one-letter
            // first field such as "A" splits the same way as a full call sign.
            Assert.Equal(expected, Protocol.ElementAt(record, key));
        }

        [Fact]
        public void UtilsVirtualStoreCheckIsFalseWhereTheDriveRootCannotBeWritten()
        {
            // There is no drive C: here, so the test file can't be written at all.
            Assert.False((bool)typeof(MainApp).Assembly.GetType("RCFgui_Test.Utils").GetProperty("IsUsingVirtualStore").GetValue(null));
        }

        [Fact]
        public void ProfileWritesItselfToXmlAndReadsItBack()
        {
            // A GUID in the file name keeps concurrent test runs from sharing one file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "-profile.xml");
            // ClubMode and PrivacyFromGuests are stored as the text "1". After the reload,
            // IsPrivacyFromGuestsEnabled turns that "1" into true.
            Profile p = new Profile { Name = "Hilltop K3", IxvalinUrl = "hilltop", ClubMode = "1", PrivacyFromGuests = "1", IdleTimeout = TimeSpan.FromHours(2) };
            try
            {
                Assert.True(p.SaveXML(path));
                Profile back = Profile.FromXML(path);
                Assert.Equal("Hilltop K3", back.Name);
                Assert.Equal("hilltop", back.IxvalinUrl);
                // GridSquare is never set, so whatever default it has must survive the round trip
                // unchanged.
                Assert.Equal(p.GridSquare, back.GridSquare);
                Assert.Equal(TimeSpan.FromHours(2), back.IdleTimeout);
                Assert.True(back.IsPrivacyFromGuestsEnabled);
                // Text the operator types is saved as typed, XML's special characters too.
                Assert.True(new Profile { Name = "A & B", Description = "<QRV> 20m & 40m", PopUpMessage = "Tom's \"K3\"" }.SaveXML(path));
                back = Profile.FromXML(path);
                // The three fields are joined with "|" so that a single failed assertion shows all
                // three values.
                Assert.Equal("A & B|<QRV> 20m & 40m|Tom's \"K3\"", back.Name + "|" + back.Description + "|" + back.PopUpMessage);
            }
            finally
            {
                // The delete runs even when an assertion fails. The second SaveXML wrote over the
                // first file at the same path, so only one file needs removing.
                File.Delete(path);
            }
        }
    }
}
