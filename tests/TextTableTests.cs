/*
 * Checks TextTable's ids for tagged texts, its reading of the system table from a jar, and saving
 * and restoring its user table. TextTable keeps its state in statics, so the constructor, which
 * xUnit runs before each test, deserializes an empty stream first. Ids for registered texts start
 * at 1000000, while the system table uses the ids written in its file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using bririlin.unity.ui.ext;
using bririlin.unity.util;
using java.io;
using Xunit;

namespace bririlin.unity.ui.Tests
{
	public class TextTableTests
	{
		public TextTableTests()
		{
			// An empty stream leaves the user table empty.
			TextTable.Deserialize(new InputStream(new MemoryStream()));
		}
		
		[Fact]
		public void RegistGivesOneIdPerTextAndTagAndClearFreesOnlyTheTag()
		{
			TextTable.SetTag("menu");
			int yes = TextTable.Regist("Yes");
			// The same text under the same tag returns the same id; under another tag it gets a
			// new one.
			Assert.Equal(1000000, yes);
			Assert.Equal(yes, TextTable.Regist("Yes"));
			TextTable.SetTag("shop");
			int shopYes = TextTable.Regist("Yes");
			int buy = TextTable.Regist("Buy");
			Assert.Equal(new[] { 1000001, 1000002 }, new[] { shopYes, buy });
			
			// Clear frees only the current tag's entries, and the freed id is given to the next
			// new text.
			TextTable.Clear();
			Assert.Null(TextTable.Get(shopYes));
			Assert.Null(TextTable.Get(buy));
			Assert.Equal("Yes", TextTable.Get(yes));
			Assert.Equal(shopYes, TextTable.Regist("Sell"));
			Assert.Equal("Sell", TextTable.Get(shopYes));
			Assert.Null(TextTable.Get(-1));
			Assert.Null(TextTable.Get(1000099));
		}
		
		[Fact]
		public void LoadReadsTheSystemTableFromAJarAndSkipsBadLines()
		{
			MemoryStream jar = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(jar, ZipArchiveMode.Create, true)) {
				using (StreamWriter writer = new StreamWriter(zip.CreateEntry("strtbl.txt").Open(), new UTF8Encoding(false))) {
					// Each line is id, tag and text split by tabs; a bad id or a line without tabs
					// is skipped, and \n in the text becomes a newline.
					writer.Write("0\tmenu\\ntop\tNew\\nGame\nx\tmenu\tBad id\nno tab\n3\tmenu\tEnd");
				}
			}
			jar.Position = 0;
			TextTable.Load(new JarInflater(jar));
			
			Assert.Equal("New\nGame", TextTable.Get(0));
			Assert.Null(TextTable.Get(1));
			Assert.Null(TextTable.Get(2));
			Assert.Equal("End", TextTable.Get(3));
			Assert.Null(TextTable.Get(4));
		}
		
		[Fact]
		public void SerializeAndDeserializeKeepEveryLiveEntryUnderItsId()
		{
			TextTable.SetTag("a");
			int first = TextTable.Regist("First");
			TextTable.SetTag("b");
			int gone = TextTable.Regist("Gone");
			TextTable.SetTag("a");
			int third = TextTable.Regist("Dritte \u00fc \u3042");
			TextTable.SetTag("b");
			// Clear removes tag b's entries before saving, so "Gone" is not written.
			TextTable.Clear();
			MemoryStream saved = new MemoryStream();
			TextTable.Serialize(new OutputStream(saved));
			
			// Loading an empty stream first shows the values below come from the saved bytes.
			TextTable.Deserialize(new InputStream(new MemoryStream()));
			Assert.Null(TextTable.Get(first));
			TextTable.Deserialize(new InputStream(new MemoryStream(saved.ToArray())));
			Assert.Equal("First", TextTable.Get(first));
			Assert.Null(TextTable.Get(gone));
			Assert.Equal("Dritte \u00fc \u3042", TextTable.Get(third));
			TextTable.SetTag("a");
			// A restored entry keeps its tag, so registering it again returns its old id.
			Assert.Equal(third, TextTable.Regist("Dritte \u00fc \u3042"));
		}
		
		[Fact]
		public void HasFlagNeedsEveryBitOfTheFlag()
		{
			// 0b101 holds 0b100 but lacks the 0b010 in 0b110, and the zero flag passes here.
			Assert.True(WebBoxFlagsExtension.HasFlag((WebBoxFlags)0b101, (WebBoxFlags)0b100));
			Assert.False(WebBoxFlagsExtension.HasFlag((WebBoxFlags)0b101, (WebBoxFlags)0b110));
			Assert.True(WebBoxFlagsExtension.HasFlag((WebBoxFlags)0b101, (WebBoxFlags)0));
		}
	}
}
