/*
 * Reads an NTFS volume directly to report on one file or folder. The click handler opens the raw
 * volume named by the path's first two characters. Examine parses the boot sector, asks the file
 * system for the path's MFT record number, and then reads that record from the volume itself.
 * Record, ReadRuns and Read share the volume handle and the boot fields, so boot must be set
 * before any record is read. Record(0) must run while mft is still null; the $DATA runs of that
 * record then locate every other record. Walk and Node hand each index entry to a callback, and
 * all output collects in report until the handler shows it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace fte
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Raw volume handle from CreateFileW; every Read goes through it, and the click handler
		/// closes it after Examine returns.
		/// </summary>
		private unsafe void* volume;
		/// <summary>
		/// Copied from the parsed boot sector; its sector, cluster and record sizes turn record
		/// numbers and run offsets into byte positions.
		/// </summary>
		private BOOT boot;
		/// <summary>
		/// The MFT's own $DATA runs, holding absolute cluster numbers; while null, Record reads
		/// from the boot sector's MFT cluster instead.
		/// </summary>
		private List<RunList> mft;
		private StringBuilder report;

		public Form1()
		{
			InitializeComponent();
		}

		private unsafe void ExamineButton_Click(object sender, EventArgs e)
		{
			// Takes the drive letter and colon, e.g. "X:" from "X:\old.txt", to build the raw
			// device path "\\.\X:".
			string drive = PathBox.Text.Substring(0, 2);
			report = new StringBuilder();
			// Cleared so that Record(0) reads from the MFT cluster rather than through a run list
			// left from an earlier click.
			mft = null;
			volume = Open("\\\\.\\" + drive, 0);
			// -1 is INVALID_HANDLE_VALUE, which CreateFileW returns on failure.
			if (volume == (void*) -1)
			{
				report.AppendLine(drive + " cannot be opened");
			}
			else
			{
				Examine(PathBox.Text, drive);
				Module1.CloseHandle(volume);
			}
			ReportBox.Text = report.ToString();
		}

		private unsafe void Examine(string path, string drive)
		{
			BOOT b;
			_BY_HANDLE_FILE_INFORMATION info;
			EntryHeader ehdr;
			AtrResident atrr;
			SIA sia = new SIA();
			// Both arrays start as four nulls and keep them if no matching attribute is found.
			string[] sitime = new string[4];
			string[] fntime = new string[4];
			// Sector 0 is the boot sector; ParseBoot returns -1 for one it rejects, such as an
			// all-zero sector.
			if (Module1.ParseBoot(&b, Read(0, 512)) == -1)
			{
				report.AppendLine(drive + " is not an NTFS volume");
				return;
			}
			boot = b;
			report.AppendLine("Volume " + drive);
			report.AppendLine("Bytes per sector: " + b.BytesPerSector);
			report.AppendLine("Sectors per cluster: " + b.SectorsPerCluster);
			report.AppendLine("Total sectors: " + b.TotalSectors);
			report.AppendLine("MFT cluster: " + b.MFTCluster);
			report.AppendLine("File record size: " + b.FileRecordSize);
			report.AppendLine("Index record size: " + b.IndexRecordSize);
			// 0x02000000 is FILE_FLAG_BACKUP_SEMANTICS, which lets CreateFileW open a folder as
			// well as a file.
			void* file = Open(path, 0x02000000);
			if (file == (void*) -1)
			{
				report.AppendLine(path + " cannot be opened");
				return;
			}
			Module1.GetFileInformationByHandle(file, &info);
			Module1.CloseHandle(file);
			// The low 48 bits of the file index are the MFT record number, so the top 16 bits of
			// nFileIndexHigh are masked off; e.g. high 0x00050000 and low 42 give 42.
			long number = info.nFileIndexLow | ((long) (info.nFileIndexHigh & 0xffff) << 32);
			report.AppendLine("MFT record of " + path + ": " + number);
			// Record 0 describes the MFT itself; its $DATA (type 0x80) runs then map every other
			// record number, including the one just found.
			byte[] rec = Record(0);
			if (rec == null)
			{
				return;
			}
			mft = Runs(rec, 0x80);
			rec = Record(number);
			if (rec == null)
			{
				return;
			}
			Module1.ParseEntryHeader(&ehdr, rec);
			report.AppendLine("Record number: " + ehdr.RecordNumber);
			report.AppendLine("Flag: " + Module1.ParseFlag(ehdr.Flags));
			report.AppendLine("Links: " + ehdr.LinkCount);
			// Type 0x10 is $STANDARD_INFORMATION, read as resident, so its content starts at the
			// attribute offset plus ContentOffset; if there are several, the last one wins.
			foreach (int off in Attributes(rec, 0x10))
			{
				Module1.ParseAtrResident(&atrr, rec, off);
				Module1.ParseSIA(&sia, rec, off + atrr.ContentOffset);
				sitime = Times(sia.Creation, sia.Modification, sia.MFTChange, sia.Access);
				report.AppendLine("$STANDARD_INFORMATION" + Line(sitime));
			}
			// Type 0x30 is $FILE_NAME; a file can carry several, e.g. a long name and a DOS 8.3
			// name, and each gets its own line.
			foreach (int off in Attributes(rec, 0x30))
			{
				FNA fna = new FNA();
				Module1.ParseAtrResident(&atrr, rec, off);
				string name = Module1.ParseFNA(&fna, rec, off + atrr.ContentOffset);
				string[] t = Times(fna.Creation, fna.Modification, fna.MFTChange, fna.Access);
				report.AppendLine("$FILE_NAME " + name + " (" + Module1.ParseNSpace(fna.NameSpace) + ") parent " + fna.ParentRecord + Line(t));
				// The long name is any but the DOS one.
				if (fna.NameSpace != 2)
				{
					fntime = t;
				}
			}
			// Ranks the four $STANDARD_INFORMATION times against those of the last non-DOS
			// $FILE_NAME.
			report.AppendLine("Order: " + Module1.TimestampOrder(sitime, fntime));
			report.AppendLine("Origin: " + Module1.GuessOriginType(sia.Creation, sia.Modification, sia.MFTChange, sia.Access));
			// Flag 2 marks a directory record; each of its index entries carries a $FILE_NAME key
			// 0x10 bytes past the entry's start.
			if ((ehdr.Flags & 2) != 0)
			{
				Walk(rec, delegate (byte[] blk, int off, INDXEntry idxe)
				{
					FNA fna = new FNA();
					string name = Module1.ParseFNA(&fna, blk, off + 0x10);
					report.AppendLine(idxe.MFTReference + " (" + Module1.ParseNSpace(fna.NameSpace) + ") " + name + Line(Times(fna.Creation, fna.Modification, fna.MFTChange, fna.Access)));
				});
			}
			// Record 11 is $Extend; its index names the $ObjId file, and objid keeps that file's
			// record number, or -1 if no entry matches.
			long objid = -1;
			rec = Record(11);
			if (rec != null)
			{
				Walk(rec, delegate (byte[] blk, int off, INDXEntry idxe)
				{
					FNA fna = new FNA();
					if (Module1.ParseFNA(&fna, blk, off + 0x10) == "$ObjId")
					{
						objid = idxe.MFTReference;
					}
				});
			}
			// Each $ObjId index entry pairs an object ID with a record number; only the entry
			// whose MFTReference equals this file's number is reported.
			rec = (objid == -1) ? null : Record(objid);
			if (rec != null)
			{
				Walk(rec, delegate (byte[] blk, int off, INDXEntry idxe)
				{
					ObjIdEntry objent = new ObjIdEntry();
					Module1.ParseObjIdEntry(&objent, blk, off);
					if (objent.MFTReference == number)
					{
						report.AppendLine("Object ID: " + objent.ObjectId);
						report.AppendLine("Birth volume ID: " + objent.BirthVolumeId);
						report.AppendLine("Birth object ID: " + objent.BirthObjectId);
					}
				});
			}
		}

		private static unsafe void* Open(string name, uint flags)
		{
			fixed (char* p = name)
			{
				// 0x80000000 is GENERIC_READ; share mode 3 allows other readers and writers, so a
				// mounted volume can be opened; the second 3 is OPEN_EXISTING.
				return Module1.CreateFileW(p, 0x80000000, 3, null, 3, flags, null);
			}
		}

		private unsafe byte[] Read(long offset, int size)
		{
			byte[] buf = new byte[size];
			_LARGE_INTEGER distance;
			uint n;
			// Offset is absolute, because move method 0 is FILE_BEGIN; buf starts zeroed.
			distance.QuadPart = offset;
			fixed (byte* p = buf)
			{
				Module1.SetFilePointerEx(volume, distance, null, 0);
				Module1.ReadFile(volume, p, (uint) size, &n, null);
			}
			return buf;
		}

		// Reads through a run list, or gives null past its end.
		private byte[] ReadRuns(List<RunList> runs, long pos, int size)
		{
			// Bytes per cluster, e.g. 512 × 8 = 4096.
			long cluster = boot.BytesPerSector * boot.SectorsPerCluster;
			foreach (RunList run in runs)
			{
				// Each run covers Length clusters of the stream. For example, take runs (2
				// clusters at 100) and (3 at 50), with 4096-byte clusters and pos 10240. The first
				// run covers 8192 bytes, so pos becomes 2048. The read then starts at 50 × 4096 +
				// 2048 = 206848.
				if (pos < run.Length * cluster)
				{
					return Read(run.Offset * cluster + pos, size);
				}
				pos -= run.Length * cluster;
			}
			return null;
		}

		// Reads a FILE record with its fixups done: record 0 from the MFT's first cluster, the
		// others through the MFT's run list. Gives null, said in the report, where it can't.
		private unsafe byte[] Record(long number)
		{
			EntryHeader ehdr;
			// For example, with 1024-byte records, record 42 starts 43008 bytes into the MFT's
			// stream; record 0 starts at MFTCluster × bytes per cluster.
			byte[] rec = (mft == null) ? Read(boot.MFTCluster * boot.BytesPerSector * boot.SectorsPerCluster, boot.FileRecordSize) : ReadRuns(mft, number * boot.FileRecordSize, boot.FileRecordSize);
			// The header is parsed first because it gives the place and length of the update
			// sequence array that the fixups need.
			if (Module1.ParseEntryHeader(&ehdr, rec) == -1)
			{
				report.AppendLine("Record " + number + " is not a FILE record");
				return null;
			}
			if (!Fixup(rec, ehdr.UsaOffset, ehdr.UsaCount, ehdr.UpdateSequence))
			{
				report.AppendLine("Record " + number + " is torn");
				return null;
			}
			return rec;
		}

		// The last two bytes of each 512-byte stride must hold the update sequence number, and
		// get back their bytes from the update sequence array.
		private static unsafe bool Fixup(byte[] buf, short usaOffset, short usaCount, ushort usn)
		{
			fixed (byte* p = buf)
			{
				// Entry 0 of the array is the sequence number itself, so restoring starts with
				// entry 1. For example, a 1024-byte record with UsaCount 3 checks bytes 510–511
				// and 1022–1023, then restores them from usaOffset+2..+5. A mismatch returns false
				// with earlier strides already restored. A count of 0 or 1 checks nothing.
				for (int i = 1; i < usaCount; i++)
				{
					if (Module1.BtoIRev(p + i * 512 - 2, 2) != usn)
					{
						return false;
					}
					buf[i * 512 - 2] = buf[usaOffset + i * 2];
					buf[i * 512 - 1] = buf[usaOffset + i * 2 + 1];
				}
			}
			return true;
		}

		private unsafe List<int> Attributes(byte[] rec, int type)
		{
			List<int> found = new List<int>();
			EntryHeader ehdr;
			AtrHeader atrh;
			Module1.ParseEntryHeader(&ehdr, rec);
			// Steps from header to header by each attribute's Length and stops at the first offset
			// where ParseAtrHeader doesn't return 0; offsets come back in record order.
			for (int off = ehdr.AttributeOffset; Module1.ParseAtrHeader(&atrh, rec, off) == 0; off += atrh.Length)
			{
				if (atrh.Type == type)
				{
					found.Add(off);
				}
			}
			return found;
		}

		// The runs of a non-resident attribute, each run's offset made a cluster number.
		private unsafe List<RunList> Runs(byte[] rec, int type)
		{
			List<RunList> runs = new List<RunList>();
			AtrNonResident atrn;
			RunList run;
			long lcn = 0;
			foreach (int off in Attributes(rec, type))
			{
				// Only attributes that ParseAtrNonResident accepts contribute runs.
				if (Module1.ParseAtrNonResident(&atrn, rec, off) == 0)
				{
					int p = off + atrn.RunListOffset;
					// CalcDataRunSize gives the number of runs; ParseDataRun returns the position
					// of the next one.
					for (int n = Module1.CalcDataRunSize(rec, p); n > 0; n--)
					{
						p = Module1.ParseDataRun(&run, rec, p);
						// Each parsed Offset is a signed delta from the previous run's cluster,
						// and the running sum makes it absolute; e.g. deltas 100 and -16 give
						// clusters 100 and 84.
						lcn += run.Offset;
						run.Offset = lcn;
						runs.Add(run);
					}
				}
			}
			return runs;
		}

		// Hands each entry of a record's index to each: those of its $INDEX_ROOT, then those of
		// each INDX block of its $INDEX_ALLOCATION.
		private unsafe void Walk(byte[] rec, Action<byte[], int, INDXEntry> each)
		{
			AtrResident atrr;
			INDXRHeader idxrh;
			byte[] blk;
			// Type 0x90 is $INDEX_ROOT.
			foreach (int off in Attributes(rec, 0x90))
			{
				// Copied so that the root's node header stands at 0x18, as in an INDX block.
				Module1.ParseAtrResident(&atrr, rec, off);
				// The content lands at blk[8], and its 0x10-byte lead puts the node header at 8 +
				// 0x10 = 0x18; the extra 8 bytes keep the whole content inside the copy.
				blk = new byte[atrr.ContentLength + 8];
				Array.Copy(rec, off + atrr.ContentOffset - 8, blk, 0, blk.Length);
				Node(blk, each);
			}
			// Type 0xa0 is $INDEX_ALLOCATION; without one the list is empty, ReadRuns gives null
			// at once, and only the root is walked.
			List<RunList> runs = Runs(rec, 0xa0);
			for (long pos = 0; (blk = ReadRuns(runs, pos, boot.IndexRecordSize)) != null; pos += boot.IndexRecordSize)
			{
				// Blocks that ParseINDXRHeader rejects are skipped without a report line.
				if (Module1.ParseINDXRHeader(&idxrh, blk) == 0)
				{
					if (Fixup(blk, idxrh.UsaOffset, idxrh.UsaCount, idxrh.UpdateSequence))
					{
						Node(blk, each);
					}
					else
					{
						report.AppendLine("INDX block " + idxrh.VCN + " is torn");
					}
				}
			}
		}

		private unsafe void Node(byte[] blk, Action<byte[], int, INDXEntry> each)
		{
			INDXNHeader idxnh;
			INDXEntry idxe;
			if (Module1.ParseINDXNHeader(&idxnh, blk) == -1)
			{
				return;
			}
			// Node-header offsets count from the header itself at 0x18, so an EntriesOffset of
			// 0x28 puts the first entry at 0x40.
			for (int off = 0x18 + idxnh.EntriesOffset; off < 0x18 + idxnh.IndexLength; off += idxe.EntryLength)
			{
				// Flag 2 marks the node's closing entry, which is not handed out; a failed parse
				// also ends the node.
				if ((Module1.ParseINDXEntry(&idxe, blk, off) == -1) || ((idxe.Flags & 2) != 0))
				{
					return;
				}
				each(blk, off, idxe);
			}
		}

		private static string[] Times(long crtime, long mtime, long ctime, long atime)
		{
			return new string[4] { Time(crtime), Time(mtime), Time(ctime), Time(atime) };
		}

		private static string Time(long t)
		{
			// Times are FILETIME ticks of 100 ns since 1601 UTC; seven fraction digits keep every
			// tick, and the fixed-width, year-first form lets string comparison rank them by time.
			return DateTime.FromFileTimeUtc(t).ToString("yyyy/MM/dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
		}

		private static string Line(string[] t)
		{
			return "  cr " + t[0] + "  m " + t[1] + "  c " + t[2] + "  a " + t[3];
		}
	}
}
