using System.IO;
using BraveRia;
using TorvavoFile;
using Xunit;
using Record = BraveRia.Record;

namespace Tests.BraveRia
{
    public class Pr0fileTests
    {
        // Tags the schema does not know, so every element is read as a Record.
        const string Text = "[Document Name='My Racing Profile' Version=3\r\n"
            + "  [Commands\r\n"
            + "    [Text Value=<11 hello world Target=PC]]\r\n"
            + "  [Devices\r\n"
            + "    [Device Note='it\\'s quoted' Path='C:\\my dir\\\\']]]";

        static string Temp(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void OpenThenSaveLeavesTheFileUnchanged()
        {
            // The saved text must equal the input character for character, CRLFs, quotes and
            // escapes included, so the writer gives back what the reader took.
            string path = Temp(Text);
            Pr0file file = new Pr0file();
            Assert.True(file.Open(path));
            string copy = path + ".pr0";
            Assert.True(file.Save(copy));
            Assert.Equal(Text, File.ReadAllText(copy));
        }

        [Fact]
        public void UnknownElementsSurviveWithTheirValues()
        {
            Pr0file file = new Pr0file();
            Assert.True(file.Open(Temp(Text)));
            Record action = (Record)file.Root.FindChildRecursive("Text");
            // The <11 prefix counts the 11 characters of hello world, which lets the value hold a
            // space; IsBlob marks that form.
            Assert.Equal("hello world", action.Attributes["Value"].String);
            Assert.True(action.Attributes["Value"].IsBlob);
            Record controller = (Record)file.Root.FindChildRecursive("Device");
            // Inside quotes \' reads as ' and \\ as one backslash, so the path's last backslash
            // does not end the quote.
            Assert.Equal("it's quoted", controller.Attributes["Note"].String);
            Assert.Equal("C:\\my dir\\", controller.Attributes["Path"].String);
        }

        [Fact]
        public void MalformedFileFailsWithTheReadersErrorAndNoTree()
        {
            Pr0file file = new Pr0file();
            // Input cut off inside the attributes fails with the reader's message, and no partial
            // tree is kept.
            Assert.False(file.Open(Temp("[Document Name=x")));
            Assert.Equal("Syntax error - attributes should end with '[' or ']'", file.ErrorString);
            Assert.Null(file.Root);
        }
    }
}
