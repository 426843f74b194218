/*
 * Declares explicit-layout structs that Module1's Parse* methods fill and Form1 reads to size and
 * locate records, attributes, runs and index entries. The field offsets belong to these structs,
 * not to the on-disk layout. The empty Win32 structs carry only a size.
 */
using System;
using System.Runtime.InteropServices;

// The NTFS structures that Module1's Parse* methods fill, at the offsets they write.
[StructLayout(LayoutKind.Explicit)]
internal struct BOOT
{
	/// <summary>
	/// Filled from bytes 11–12 of the boot sector, per RuleTests.
	/// </summary>
	[FieldOffset(0)] public short BytesPerSector;
	[FieldOffset(2)] public byte SectorsPerCluster;
	[FieldOffset(8)] public long TotalSectors;
	/// <summary>
	/// A cluster number; Record multiplies it by bytes per sector and sectors per cluster.
	/// </summary>
	[FieldOffset(0x10)] public long MFTCluster;
	/// <summary>
	/// Holds a byte count, not the raw boot value: ParseBoot turns 0xf6 into 1024, and Record and
	/// ReadRuns use it directly as a length.
	/// </summary>
	[FieldOffset(0x18)] public int FileRecordSize;
	/// <summary>
	/// Also a byte count: a boot value of 1 cluster becomes 4096 with 4096-byte clusters.
	/// </summary>
	[FieldOffset(0x1c)] public int IndexRecordSize;
}

[StructLayout(LayoutKind.Explicit)]
internal struct EntryHeader
{
	/// <summary>
	/// UsaOffset counts from the record's start; UpdateSequence is the value each 512-byte stride
	/// must end with.
	/// </summary>
	[FieldOffset(0)] public short UsaOffset;
	[FieldOffset(2)] public short UsaCount;
	[FieldOffset(4)] public ushort UpdateSequence;
	[FieldOffset(6)] public ushort LinkCount;
	[FieldOffset(8)] public short AttributeOffset;
	/// <summary>
	/// Bit 2 makes Examine walk the record's index as a directory.
	/// </summary>
	[FieldOffset(10)] public short Flags;
	[FieldOffset(0x10)] public long BaseRecord;
	[FieldOffset(0x18)] public int RecordNumber;
}

[StructLayout(LayoutKind.Explicit)]
internal struct AtrHeader
{
	[FieldOffset(0)] public int Type;
	/// <summary>
	/// Counts from this header to the next; Attributes steps by it.
	/// </summary>
	[FieldOffset(4)] public int Length;
	[FieldOffset(8)] public bool NonResident;
	[FieldOffset(9)] public byte NameLength;
	[FieldOffset(10)] public short NameOffset;
	[FieldOffset(12)] public short Flags;
	[FieldOffset(14)] public short Id;
}

[StructLayout(LayoutKind.Explicit)]
internal struct AtrResident
{
	[FieldOffset(0)] public int ContentLength;
	/// <summary>
	/// Counts from the attribute's start, so callers add the attribute offset.
	/// </summary>
	[FieldOffset(4)] public short ContentOffset;
}

[StructLayout(LayoutKind.Explicit)]
internal struct AtrNonResident
{
	[FieldOffset(0)] public long StartVCN;
	[FieldOffset(8)] public long LastVCN;
	/// <summary>
	/// Counts from the attribute's start, like ContentOffset.
	/// </summary>
	[FieldOffset(0x10)] public short RunListOffset;
	[FieldOffset(0x18)] public long AllocatedSize;
	[FieldOffset(0x20)] public long RealSize;
	[FieldOffset(0x28)] public long InitializedSize;
}

[StructLayout(LayoutKind.Explicit)]
internal struct RunList
{
	/// <summary>
	/// Length is in clusters; Offset holds ParseDataRun's signed delta until Runs replaces it with
	/// an absolute cluster.
	/// </summary>
	[FieldOffset(0)] public long Length;
	[FieldOffset(8)] public long Offset;
}

