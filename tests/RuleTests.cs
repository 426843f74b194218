/*
 * Checks single Module1 rules on hand-built bytes and values, with no volume.
 */
using System.Text;
using Xunit;

public class RuleTests
{
	[Fact]
	public unsafe void ParseDataRunReadsSignedAndFiveByteOffsets()
	{
		RunList run;
		// Header 0x11 means one length byte and one offset byte: length 16, and 0xf0 read signed
		// is -16, so the next run starts at 3. Header 0x51 means one length byte and five offset
		// bytes, 00 00 00 00 01 = 2^32, so the next run starts at 10. There the top byte 0xff
		// gives -2^32, and the trailing 0 ends the list of three runs.
		byte[] runs = { 0x11, 0x10, 0xf0, 0x51, 0x10, 0, 0, 0, 0, 0x01, 0x51, 0x10, 0, 0, 0, 0, 0xff, 0 };
		Assert.Equal(3, Module1.CalcDataRunSize(runs, 0));
		Assert.Equal(3, Module1.ParseDataRun(&run, runs, 0));
		Assert.Equal(16, run.Length);
		Assert.Equal(-16, run.Offset);
		Assert.Equal(10, Module1.ParseDataRun(&run, runs, 3));
		Assert.Equal(4294967296L, run.Offset);
		Module1.ParseDataRun(&run, runs, 10);
		Assert.Equal(-4294967296L, run.Offset);
	}

	/// <summary>
	/// In FILETIME ticks, 10000000 is one second, 100000 is 10 ms and 864000000000 is one day; each
	/// row pairs such multiples with the origin expected.
	/// </summary>
	[Theory]
	[InlineData(10000000, 10000000, 0, 0, "Unknown")]
	[InlineData(100000, 20000000, 0, 864000000000, "FAT")]
	[InlineData(100000, 10100000, 0, 20000000, "exFAT")]
	[InlineData(10000000, 10000000, 10000000, 10000000, "Unix(POSIX)")]
	[InlineData(20000000, 20000000, 10000001, 20000000, "DOS")]
	[InlineData(10000001, 10000000, 10000000, 10000000, "Unix(POSIX)->NTFS")]
	[InlineData(10000001, 30000000, 10000001, 10000001, "Unix(POSIX)->NTFS->Operation")]
	[InlineData(10000001, 10100000, 10000001, 10000001, "exFAT->NTFS")]
	[InlineData(10010000, 10010000, 10000001, 10010000, "SYSTEMTIME")]
	[InlineData(10000001, 10000001, 10000001, 10000001, "FILETIME")]
	public void GuessOriginTypeTakesTheCoarsestUnit(long crtime, long mtime, long ctime, long atime, string origin)
	{
		Assert.Equal(origin, Module1.GuessOriginType(crtime, mtime, ctime, atime));
	}

	[Fact]
	public unsafe void ParseBootSizesRecordsFromPositiveAndNegativeCounts()
	{
		BOOT boot;
		byte[] sector = new byte[512];
		Encoding.ASCII.GetBytes("NTFS").CopyTo(sector, 3);
		// Bytes 11–12, little-endian, give 0x0200 = 512 bytes per sector, and byte 13 gives 8
		// sectors per cluster, so clusters are 4096 bytes.
		sector[12] = 2;
		sector[13] = 8;
		// 0xf6 as a signed byte is -10, meaning 2^10 = 1024 bytes; the positive 1 at 0x44 counts
		// clusters, giving 4096 bytes.
		sector[0x40] = 0xf6;
		sector[0x44] = 1;
		Assert.Equal(0, Module1.ParseBoot(&boot, sector));
		Assert.Equal(1024, boot.FileRecordSize);
		Assert.Equal(4096, boot.IndexRecordSize);
	}

	[Fact]
	public void TimestampOrderJoinsEqualTimes()
	{
		// The five times equal to "1" are joined by "=", then the two "2"s, then "3".
		string[] sitime = { "2", "1", "2", "3" };
		string[] fntime = { "1", "1", "1", "1" };
		Assert.Equal("m = fcr = fm = fc = fa < cr = c < a", Module1.TimestampOrder(sitime, fntime));
	}
}
