/*
 * Stand-in for Windows' kernel32.dll under Mono on Linux (built as libkernel32.so, reached through the
 * dllmap in PnPCommonMgd.dll.config): LockFileEx and UnlockFileEx, which FileLock declares. Under Mono
 * a SafeFileHandle holds the Unix file descriptor. The byte range is locked with fcntl's
 * open-file-description locks: like a Windows lock, one belongs to its handle rather than to the
 * process, and it ends when the handle is closed.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <string.h>

#define LOCKFILE_FAIL_IMMEDIATELY 0x1
#define LOCKFILE_EXCLUSIVE_LOCK 0x2

/* The managed NativeOverlapped: two pointer-sized fields, the 32-bit offset halves, an event. */
typedef struct
{
    intptr_t internalLow;
    intptr_t internalHigh;
    uint32_t offsetLow;
    uint32_t offsetHigh;
    intptr_t eventHandle;
} Overlapped;

static int lock_range(intptr_t hFile, short type, int wait, uint32_t low, uint32_t high, const Overlapped *overlapped)
{
    struct flock range;
    int result;
    memset(&range, 0, sizeof range);
    range.l_type = type;
    range.l_whence = SEEK_SET;
    range.l_start = (off_t)(((uint64_t)overlapped->offsetHigh << 32) | overlapped->offsetLow);
    range.l_len = (off_t)(((uint64_t)high << 32) | low);
    do
        result = fcntl((int)hFile, wait ? F_OFD_SETLKW : F_OFD_SETLK, &range);
    while (result == -1 && errno == EINTR);
    return result == 0;
}

int LockFileEx(intptr_t hFile, uint32_t dwFlags, uint32_t dwReserved, uint32_t nNumberOfBytesToLockLow,
               uint32_t nNumberOfBytesToLockHigh, const Overlapped *lpOverlapped)
{
    return lock_range(hFile, (dwFlags & LOCKFILE_EXCLUSIVE_LOCK) ? F_WRLCK : F_RDLCK,
                      !(dwFlags & LOCKFILE_FAIL_IMMEDIATELY), nNumberOfBytesToLockLow, nNumberOfBytesToLockHigh,
                      lpOverlapped);
}

int UnlockFileEx(intptr_t hFile, uint32_t dwReserved, uint32_t nNumberOfBytesToUnlockLow,
                 uint32_t nNumberOfBytesToUnlockHigh, const Overlapped *lpOverlapped)
{
    return lock_range(hFile, F_UNLCK, 0, nNumberOfBytesToUnlockLow, nNumberOfBytesToUnlockHigh, lpOverlapped);
}
