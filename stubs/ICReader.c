/* Stand-in for ICReader.dll, the card reader's USB HID and bootloader library. The reader is a
   device and is not rebuilt: this keeps a link flag and a 64 KiB application flash in the process,
   so a firmware upgrade can run through UsbHidHelper. The flash calls return 0, or 1 on failure. */
#include <stdint.h>
#include <string.h>
#include "stand_in.h"

#define FLASH_SIZE 0x10000

static const char bootloader_version[] = "ICReader stand-in bootloader 1.0";
static unsigned char flash[FLASH_SIZE];
static int open_link;
static int checked;

static int in_flash(int startAddr, uint32_t length)
{
    return startAddr >= 0 && (uint32_t)startAddr <= FLASH_SIZE && length <= FLASH_SIZE - (uint32_t)startAddr;
}

int USBHidInitCommunicate(void)
{
    open_link = 1;
    return 0;
}

int USBHidExitCommunicate(void)
{
    if (!open_link)
        return DEVICE_ERROR_NO_CONNECT;
    open_link = 0;
    return 0;
}

int GetBootladerVersion(unsigned char addr, unsigned char *version, unsigned char *versionLength, unsigned char maxLen)
{
    size_t length = strlen(bootloader_version);
    if (!open_link)
        return DEVICE_ERROR_NO_CONNECT;
    if (maxLen < length)
        return DEVICE_ERROR_OUT_OF_SIZE;
    memcpy(version, bootloader_version, length);
    *versionLength = (unsigned char)length;
    return 0;
}

int EarseFlashApp(unsigned char addr)
{
    if (!open_link)
        return 1;
    memset(flash, 0xFF, sizeof flash);
    checked = 0;
    return 0;
}

int WriteFlash(unsigned char addr, int startAddr, const unsigned char *outputStream, unsigned char outputStreamLength)
{
    if (!open_link || !in_flash(startAddr, outputStreamLength))
        return 1;
    memcpy(flash + startAddr, outputStream, outputStreamLength);
    checked = 0;
    return 0;
}

int CheckBootloader(unsigned char addr, int startAddr, uint32_t fileSize, uint32_t checkSum)
{
    uint32_t sum = 0;
    checked = 0;
    if (!open_link || !in_flash(startAddr, fileSize))
        return 1;
    for (uint32_t i = 0; i < fileSize; i++)
        sum += flash[startAddr + i];
    checked = sum == checkSum;
    return checked ? 0 : 1;
}

int SwitchApp(unsigned char addr)
{
    return open_link && checked ? 0 : 1;
}
