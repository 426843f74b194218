/*
 * Reads NTFS on-disk structures out of raw byte buffers and turns some of their values into
 * display text, then starts a Windows Forms window. Most int-returning Parse methods check a
 * signature or a bound. They copy little-endian fields at fixed byte offsets into a
 * caller-supplied struct through raw pointers, and return 0 on success or -1 on rejection, which
 * can leave the struct partly filled. CalcDataRunSize and ParseDataRun walk the packed run list of
 * a non-resident attribute. ParseFlag, ParseNSpace, TimestampOrder and GuessOriginType turn parsed
 * numbers and timestamp strings into labels.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Holds only static members and is never instantiated by the code here.
/// </summary>
internal sealed class Module1
{
	/// <summary>
	/// Every import carries SuppressUnmanagedCodeSecurity, which skips the runtime's security stack
	/// walk on each call. All except GetFileInformationByHandleEx set SetLastError, so
	/// Marshal.GetLastWin32Error can report the native error after a failed call.
	/// </summary>
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint dwMilliseconds);
	/// <summary>
	/// The C runtime exports from msvcrt use Cdecl, where the caller pops the arguments, while the
	/// kernel32 ones use StdCall.
	/// </summary>
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int wcsncat_s(char* strDest, uint numberOfElements, char* strSource, uint count);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int wcsncpy_s(char* strDest, uint numberOfElements, char* strSource, uint count);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int SetFilePointerEx(void* hFile, _LARGE_INTEGER liDistanceToMove, _LARGE_INTEGER* lpNewFilePointer, uint dwMoveMethod);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe void free(void* memblock);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* malloc(uint size);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int FindClose(void* hFindFile);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int FindNextFileW(void* hFindFile, _WIN32_FIND_DATAW* lpFindFileData);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int wcscmp(char* string1, char* string2);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* FindFirstFileW(char* lpFileName, _WIN32_FIND_DATAW* lpFindFileData);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint wcslen(char* str);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetFileInformationByHandle(void* hFile, _BY_HANDLE_FILE_INFORMATION* lpFileInformation);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int GetFileInformationByHandleEx(void* hFile, _FILE_INFO_BY_HANDLE_CLASS FileInformationClass, void* lpFileInformation, uint dwBufferSize);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int DeviceIoControl(void* hDevice, uint dwIoControlCode, void* lpInBuffer, uint nInBufferSize, void* lpOutBuffer, uint nOutBufferSize, uint* lpBytesReturned, _OVERLAPPED* lpOverlapped);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint GetDriveTypeW(char* lpRootPathName);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CloseHandle(void* hObject);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* CreateFileW(char* lpFileName, uint dwDesiredAccess, uint dwShareMode, _SECURITY_ATTRIBUTES* lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, void* hTemplateFile);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* memcpy(void* dest, void* src, uint count);
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
	public static extern unsafe int ReadFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToRead, uint* lpNumberOfBytesRead, _OVERLAPPED* lpOverlapped);

	/// <summary>
	/// Fills a BOOT struct from the first sector of an NTFS volume after checking for the text
	/// "NTFS" at offset 3. Bytes 11-12 (bytes per sector) and byte 13 (sectors per cluster) land at
	/// struct offsets 0 and 2 and are reused below.
	/// </summary>
	internal unsafe static int ParseBoot(BOOT* boot, byte[] sBufArray)
	{
		if (Encoding.ASCII.GetString(sBufArray, 3, 4) != "NTFS")
		{
			return -1;
		}
		*((short*) boot) = BitConverter.ToInt16(sBufArray, 11);
		*((byte*) boot + 2) = sBufArray[13];
		*((long*) ((byte*) boot + 8)) = BitConverter.ToInt64(sBufArray, 40);
		*((long*) ((byte*) boot + 0x10)) = BitConverter.ToInt64(sBufArray, 0x30);
		// Bytes 0x40 and 0x44 are signed. A positive n counts clusters, so the size is bytes per
		// sector × sectors per cluster × n, e.g. 512 × 8 × 1 = 4096. Zero or negative n means
		// 2^|n| bytes, e.g. 0xF6 = -10 gives 1024 and 0 gives 1.
		if ((sbyte) sBufArray[0x40] > 0)
		{
			*((int*) ((byte*) boot + 0x18)) = (*((short*) boot) * *((byte*) boot + 2)) * (sbyte) sBufArray[0x40];
		}
		else
		{
			*((int*) ((byte*) boot + 0x18)) = (int) Math.Pow(2, Math.Abs((sbyte) sBufArray[0x40]));
		}
		// Same rule for the byte at 0x44, stored at struct offset 0x1c.
		if ((sbyte) sBufArray[0x44] > 0)
		{
			*((int*) ((byte*) boot + 0x1c)) = (*((short*) boot) * *((byte*) boot + 2)) * (sbyte) sBufArray[0x44];
		}
		else
		{
			*((int*) ((byte*) boot + 0x1c)) = (int) Math.Pow(2, Math.Abs((sbyte) sBufArray[0x44]));
		}
		return 0;
	}

	/// <summary>
	/// Checks the "FILE" signature of a record and copies its header fields into the struct. Fields
	/// are read from offsets 4, 6, 0x12, 0x14, 0x16, 0x20 and 0x2c.
	/// </summary>
	internal unsafe static int ParseEntryHeader(EntryHeader* ehdr, byte[] rBufArray)
	{
		if (Encoding.ASCII.GetString(rBufArray, 0, 4) != "FILE")
		{
			return -1;
		}
		*((short*) ehdr) = BitConverter.ToInt16(rBufArray, 4);
		*((short*) ((byte*) ehdr + 2)) = BitConverter.ToInt16(rBufArray, 6);
		*((ushort*) ((byte*) ehdr + 6)) = BitConverter.ToUInt16(rBufArray, 0x12);
		*((ushort*) ((byte*) ehdr + 4)) = BitConverter.ToUInt16(rBufArray, *((short*) ehdr));
		*((short*) ((byte*) ehdr + 8)) = BitConverter.ToInt16(rBufArray, 20);
		*((short*) ((byte*) ehdr + 10)) = BitConverter.ToInt16(rBufArray, 0x16);
		*((long*) ((byte*) ehdr + 0x10)) = BitConverter.ToInt64(rBufArray, 0x20);
		*((int*) ((byte*) ehdr + 0x18)) = BitConverter.ToInt32(rBufArray, 0x2c);
		return 0;
	}

	/// <summary>
	/// Reads the common header of the attribute starting at offset. A type of -1 (bytes FF FF FF
	/// FF) ends the attribute list, so the method returns before touching the other fields.
	/// </summary>
	internal unsafe static int ParseAtrHeader(AtrHeader* atrh, byte[] rBufArray, int offset)
	{
		*((int*) atrh) = BitConverter.ToInt32(rBufArray, offset);
		if (*((int*) atrh) == -1)
		{
			return -1;
		}
		*((int*) ((byte*) atrh + 4)) = BitConverter.ToInt32(rBufArray, offset + 4);
		*((bool*) ((byte*) atrh + 8)) = BitConverter.ToBoolean(rBufArray, offset + 8);
		*((byte*) atrh + 9) = rBufArray[offset + 9];
		*((short*) ((byte*) atrh + 10)) = BitConverter.ToInt16(rBufArray, offset + 10);
		*((short*) ((byte*) atrh + 12)) = BitConverter.ToInt16(rBufArray, offset + 12);
		*((short*) ((byte*) atrh + 14)) = BitConverter.ToInt16(rBufArray, offset + 14);
		return 0;
	}

	/// <summary>
	/// For a resident attribute, reads the content length (int at +0x10) and content offset (short
	/// at +0x14), both relative to the attribute start passed as offset. It checks nothing and
	/// always returns 0.
	/// </summary>
	internal unsafe static int ParseAtrResident(AtrResident* atrr, byte[] rBufArray, int offset)
	{
		*((int*) atrr) = BitConverter.ToInt32(rBufArray, offset + 0x10);
		*((short*) ((byte*) atrr + 4)) = BitConverter.ToInt16(rBufArray, offset + 20);
		return 0;
	}

	/// <summary>
	/// Reads the first VCN at +0x10 and rejects any non-resident attribute where it is not 0, so
	/// only an attribute's first extent is parsed. The rejected value stays in the struct.
	/// </summary>
	internal unsafe static int ParseAtrNonResident(AtrNonResident* atrn, byte[] rBufArray, int offset)
	{
		*((long*) atrn) = BitConverter.ToInt64(rBufArray, offset + 0x10);
		if (*((long*) atrn) != 0)
		{
			return -1;
		}
		*((long*) ((byte*) atrn + 8)) = BitConverter.ToInt64(rBufArray, offset + 0x18);
		*((short*) ((byte*) atrn + 0x10)) = BitConverter.ToInt16(rBufArray, offset + 0x20);
		*((long*) ((byte*) atrn + 0x18)) = BitConverter.ToInt64(rBufArray, offset + 40);
		*((long*) ((byte*) atrn + 0x20)) = BitConverter.ToInt64(rBufArray, offset + 0x30);
		*((long*) ((byte*) atrn + 40)) = BitConverter.ToInt64(rBufArray, offset + 0x38);
		return 0;
	}

	/// <summary>
	/// Counts the runs in a run list by hopping over each one: the header's low nibble is the
	/// length field's width and the high nibble the offset field's width, so a run takes 1 + both
	/// widths bytes. Example: bytes 21 18 34 56 11 10 F0 00 hop 4 then 3 bytes, land on 00 and
	/// return 2. The first header is not tested for zero, and the list must end with a zero byte
	/// inside the buffer.
	/// </summary>
	internal static int CalcDataRunSize(byte[] rBufArray, int Offset)
	{
		int i = 0;
		while (true)
		{
			byte offsetBytes = (byte) (rBufArray[Offset] >> 4);
			byte lengthBytes = (byte) (rBufArray[Offset] & 15);
			Offset = ((Offset + offsetBytes) + lengthBytes) + 1;
			i++;
			if (rBufArray[Offset] == 0)
			{
				return i;
			}
		}
	}

	/// <summary>
	/// Decodes one run into a RunList: the length at struct offset 0 and the signed cluster offset
	/// at struct offset 8. It returns the position of the next header. The offset is the raw stored
	/// delta, not added to any earlier run.
	/// </summary>
	internal unsafe static int ParseDataRun(RunList* DataRun, byte[] rBufArray, int Offset)
	{
		*((long*) DataRun) = 0L;
		*((long*) ((byte*) DataRun + 8)) = 0L;
		byte offsetBytes = (byte) (rBufArray[Offset] >> 4);
		byte lengthBytes = (byte) (rBufArray[Offset] & 15);
		// The length is bytes Offset+1 through Offset+lengthBytes, lowest first; header 0x21
		// followed by 18 gives length 0x18 = 24.
		for (int k = lengthBytes; k > 0; k--)
		{
			*((long*) DataRun) = *((long*) DataRun) + ((long) rBufArray[Offset + k] << ((k - 1) * 8));
		}
		// The sign is the top bit of the last offset byte. Example: header 0x11 with bytes 10 F0
		// gives length 16, the fill sets bytes 1 to 7, and adding F0 yields 0xFFFFFFFFFFFFFFF0 =
		// -16.
		if ((rBufArray[(Offset + lengthBytes) + offsetBytes] & 0x80) == 0x80)
		{
			// Fills every byte above the offset width with 0xFF, so that adding the raw bytes
			// afterwards yields the two's-complement negative value.
			for (int k = 8; k > offsetBytes; k--)
			{
				*((long*) ((byte*) DataRun + 8)) = *((long*) ((byte*) DataRun + 8)) + (0xffL << ((k - 1) * 8));
			}
		}
		// The offset bytes follow the length bytes. With header 0x21 and bytes 18 34 56, the
		// offset is 0x5634 and the return value is Offset + 4.
		for (int k = offsetBytes; k > 0; k--)
		{
			*((long*) ((byte*) DataRun + 8)) = *((long*) ((byte*) DataRun + 8)) + ((long) rBufArray[(Offset + lengthBytes) + k] << ((k - 1) * 8));
		}
		return (((Offset + offsetBytes) + lengthBytes) + 1);
	}

	/// <summary>
	/// Copies four consecutive 64-bit values from offset through offset+0x1f, and one more from
	/// offset+0x40, into the SIA struct. It always returns 0.
	/// </summary>
	internal unsafe static short ParseSIA(SIA* sia, byte[] rBufArray, int offset)
	{
		*((long*) sia) = BitConverter.ToInt64(rBufArray, offset);
		*((long*) ((byte*) sia + 8)) = BitConverter.ToInt64(rBufArray, offset + 8);
		*((long*) ((byte*) sia + 0x10)) = BitConverter.ToInt64(rBufArray, offset + 0x10);
		*((long*) ((byte*) sia + 0x18)) = BitConverter.ToInt64(rBufArray, offset + 0x18);
		*((long*) ((byte*) sia + 0x20)) = BitConverter.ToInt64(rBufArray, offset + 0x40);
		return 0;
	}

	/// <summary>
	/// Reads file-name content at offset: the low 32 bits of the parent reference at +0, six 64-bit
	/// values from +8 to +0x37, and the name length in characters from +0x40.
	/// </summary>
	internal unsafe static string ParseFNA(FNA* fna, byte[] rBufArray, int offset)
	{
		*((int*) fna) = BitConverter.ToInt32(rBufArray, offset);
		*((long*) ((byte*) fna + 8)) = BitConverter.ToInt64(rBufArray, offset + 8);
		*((long*) ((byte*) fna + 0x10)) = BitConverter.ToInt64(rBufArray, offset + 0x10);
		*((long*) ((byte*) fna + 0x18)) = BitConverter.ToInt64(rBufArray, offset + 0x18);
		*((long*) ((byte*) fna + 0x20)) = BitConverter.ToInt64(rBufArray, offset + 0x20);
		*((long*) ((byte*) fna + 40)) = BitConverter.ToInt64(rBufArray, offset + 40);
		*((long*) ((byte*) fna + 0x30)) = BitConverter.ToInt64(rBufArray, offset + 0x30);
		*((byte*) fna + 0x38) = rBufArray[offset + 0x40];
		// The UTF-16 name starts at +0x42 and is decoded only when the length is nonzero and the
		// whole name fits; length 5 needs offset + 0x42 + 10 ≤ buffer length. Otherwise "" is
		// returned and the namespace byte at struct offset 0x39 is left unwritten.
		if (((*((byte*) fna + 0x38) > 0) && (*((byte*) fna + 0x38) <= 0xff)) && (((offset + 0x42) + (*((byte*) fna + 0x38) * 2)) <= rBufArray.Length))
		{
			*((byte*) fna + 0x39) = rBufArray[offset + 0x41];
			return Encoding.Unicode.GetString(rBufArray, offset + 0x42, *((byte*) fna + 0x38) * 2);
		}
		return "";
	}

	/// <summary>
	/// The low bit clear adds the [D] prefix, and bit 1 picks Folder over File. Only 0 to 3 match,
	/// so a value like 5 gives "Unknown".
	/// </summary>
	internal static string ParseFlag(short flag)
	{
		if (flag == 0)
		{
			return "[D]File";
		}
		if (flag == 1)
		{
			return "File";
		}
		if (flag == 2)
		{
			return "[D]Folder";
		}
		if (flag == 3)
		{
			return "Folder";
		}
		return "Unknown";
	}

	/// <summary>
	/// 3 labels a name that serves both the Win32 and DOS namespaces; values above 3 give
	/// "Unknown".
	/// </summary>
	internal static string ParseNSpace(byte nspace)
	{
		if (nspace == 0)
		{
			return "POSIX";
		}
		if (nspace == 1)
		{
			return "Win32";
		}
		if (nspace == 2)
		{
			return "DOS";
		}
		if (nspace != 3)
		{
			return "Unknown";
		}
		return "Win32/DOS";
	}

	/// <summary>
	/// Checks the "INDX" signature and copies the index block header: update sequence offset and
	/// count from bytes 4 and 6, the ushort found at that offset, and the 64-bit values at 8 and
	/// 0x10. As with ParseEntryHeader, the indirect read depends on the first field being written
	/// first.
	/// </summary>
	internal unsafe static int ParseINDXRHeader(INDXRHeader* idxrh, byte[] rBufArray)
	{
		if (Encoding.ASCII.GetString(rBufArray, 0, 4) != "INDX")
		{
			return -1;
		}
		*((short*) idxrh) = BitConverter.ToInt16(rBufArray, 4);
		*((short*) ((byte*) idxrh + 2)) = BitConverter.ToInt16(rBufArray, 6);
		*((ushort*) ((byte*) idxrh + 4)) = BitConverter.ToUInt16(rBufArray, *((short*) idxrh));
		*((long*) ((byte*) idxrh + 8)) = BitConverter.ToInt64(rBufArray, 8);
		*((long*) ((byte*) idxrh + 0x10)) = BitConverter.ToInt64(rBufArray, 0x10);
		return 0;
	}

	/// <summary>
	/// Reads the node header at byte 0x18 of an index block, taking the first two fields as signed
	/// 16-bit values. A negative first value is clamped to 0. A second or third value outside
	/// 0..4096 rejects the block before the flags at 0x24 are read.
	/// </summary>
	internal unsafe static int ParseINDXNHeader(INDXNHeader* idxnh, byte[] rBufArray)
	{
		*((int*) idxnh) = BitConverter.ToInt16(rBufArray, 0x18);
		if (*((int*) idxnh) < 0)
		{
			*((int*) idxnh) = 0;
		}
		*((int*) ((byte*) idxnh + 4)) = BitConverter.ToInt16(rBufArray, 0x1c);
		if ((*((int*) ((byte*) idxnh + 4)) > 0x1000) || (*((int*) ((byte*) idxnh + 4)) < 0))
		{
			return -1;
		}
		*((int*) ((byte*) idxnh + 8)) = BitConverter.ToUInt16(rBufArray, 0x20);
		if ((*((int*) ((byte*) idxnh + 8)) > 0x1000) || (*((int*) ((byte*) idxnh + 8)) < 0))
		{
			return -1;
		}
		*((int*) ((byte*) idxnh + 12)) = BitConverter.ToInt32(rBufArray, 0x24);
		return 0;
	}

	/// <summary>
	/// Reads one index entry: the low 32 bits of its file reference, the entry length (+8), the
	/// content length (+10) and the flags (+12). A length outside 0..4096 returns -1 and leaves
	/// later fields unwritten.
	/// </summary>
	internal unsafe static int ParseINDXEntry(INDXEntry* idxe, byte[] rBufArray, int offset)
	{
		*((int*) idxe) = BitConverter.ToInt32(rBufArray, offset);
		*((short*) ((byte*) idxe + 4)) = BitConverter.ToInt16(rBufArray, offset + 8);
		if ((*((short*) ((byte*) idxe + 4)) > 0x1000) || (*((short*) ((byte*) idxe + 4)) < 0))
		{
			return -1;
		}
		*((short*) ((byte*) idxe + 6)) = BitConverter.ToInt16(rBufArray, offset + 10);
		if ((*((short*) ((byte*) idxe + 6)) > 0x1000) || (*((short*) ((byte*) idxe + 6)) < 0))
		{
			return -1;
		}
		*((int*) ((byte*) idxe + 8)) = BitConverter.ToInt32(rBufArray, offset + 12);
		return 0;
	}

	/// <summary>
	/// Reads an object-ID index entry: shorts at +0, +2, +8 and +10, ints at +12 and +0x20, then
	/// three 16-byte identifiers from +0x10, +0x28 and +0x38. No bounds are checked, so the buffer
	/// must hold offset + 0x48 bytes; it always returns 0.
	/// </summary>
	internal unsafe static int ParseObjIdEntry(ObjIdEntry* objid, byte[] rBufArray, int offset)
	{
		*((short*) objid) = BitConverter.ToInt16(rBufArray, offset);
		*((short*) ((byte*) objid + 2)) = BitConverter.ToInt16(rBufArray, offset + 2);
		*((short*) ((byte*) objid + 4)) = BitConverter.ToInt16(rBufArray, offset + 8);
		*((short*) ((byte*) objid + 6)) = BitConverter.ToInt16(rBufArray, offset + 10);
		*((int*) ((byte*) objid + 8)) = BitConverter.ToInt32(rBufArray, offset + 12);
		*((int*) ((byte*) objid + 0x1c)) = BitConverter.ToInt32(rBufArray, offset + 0x20);
		for (int i = 0; i < 0x10; i++)
		{
			*((byte*) objid + 0xc + i) = rBufArray[(offset + 0x10) + i];
			*((byte*) objid + 0x20 + i) = rBufArray[(offset + 40) + i];
			*((byte*) objid + 0x30 + i) = rBufArray[(offset + 0x38) + i];
		}
		return 0;
	}

	/// <summary>
	/// Orders eight timestamp strings, the first four of each array, labeled cr, m, c, a for sitime
	/// and fcr, fm, fc, fa for fntime. Array.Sort compares the text, so the result follows time
	/// order only when the string format sorts that way.
	/// </summary>
	internal static string TimestampOrder(string[] sitime, string[] fntime)
	{
		string result;
		string[] sorted = new string[8] { sitime[0], sitime[1], sitime[2], sitime[3], fntime[0], fntime[1], fntime[2], fntime[3] };
		// Keeps the input order so each sorted value can be traced back to its label by position.
		string[] unsorted = new string[8];

		int i;
		for (i = 0; i < 8; i++)
		{
			unsorted[i] = sorted[i];
		}
		Array.Sort<string>(sorted);
		result = "";
		i = 0;
		while (i < 8)
		{
			// After each match, i advances and the scan continues from the next position, so equal
			// values take their labels in input order. Example: sitime {2,3,3,1} with fntime
			// {0,0,0,0} gives "fcr = fm = fc = fa < a < cr < m = c".
			for (int j = 0; j < 8; j++)
			{
				if (sorted[i] == unsorted[j])
				{
					// Every label after the first gets " = " if its value equals the previous
					// sorted one, otherwise " < ".
					if (i != 0)
					{
						if (sorted[i - 1] == sorted[i])
						{
							result = result + " = ";
						}
						else
						{
							result = result + " < ";
						}
					}
					switch (j)
					{
						case 0:
						{
							result = result + "cr";
							break;
						}
						case 1:
						{
							result = result + "m";
							break;
						}
						case 2:
						{
							result = result + "c";
							break;
						}
						case 3:
						{
							result = result + "a";
							break;
						}
						case 4:
						{
							result = result + "fcr";
							break;
						}
						case 5:
						{
							result = result + "fm";
							break;
						}
						case 6:
						{
							result = result + "fc";
							break;
						}
						case 7:
						{
							result = result + "fa";
							break;
						}
						default:
						{
							result = result + "?";
							break;
						}
					}
					i++;
					// Stops once all eight labels are written, which also ends the outer loop.
					if (i == 8)
					{
						break;
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Builds a number from size bytes at val, lowest byte first. Bytes 34 12 with size 2 give
	/// 0x1234, and FF FF FF FF with size 4 give -1 after the cast. Above size 4, the shift count is
	/// masked to five bits, so byte 4 adds into the low bits again.
	/// </summary>
	internal unsafe static int BtoIRev(byte* val, uint size)
	{
		uint result = 0;
		for (uint i = 0; i < size; i++)
		{
			result = result + ((uint) val[i] << ((int) i * 8));
		}
		return (int) result;
	}

	/// <summary>
	/// Labels timestamps by testing which are exact multiples of fixed steps: 10,000,000
	/// (0x989680), 20,000,000, 100,000, 10,000 and 864,000,000,000. The first match wins, and
	/// "FILETIME" is the fallback.
	/// </summary>
	internal static string GuessOriginType(long crtime, long mtime, long ctime, long atime)
	{
		// ctime below 10,000,000 takes this branch. Example: ctime 5, crtime 300,000, mtime
		// 40,000,000 and atime 864,000,000,000 pass the 100,000, 20,000,000 and 864,000,000,000
		// tests and give "FAT".
		if (ctime < 0x989680L)
		{
			if ((atime < 0x989680L) || (mtime < 0x989680L))
			{
				return "Unknown";
			}
			if ((((crtime % 0x186a0L) == 0L) && ((mtime % 0x1312d00L) == 0L)) && ((atime % 0xc92a69c000L) == 0L))
			{
				return "FAT";
			}
			if ((((crtime % 0x186a0L) == 0L) && ((mtime % 0x186a0L) == 0L)) && ((atime % 0x1312d00L) == 0L))
			{
				return "exFAT";
			}
		}
		else
		{
			// With crtime, mtime and atime all multiples of 10,000,000, a ctime that is also one
			// yields "Unix(POSIX)" before the 20,000,000 test. Example: all three at 30,000,000
			// with ctime 12,345,678 fail that test and also give "Unix(POSIX)".
			if ((((crtime % 0x989680L) == 0L) && ((mtime % 0x989680L) == 0L)) && ((atime % 0x989680L) == 0L))
			{
				if ((ctime % 0x989680L) == 0L)
				{
					return "Unix(POSIX)";
				}
				if ((((crtime % 0x1312d00L) == 0L) && ((mtime % 0x1312d00L) == 0L)) && ((atime % 0x1312d00L) == 0L))
				{
					return "DOS";
				}
				return "Unix(POSIX)";
			}
			if ((((mtime % 0x989680L) == 0L) && ((ctime % 0x989680L) == 0L)) && (mtime == ctime))
			{
				return "Unix(POSIX)->NTFS";
			}
			// Must stay ahead of the 10,000,000 test, since every multiple of 20,000,000 is also a
			// multiple of 10,000,000.
			if ((mtime % 0x1312d00L) == 0L)
			{
				return "FAT/ZIP/LZH->NTFS";
			}
			if ((mtime % 0x989680L) == 0L)
			{
				return "Unix(POSIX)->NTFS->Operation";
			}
			if ((((mtime % 0x186a0L) == 0L) && ((atime % 0x186a0L) != 0L)) && ((ctime % 0x186a0L) != 0L))
			{
				return "exFAT->NTFS";
			}
			if ((((atime % 0x2710L) == 0L) && ((mtime % 0x2710L) == 0L)) && ((crtime % 0x2710L) == 0L))
			{
				return "SYSTEMTIME";
			}
		}
		return "FILETIME";
	}

	/// <summary>
	/// Windows Forms needs the main thread in a single-threaded COM apartment.
	/// </summary>
	[STAThread]
	internal static int Main(string[] args)
	{
		Application.EnableVisualStyles();
		// Both calls must run before the first window is created; this one throws
		// InvalidOperationException otherwise.
		Application.SetCompatibleTextRenderingDefault(false);
		// Runs the message loop until the form closes; the exit code is 0 regardless of what the
		// form did.
		Application.Run(new fte.Form1());
		return 0;
	}
}