[StructLayout(LayoutKind.Explicit)]
internal struct SIA
{
	/// <summary>
	/// All four times are FILETIME ticks.
	/// </summary>
	[FieldOffset(0)] public long Creation;
	[FieldOffset(8)] public long Modification;
	[FieldOffset(0x10)] public long MFTChange;
	[FieldOffset(0x18)] public long Access;
	[FieldOffset(0x20)] public long USN;
}

[StructLayout(LayoutKind.Explicit)]
internal struct FNA
{
	[FieldOffset(0)] public int ParentRecord;
	[FieldOffset(8)] public long Creation;
	[FieldOffset(0x10)] public long Modification;
	[FieldOffset(0x18)] public long MFTChange;
	[FieldOffset(0x20)] public long Access;
	[FieldOffset(0x28)] public long AllocatedSize;
	[FieldOffset(0x30)] public long RealSize;
	[FieldOffset(0x38)] public byte NameLength;
	/// <summary>
	/// Namespace 2 is DOS, which Examine passes over when choosing the $FILE_NAME times.
	/// </summary>
	[FieldOffset(0x39)] public byte NameSpace;
}

[StructLayout(LayoutKind.Explicit)]
internal struct INDXRHeader
{
	[FieldOffset(0)] public short UsaOffset;
	[FieldOffset(2)] public short UsaCount;
	[FieldOffset(4)] public ushort UpdateSequence;
	[FieldOffset(8)] public long LSN;
	/// <summary>
	/// Appears only in the torn-block message.
	/// </summary>
	[FieldOffset(0x10)] public long VCN;
}

[StructLayout(LayoutKind.Explicit)]
internal struct INDXNHeader
{
	/// <summary>
	/// Both count from the node header, not from the block's start.
	/// </summary>
	[FieldOffset(0)] public int EntriesOffset;
	[FieldOffset(4)] public int IndexLength;
	[FieldOffset(8)] public int AllocatedSize;
	[FieldOffset(12)] public int Flags;
}

[StructLayout(LayoutKind.Explicit)]
internal struct INDXEntry
{
	/// <summary>
	/// 32 bits of the reference; Examine prints it beside each directory entry.
	/// </summary>
	[FieldOffset(0)] public int MFTReference;
	[FieldOffset(4)] public short EntryLength;
	[FieldOffset(6)] public short ContentLength;
	/// <summary>
	/// Bit 2 marks the entry that ends Node's walk.
	/// </summary>
	[FieldOffset(8)] public int Flags;
}

[StructLayout(LayoutKind.Explicit)]
internal struct ObjIdEntry
{
	[FieldOffset(0)] public short DataOffset;
	[FieldOffset(2)] public short DataLength;
	[FieldOffset(4)] public short EntryLength;
	[FieldOffset(6)] public short KeyLength;
	[FieldOffset(8)] public int Flags;
	[FieldOffset(0xc)] public Guid ObjectId;
	/// <summary>
	/// Compared with the record number taken from the file index.
	/// </summary>
	[FieldOffset(0x1c)] public int MFTReference;
	[FieldOffset(0x20)] public Guid BirthVolumeId;
	[FieldOffset(0x30)] public Guid BirthObjectId;
}

// The Win32 types of Module1's kernel32 imports, at their 64-bit Windows sizes.
[StructLayout(LayoutKind.Explicit, Size = 8)]
internal struct _LARGE_INTEGER
{
	[FieldOffset(0)] public long QuadPart;
}

/// <summary>
/// Size alone matches the Win32 structure; no field is read here.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 592)]
internal struct _WIN32_FIND_DATAW
{
}

[StructLayout(LayoutKind.Explicit, Size = 52)]
internal struct _BY_HANDLE_FILE_INFORMATION
{
	/// <summary>
	/// Matches the Win32 layout: attributes, three FILETIMEs, serial number, size and link count
	/// fill bytes 0–43; only the index halves are read.
	/// </summary>
	[FieldOffset(44)] public uint nFileIndexHigh;
	[FieldOffset(48)] public uint nFileIndexLow;
}

/// <summary>
/// Declares no values.
/// </summary>
internal enum _FILE_INFO_BY_HANDLE_CLASS
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct _OVERLAPPED
{
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct _SECURITY_ATTRIBUTES
{
}
