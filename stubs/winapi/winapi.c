/* Stand-in for the Windows HID stack and one 2.4 GHz receiver, so that DraviLor runs off Windows.
 * Mono maps kernel32.dll, hid.dll, setupapi.dll and user32.dll to this library (src/App.config);
 * it answers only the calls DraviLor makes, with the data layouts Windows uses.
 *
 * The receiver is plugged in while the file named by RECEIVER_FILE exists. Its first line is
 * "vvvv:pppp" (hex), then optionally the milliseconds after a bind command at which a keyboard or
 * mouse pairs (no number: nothing pairs). Writing the file anew plugs in a new receiver with the
 * factory ID; removing it unplugs the receiver, and calls on its handles fail from then on.
 * Feature report 6 carries the commands: read ID (2, or 194 on a 0x17xx receiver), write ID
 * (8 / 200) and bind (7 / 199 with byte 2 = 1); a command of the other family fails.
 * Each feature report it gets or returns, and each user32 call, is written to stderr. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

typedef int32_t BOOL;
typedef uint16_t WCHAR;
typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;
typedef struct { uint32_t cbSize; GUID InterfaceClassGuid; uint32_t Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { uint32_t Size; uint16_t VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;

#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)
#define HANDLE_BASE 0x40000000u
#define HANDLES_PER_PLUG 0x10000u

static const GUID hid_guid = { 0x4d1e55b2, 0xf16f, 0x11cf, { 0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
static const uint8_t factory_id[6] = { 41, 58, 75, 92, 109, 205 };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static unsigned vid, pid;
static long pair_ms;            /* -1: nothing pairs */
static struct stat plugged;     /* the file as it was when this receiver was plugged in */
static unsigned plug, opened;   /* receivers plugged so far; handles opened on this one */
static uint8_t id[6];
static long bind_at = -1;       /* when the pending bind began, in ms */
static int read_asked;          /* a read-ID command is waiting for HidD_GetFeature */
static uintptr_t notifications;

static long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000L + ts.tv_nsec / 1000000L;
}

/* Reads RECEIVER_FILE; a file written anew is a new receiver. Returns whether one is plugged in. */
static int present(void)
{
    const char *name = getenv("RECEIVER_FILE");
    struct stat st;
    FILE *f;
    if (!name || stat(name, &st) != 0 || !(f = fopen(name, "r")))
        return 0;
    int ok = fscanf(f, "%x:%x", &vid, &pid) == 2;
    if (!ok || fscanf(f, "%ld", &pair_ms) != 1)
        pair_ms = -1;
    fclose(f);
    if (!ok)
        return 0;
    if (st.st_ino != plugged.st_ino || st.st_mtim.tv_sec != plugged.st_mtim.tv_sec
        || st.st_mtim.tv_nsec != plugged.st_mtim.tv_nsec || plug == 0) {
        plugged = st;
        plug++;
        opened = 0;
        memcpy(id, factory_id, sizeof id);
        bind_at = -1;
        read_asked = 0;
    }
    return 1;
}

static int is_new(void) { return (pid & 0xff00) == 0x1700; }

static int valid(void *handle)
{
    uintptr_t h = (uintptr_t)handle;
    return present() && h >= HANDLE_BASE + plug * HANDLES_PER_PLUG && h < HANDLE_BASE + (plug + 1) * HANDLES_PER_PLUG;
}

static void device_path(char *path, size_t size)
{
    snprintf(path, size, "\\\\?\\hid#vid_%04x&pid_%04x#7&2a4f1c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}", vid, pid);
}

static void log_report(const char *call, const uint8_t *buffer, uint32_t length, int ok)
{
    fprintf(stderr, "%s", call);
    for (uint32_t i = 0; i < length; i++)
        fprintf(stderr, " %u", buffer[i]);
    fprintf(stderr, "%s\n", ok ? "" : " (failed)");
}

/* ---- setupapi.dll ---- */

typedef struct { int count; char path[160]; } DEVICE_INFO_SET;

void *SetupDiGetClassDevsW(const GUID *guid, const WCHAR *enumerator, void *parent, uint32_t flags)
{
    DEVICE_INFO_SET *set = calloc(1, sizeof *set);
    pthread_mutex_lock(&lock);
    if (guid && memcmp(guid, &hid_guid, sizeof hid_guid) == 0 && present()) {
        set->count = 1;
        device_path(set->path, sizeof set->path);
    }
    pthread_mutex_unlock(&lock);
    return set;
}

BOOL SetupDiEnumDeviceInterfaces(DEVICE_INFO_SET *set, void *info, const GUID *guid, uint32_t index,
                                 SP_DEVICE_INTERFACE_DATA *data)
{
    if (data->cbSize != sizeof *data || (int)index >= set->count)
        return 0;
    data->InterfaceClassGuid = *guid;
    data->Flags = 1; /* SPINT_ACTIVE */
    data->Reserved = index;
    return 1;
}

