/*
 * Stand-in for the Windows DLLs the add-in calls and for what stands behind them: ws2_32
 * (Winsock), bthprops.cpl (the Bluetooth device picker), kernel32's GetLastError, user32's
 * FindWindowW and SendMessage (the desktop application's window), and BtUtil.dll (the native
 * helper). OutlookAddin42010.dll.config maps those DLL names to this library.
 *
 * Settings, read at each call from the environment:
 *   STUB_BT_DEVICES       the devices the picker finds, "address/class of device/name" separated
 *                         by ';', e.g. "00:11:22:33:44:55/0x5a020c/Phone;66:77:88:99:AA:BB/0x240404/Headset"
 *   STUB_DESKTOP_APP_OUT  the file the desktop application writes each card it receives to;
 *                         unset, the desktop application is not running and has no window
 *   STUB_PUBLISH_BC_WAY   the number GetPublishBCWay2 returns (0 when unset)
 *   STUB_PUBLISH_BC_OUT   the file PublishBusinessCard writes each entry ID it receives to
 *
 * The structs are laid out as Windows lays them out.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_INVALID_PARAMETER 87
#define ERROR_CANCELLED 1223
#define WSAVERNOTSUPPORTED 10092
#define WM_COPYDATA 0x004A
#define ADD_PUBLISH_BUSINESSCARD_LIST 1
#define ENTRY_ID_SIZE 256

typedef struct {
    uint32_t ulCODMask;
    const uint16_t *pcszDescription;
} BLUETOOTH_COD_PAIRS;

typedef struct {
    uint32_t dwSize;
    uint64_t Address;
    uint32_t ulClassofDevice;
    int32_t fConnected, fRemembered, fAuthenticated;
    uint16_t stLastSeen[8], stLastUsed[8];
    uint16_t szName[248];
} BLUETOOTH_DEVICE_INFO;

typedef struct {
    uint32_t dwSize;
    uint32_t cNumOfClasses;
    BLUETOOTH_COD_PAIRS *prgClassOfDevices;
    uint16_t *pszInfo;
    void *hwndParent;
    int32_t fForceAuthentication, fShowAuthenticated, fShowRemembered, fShowUnknown;
    int32_t fAddNewDeviceWizard, fSkipServicesPage;
    void *pfnDeviceCallback;
    void *pvParam;
    uint32_t cNumDevices;
    BLUETOOTH_DEVICE_INFO *pDevices;
} BLUETOOTH_SELECT_DEVICE_PARAMS;

typedef struct {
    uintptr_t dwData;
    uint32_t cbData;
    void *lpData;
} COPYDATASTRUCT;

typedef struct {
    char id[ENTRY_ID_SIZE];
    uint8_t addr[6];
} ExportInfo;

typedef struct {
    uint32_t dwCount;
    char **entryIds;
} PublishBusinessCardStruct;

static uint32_t last_error;
static const char app_window[] = "MAIN_WND-{8284F5C4-FF95-4f7d-AE6A-7D59BDADF7BF}";
#define APP_HWND ((void *)0x4D41494E)

/* Opens the file a setting names for appending; NULL when the setting is unset. */
static FILE *open_setting(const char *setting)
{
    const char *path = getenv(setting);
    return path ? fopen(path, "a") : NULL;
}

/* Supports Winsock 1.0 to 2.2, as Windows does. */
int WSAStartup(uint16_t wVersionRequested, uint16_t *lpWSAData)
{
    unsigned major = wVersionRequested & 0xFF, minor = wVersionRequested >> 8;
    if (major < 1)
        return WSAVERNOTSUPPORTED;
    lpWSAData[0] = (major > 2 || (major == 2 && minor >= 2)) ? 0x0202 : wVersionRequested;
    lpWSAData[1] = 0x0202;
    return 0;
}

int WSACleanup(void)
{
    return 0;
}

uint32_t GetLastError(void)
{
    return last_error;
}

/* Lists the devices of STUB_BT_DEVICES whose major class matches one of the masks, and picks
   them all. */
