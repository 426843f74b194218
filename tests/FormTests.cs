/*
 * Drives the form as a user would: each test sets the path box, clicks Examine and checks the
 * report, using either the sample volume X: or an image written for drive Y: through FTE_DRIVE_Y.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

// Drive X: is the sample volume that tests/run makes; drive Y: is an image that a test writes.
public class FormTests
{
	private static string Examine(string path)
	{
		using (fte.Form1 form = new fte.Form1())
		{
			// Shown first because PerformClick does nothing for a button that can't be selected.
			form.Show();
			form.PathBox.Text = path;
			form.ExamineButton.PerformClick();
			return form.ReportBox.Text;
		}
	}

	private static string ExamineOnY(byte[] image, string path)
	{
		string file = Path.GetTempFileName();
		File.WriteAllBytes(file, image);
		Environment.SetEnvironmentVariable("FTE_DRIVE_Y", file);
		return Examine(path);
	}

	private static unsafe long StandInRecordNumber(string path)
	{
		_BY_HANDLE_FILE_INFORMATION info;
		fixed (char* p = path)
		{
			void* h = Module1.CreateFileW(p, 0x80000000, 3, null, 3, 0x02000000, null);
			Module1.GetFileInformationByHandle(h, &info);
			Module1.CloseHandle(h);
		}
		// Only the low 32 bits of the file index, which equal the record number while it stays
		// below 2^32.
		return info.nFileIndexLow;
	}

	[Fact]
	public void ExaminesAFile()
	{
		string report = Examine(@"X:\old.txt");
		long number = StandInRecordNumber(@"X:\old.txt");
		Assert.Contains("File record size: 1024", report);
		Assert.Contains(@"MFT record of X:\old.txt: " + number, report);
		Assert.Contains("Record number: " + number, report);
		Assert.Contains("Flag: File", report);
		Assert.Contains("$FILE_NAME old.txt (POSIX) parent 5", report);
		Assert.Contains("m 2020/01/02 03:04:06.0000000  c ", report);
		Assert.Contains("Order: m = a < ", report);
		Assert.Contains("Origin: FAT/ZIP/LZH->NTFS", report);
	}

	[Fact]
	public void RefusesAVolumeThatIsNotNtfs()
	{
		// ParseBoot rejects the all-zero image, so the report is that single line; Trim drops
		// AppendLine's line break.
		Assert.Equal("Y: is not an NTFS volume", ExamineOnY(new byte[4096], @"Y:\old.txt").Trim());
	}

	[Fact]
	public void ListsAFoldersEntriesFromItsIndxBlocks()
	{
		string report = Examine(@"X:\big");
		// Every name from file10 to file49 must appear as a POSIX entry followed by its times.
		for (int i = 10; i < 50; i++)
		{
			Assert.Contains(" (POSIX) file" + i + ".txt  cr ", report);
		}
	}

	[Fact]
	public void ShowsAFilesObjectId()
	{
		string report = Examine(@"X:\big\file23.txt");
		Assert.Contains("Object ID: 23232323-2323-2323-2323-232323232323", report);
		Assert.Contains("Birth volume ID: aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaaa", report);
		Assert.Contains("Birth object ID: bbbbbbbb-bbbb-bbbb-2323-232323232323", report);
	}

	[Fact]
	public void SaysAnIndxBlockIsTorn()
	{
		byte[] image = File.ReadAllBytes(Environment.GetEnvironmentVariable("FTE_DRIVE_X"));
		// Tears the INDX blocks of $ObjId's $O index, the only ones holding birth volume IDs.
		for (int at = 0; at < image.Length; at += 4096)
		{
			// BitConverter.ToString joins bytes with hyphens, so this finds 16 bytes of 0xAA in a
			// row. Byte 510 is one of the two check bytes at the end of the block's first 512-byte
			// stride. Flipping one of its bits makes Fixup's comparison fail.
			if ((Encoding.ASCII.GetString(image, at, 4) == "INDX") && BitConverter.ToString(image, at, 4096).Contains("AA-AA-AA-AA-AA-AA-AA-AA-AA-AA-AA-AA-AA-AA-AA-AA"))
			{
				image[at + 510] ^= 1;
			}
		}
		string report = ExamineOnY(image, @"Y:\big\file23.txt");
		Assert.Contains(" is torn", report);
		// With the blocks torn, no $ObjId entry is read, so no object ID line appears.
		Assert.DoesNotContain("Object ID", report);
	}
}
