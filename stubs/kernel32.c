/* Stand-in for Windows' kernel32.dll under Mono on Linux: the five calls that fte.Form1 makes
 * (CreateFileW, SetFilePointerEx, ReadFile, GetFileInformationByHandle, CloseHandle), no others.
 * The NTFS image file named by the environment variable FTE_DRIVE_X stands for drive X: (one
 * variable a drive letter). "\\.\X:" opens that image read-only as the volume; a path "X:\dir\name"
 * is looked up in the image with libntfs-3g, and its handle answers that file's MFT reference. */
#include <fcntl.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <ntfs-3g/types.h>
#include <ntfs-3g/volume.h>
#include <ntfs-3g/dir.h>
#include <ntfs-3g/unistr.h>

#define INVALID_HANDLE_VALUE ((void *) -1)

typedef struct
{
	int fd;			/* the image for a volume's handle, -1 for a file's */
	uint64_t reference;	/* a file's MFT record number and sequence number */
} handle;

typedef struct
{
	uint32_t unread[11];
	uint32_t nFileIndexHigh;
	uint32_t nFileIndexLow;
} by_handle_file_information;

void *CreateFileW(const uint16_t *name, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, void *template)
{
	char variable[] = "FTE_DRIVE_X";
	int volume = name[0] == '\\';
	const uint16_t *drive = volume ? name + 4 : name;
	const char *image;
	char *path = NULL;
	int length = 0;
	handle *h;
	ntfs_volume *vol;
	ntfs_inode *ni = NULL;

	variable[10] = drive[0] & ~0x20;
	image = getenv(variable);
	if (image == NULL || drive[1] != ':')
		return INVALID_HANDLE_VALUE;
	h = malloc(sizeof(handle));
	h->fd = -1;
	if (volume)
	{
		h->fd = open(image, O_RDONLY);
		if (h->fd >= 0)
			return h;
	}
	else if ((vol = ntfs_mount(image, NTFS_MNT_RDONLY)) != NULL)
	{
		while (drive[2 + length])
			length++;
		if (ntfs_ucstombs((const ntfschar *) drive + 2, length, &path, 0) >= 0)
		{
			for (char *c = path; *c; c++)
				if (*c == '\\')
					*c = '/';
			ni = ntfs_pathname_to_inode(vol, NULL, path);
		}
		if (ni != NULL)
		{
			h->reference = MK_MREF(ni->mft_no, le16_to_cpu(ni->mrec->sequence_number));
			ntfs_inode_close(ni);
		}
		free(path);
		ntfs_umount(vol, FALSE);
		if (ni != NULL)
			return h;
	}
	free(h);
	return INVALID_HANDLE_VALUE;
}

int SetFilePointerEx(handle *h, int64_t distance, int64_t *position, uint32_t method)
{
	off_t at = lseek(h->fd, distance, method);
	if (position != NULL)
		*position = at;
	return at >= 0;
}

int ReadFile(handle *h, void *buffer, uint32_t size, uint32_t *read_size, void *overlapped)
{
	ssize_t n = read(h->fd, buffer, size);
	if (read_size != NULL)
		*read_size = n < 0 ? 0 : n;
	return n >= 0;
}

int GetFileInformationByHandle(handle *h, by_handle_file_information *info)
{
	memset(info, 0, sizeof(*info));
	info->nFileIndexHigh = h->reference >> 32;
	info->nFileIndexLow = (uint32_t) h->reference;
	return 1;
}

int CloseHandle(handle *h)
{
	if (h->fd >= 0)
		close(h->fd);
	free(h);
	return 1;
}