BOOL SetupDiGetDeviceInterfaceDetailW(DEVICE_INFO_SET *set, SP_DEVICE_INTERFACE_DATA *data, uint8_t *detail,
                                      uint32_t size, uint32_t *required, void *info)
{
    const char *path = set->path;
    uint32_t length = (uint32_t)strlen(path), needed = 4 + (length + 1) * sizeof(WCHAR);
    if (required)
        *required = needed;
    if (!detail || size < needed || *(uint32_t *)detail != (sizeof(void *) == 8 ? 8 : 6))
        return 0;
    for (uint32_t i = 0; i <= length; i++) {
        WCHAR c = (unsigned char)path[i];
        memcpy(detail + 4 + i * sizeof c, &c, sizeof c);
    }
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(DEVICE_INFO_SET *set)
{
    free(set);
    return 1;
}

/* ---- kernel32.dll ---- */

void *CreateFileW(const WCHAR *name, uint32_t access, uint32_t share, void *security, uint32_t disposition,
                  uint32_t flags, void *template_file)
{
    char path[160];
    void *handle = INVALID_HANDLE_VALUE;
    pthread_mutex_lock(&lock);
    if (present()) {
        size_t i;
        device_path(path, sizeof path);
        for (i = 0; path[i] && name[i] == (unsigned char)path[i]; i++)
            ;
        if (!path[i] && !name[i])
            handle = (void *)(uintptr_t)(HANDLE_BASE + plug * HANDLES_PER_PLUG + opened++);
    }
    pthread_mutex_unlock(&lock);
    return handle;
}

/* ---- hid.dll ---- */

void HidD_GetHidGuid(GUID *guid)
{
    *guid = hid_guid;
}

BOOL HidD_GetAttributes(void *handle, HIDD_ATTRIBUTES *attributes)
{
    pthread_mutex_lock(&lock);
    int ok = valid(handle);
    if (ok) {
        attributes->VendorID = (uint16_t)vid;
        attributes->ProductID = (uint16_t)pid;
        attributes->VersionNumber = 0x0100;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

BOOL HidD_SetFeature(void *handle, uint8_t *report, uint32_t length)
{
    pthread_mutex_lock(&lock);
    int ok = valid(handle) && length == 8 && report[0] == 6;
    if (ok) {
        int family = is_new() ? 192 : 0;
        switch (report[1] - family) {
        case 2:
            read_asked = 1;
            break;
        case 8:
            memcpy(id, report + 2, sizeof id);
            break;
        case 7:
            if (report[2] == 1)
                bind_at = now_ms();
            break;
        default:
            ok = 0;
        }
    }
    log_report("HidD_SetFeature", report, length, ok);
    pthread_mutex_unlock(&lock);
    return ok;
}

BOOL HidD_GetFeature(void *handle, uint8_t *report, uint32_t length)
{
    pthread_mutex_lock(&lock);
    int ok = valid(handle) && length == 8 && report[0] == 6 && read_asked;
    if (ok) {
        if (bind_at >= 0 && pair_ms >= 0 && now_ms() - bind_at >= pair_ms)
            bind_at = -1; /* a keyboard or mouse has paired */
        report[1] = is_new() ? 194 : 2;
        if (bind_at >= 0)
            memset(report + 2, 0, sizeof id);
        else
            memcpy(report + 2, id, sizeof id);
        read_asked = 0;
    }
    log_report("HidD_GetFeature", report, length, ok);
    pthread_mutex_unlock(&lock);
    return ok;
}

/* ---- user32.dll ---- */

void *RegisterDeviceNotificationW(void *window, void *filter, uint32_t flags)
{
    fprintf(stderr, "RegisterDeviceNotification %p\n", window);
    return (void *)(0x5000 + ++notifications);
}

BOOL UnregisterDeviceNotification(void *notification)
{
    fprintf(stderr, "UnregisterDeviceNotification %p\n", notification);
    return 1;
}

BOOL ShowWindowAsync(void *window, int command)
{
    fprintf(stderr, "ShowWindowAsync %p %d\n", window, command);
    return 1;
}

BOOL SetForegroundWindow(void *window)
{
    fprintf(stderr, "SetForegroundWindow %p\n", window);
    return 1;
}

BOOL ReleaseCapture(void)
{
    fprintf(stderr, "ReleaseCapture\n");
    return 1;
}

int SendMessage(void *window, int message, int wparam, int lparam)
{
    fprintf(stderr, "SendMessage %p 0x%04x 0x%04x %d\n", window, message, wparam, lparam);
    return 0;
}
