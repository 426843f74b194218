#!/bin/sh
# Makes the sample NTFS volume that the tests and the README's start command read: make-sample.sh IMAGE
# (as root, for the ntfs-3g mount).
set -e
mnt=$(mktemp -d)
repeat()
{
	printf "$1%.0s" $(seq $2)
}
rm -f "$1"
truncate -s 8M "$1"
mkntfs -F -Q -q "$1" >/dev/null 2>&1
ntfs-3g "$1" "$mnt"
# A folder whose index needs INDX blocks, its files with object IDs (object ID, birth volume ID,
# birth object ID, domain ID) enough that $ObjId's $O index needs them too.
mkdir "$mnt/big"
for i in $(seq 10 49)
do
	echo "$i" > "$mnt/big/file$i.txt"
	setfattr -n system.ntfs_object_id -v 0x$(repeat $i 16)$(repeat aa 16)$(repeat bb 8)$(repeat $i 8)$(repeat 00 16) "$mnt/big/file$i.txt"
done
# A file with whole two-second times.
echo old > "$mnt/old.txt"
touch -d '2020-01-02 03:04:06Z' "$mnt/old.txt"
umount "$mnt"
rmdir "$mnt"
