/* Stand-in for rfidapi.dll, the reader's API for links, ID cards and pass-through. The reader is a
   device and is not rebuilt: links are checked but open no port or socket, the ID card is read from
   the file that READER_SF_FILE names (256 bytes of UCS-2 text, then 1024 bytes of photo), and the
   reader answers pass-through with what it was sent. */
#include <arpa/inet.h>
#include "stand_in.h"

#define TEXT_SIZE 256
#define PHOTO_SIZE 1024
#define PASS_SIZE 16

/* Where each field of the ID card's text starts, in characters: name, sex, nation, birth date,
   address, ID number, issuer, valid from, valid to, and the end of the last. */
static const int field_start[] = { 0, 15, 16, 18, 26, 61, 79, 94, 102, 110 };
static int card_read;
static unsigned char text[TEXT_SIZE];
static int passed;
static unsigned char last_passed[PASS_SIZE];

int com_init(int port, int baud)
{
    if (port < 1)
        return DEVICE_ERROR_PARAMTER;
    switch (baud)
    {
    case 9600: case 19200: case 38400: case 57600: case 115200:
        return 0;
    default:
        return DEVICE_ERROR_PARAMTER;
    }
}

int com_exit(void)
{
    return 0;
}

int Net_Connect(const char *HostIp, int HostPort, const char *ReaderIp, int ReaderPort)
{
    struct in_addr address;
    if (inet_pton(AF_INET, HostIp, &address) != 1 || inet_pton(AF_INET, ReaderIp, &address) != 1)
        return DEVICE_ERROR_INVALID_ADDR;
    if (HostPort < 1 || HostPort > 65535 || ReaderPort < 1 || ReaderPort > 65535)
        return DEVICE_ERROR_PARAMTER;
    return 0;
}

int Net_Exit(void)
{
    return 0;
}

int hex_a(const unsigned char *hex, char *a, int length)
{
    static const char digits[] = "0123456789ABCDEF";
    for (int i = 0; i < length; i++)
    {
        a[2 * i] = digits[hex[i] >> 4];
        a[2 * i + 1] = digits[hex[i] & 0x0F];
    }
    return 0;
}

int a_hex(const char *a, unsigned char *hex, int len)
{
    if (len % 2)
        return DEVICE_ERROR_PARAMTER;
    for (int i = 0; i < len; i += 2)
    {
        int high = hex_digit(a[i]), low = hex_digit(a[i + 1]);
        if (high < 0 || low < 0)
            return DEVICE_ERROR_PARAMTER;
        hex[i / 2] = (unsigned char)(high * 16 + low);
    }
    return 0;
}

int ReadSFContent(int DeviceAddress, int Index, unsigned char mode, unsigned char *ZwData, unsigned char *WltData)
{
    static unsigned char card[TEXT_SIZE + PHOTO_SIZE];
    const char *path = getenv("READER_SF_FILE");
    FILE *file = path ? fopen(path, "rb") : NULL;
    size_t length = 0;
    if (file)
    {
        length = fread(card, 1, sizeof card, file);
        fclose(file);
    }
    if (length < sizeof card)
        return DEVICE_ERROR_NO_DATA;
    memcpy(text, card, TEXT_SIZE);
    card_read = 1;
    memcpy(ZwData, card, TEXT_SIZE);
    memcpy(WltData, card + TEXT_SIZE, PHOTO_SIZE);
    return 0;
}

/* Field index of the last text read, as UTF-8 with trailing spaces removed. */
int GetCardInfoData(int index, char *value)
{
    int start, end;
    if (index < 0 || index > 8)
        return DEVICE_ERROR_OUT_OF_INDEX;
    if (!card_read)
        return DEVICE_ERROR_NO_DATA;
    start = field_start[index];
    end = field_start[index + 1];
    while (end > start && text[2 * end - 2] == ' ' && text[2 * end - 1] == 0)
        end--;
    for (int i = start; i < end; i++)
    {
        unsigned int c = text[2 * i] | text[2 * i + 1] << 8;
        if (c < 0x80)
            *value++ = (char)c;
        else if (c < 0x800)
        {
            *value++ = (char)(0xC0 | c >> 6);
            *value++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *value++ = (char)(0xE0 | c >> 12);
            *value++ = (char)(0x80 | (c >> 6 & 0x3F));
            *value++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *value = 0;
    return 0;
}

int GetBmpPhoto(int index)
{
    return card_read ? save_blank_bmp() : DEVICE_ERROR_NO_DATA;
}

int ReaderTransfer(int DeviceAddress, const unsigned char *InData, int InDataLen, unsigned char *OutData, int *OutDataLen)
{
    if (InDataLen < 1)
        return DEVICE_ERROR_PARAMTER;
    if (InDataLen > 255)
        return DEVICE_ERROR_DATA_TOO_LONG;
    memcpy(OutData, InData, InDataLen);
    *OutDataLen = InDataLen;
    return 0;
}

int InCmdFormContraler(int DeviceAddress, const unsigned char *WData, unsigned char *UIDData, unsigned char *OutData)
{
    if (!card_uid(UIDData))
        return DEVICE_ERROR_NO_DATA;
    memcpy(last_passed, WData, PASS_SIZE);
    passed = 1;
    memcpy(OutData, WData, PASS_SIZE);
    return 0;
}

int InResultFormContraler(int DeviceAddress, unsigned char *Data)
{
    if (!passed)
        return DEVICE_ERROR_NO_DATA;
    memcpy(Data, last_passed, PASS_SIZE);
    return 0;
}

int ReaderFactorySetting(int DeviceAddress, int index)
{
    return index < 0 ? DEVICE_ERROR_PARAMTER : 0;
}