int BluetoothSelectDevices(BLUETOOTH_SELECT_DEVICE_PARAMS *pbtsdp)
{
    const char *list = getenv("STUB_BT_DEVICES");
    unsigned char a[6];
    unsigned cod;
    char name[248];
    int used;

    if (pbtsdp->dwSize != sizeof(BLUETOOTH_SELECT_DEVICE_PARAMS)) {
        last_error = ERROR_INVALID_PARAMETER;
        return 0;
    }
    pbtsdp->cNumDevices = 0;
    pbtsdp->pDevices = NULL;
    while (list && sscanf(list, "%hhx:%hhx:%hhx:%hhx:%hhx:%hhx/%x/%247[^;]%n",
                          &a[0], &a[1], &a[2], &a[3], &a[4], &a[5], &cod, name, &used) == 8) {
        int match = pbtsdp->cNumOfClasses == 0;
        for (uint32_t i = 0; i < pbtsdp->cNumOfClasses; i++)
            match |= ((pbtsdp->prgClassOfDevices[i].ulCODMask ^ cod) & 0x1F00) == 0;
        if (match) {
            BLUETOOTH_DEVICE_INFO *dev;
            pbtsdp->pDevices = realloc(pbtsdp->pDevices, (pbtsdp->cNumDevices + 1) * sizeof *dev);
            dev = &pbtsdp->pDevices[pbtsdp->cNumDevices++];
            memset(dev, 0, sizeof *dev);
            dev->dwSize = sizeof *dev;
            for (int i = 0; i < 6; i++)
                dev->Address = dev->Address << 8 | a[i];
            dev->ulClassofDevice = cod;
            for (int i = 0; name[i] && i < 247; i++)
                dev->szName[i] = (unsigned char)name[i];
        }
        list += used;
        list += *list == ';';
    }
    if (pbtsdp->cNumDevices == 0) {
        last_error = ERROR_CANCELLED;
        return 0;
    }
    return 1;
}

int BluetoothSelectDevicesFree(BLUETOOTH_SELECT_DEVICE_PARAMS *pbtsdp)
{
    free(pbtsdp->pDevices);
    pbtsdp->pDevices = NULL;
    pbtsdp->cNumDevices = 0;
    return 1;
}

/* The desktop application's window exists while it has somewhere to write. */
void *FindWindowW(const uint16_t *lpClassName, const uint16_t *lpWindowName)
{
    size_t i;
    if (!getenv("STUB_DESKTOP_APP_OUT") || !lpWindowName)
        return NULL;
    for (i = 0; app_window[i] && lpWindowName[i] == (unsigned char)app_window[i]; i++)
        ;
    return app_window[i] == 0 && lpWindowName[i] == 0 ? APP_HWND : NULL;
}

/* The desktop application's side of WM_COPYDATA: one line per card, entry ID and address. */
intptr_t SendMessage(void *hWnd, uint32_t Msg, uintptr_t wParam, COPYDATASTRUCT *lParam)
{
    FILE *out;
    if (hWnd != APP_HWND || Msg != WM_COPYDATA || lParam->dwData != ADD_PUBLISH_BUSINESSCARD_LIST)
        return 0;
    if (!(out = open_setting("STUB_DESKTOP_APP_OUT")))
        return 0;
    for (uint32_t i = 0; i < lParam->cbData / sizeof(ExportInfo); i++) {
        const ExportInfo *card = (const ExportInfo *)lParam->lpData + i;
        fprintf(out, "%.*s %02X:%02X:%02X:%02X:%02X:%02X\n", ENTRY_ID_SIZE, card->id,
                card->addr[0], card->addr[1], card->addr[2], card->addr[3], card->addr[4], card->addr[5]);
    }
    fclose(out);
    return 1;
}

uint32_t GetPublishBCWay2(void)
{
    const char *way = getenv("STUB_PUBLISH_BC_WAY");
    return way ? (uint32_t)strtoul(way, NULL, 0) : 0;
}

int PublishBusinessCard(PublishBusinessCardStruct *pBC)
{
    FILE *out = open_setting("STUB_PUBLISH_BC_OUT");
    if (!out)
        return 0;
    for (uint32_t i = 0; i < pBC->dwCount; i++)
        fprintf(out, "%s\n", pBC->entryIds[i]);
    fclose(out);
    return 1;
}
