/* Shared by the stand-ins for the card reader's native libraries: the device error codes that
   UsbHidHelper declares, the card in the field and the blank placeholder photo. The stand-ins
   share no state. */
#ifndef STAND_IN_H
#define STAND_IN_H

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define DEVICE_ERROR_OUT_OF_INDEX (-1)
#define DEVICE_ERROR_OUT_OF_SIZE (-2)
#define DEVICE_ERROR_INVALID_HANDLE (-3)
#define DEVICE_ERROR_INVALID_ADDR (-4)
#define DEVICE_ERROR_INVALID_DATA (-5)
#define DEVICE_ERROR_NOT_SUPPORTED (-7)
#define DEVICE_ERROR_DATA (-9)
#define DEVICE_ERROR_DATA_TOO_LONG (-10)
#define DEVICE_ERROR_NO_DATA (-11)
#define DEVICE_ERROR_PARAMTER (-12)
#define DEVICE_ERROR_CMD_EXIST (-14)
#define DEVICE_ERROR_NO_CONNECT (-15)

#define UID_MAX 10

/* The value of one hex digit, or -1 for any other character. */
static inline int hex_digit(char c)
{
    if (c >= '0' && c <= '9')
        return c - '0';
    if (c >= 'A' && c <= 'F')
        return c - 'A' + 10;
    if (c >= 'a' && c <= 'f')
        return c - 'a' + 10;
    return -1;
}

/* The card in the field is the hex serial number in READER_CARD_UID, read at each call. Writes it
   to uid (where uid is not NULL) and returns its length; 0 when no card is there. */
static inline int card_uid(unsigned char *uid)
{
    const char *hex = getenv("READER_CARD_UID");
    size_t length = hex ? strlen(hex) : 0;
    if (length == 0 || length % 2 || length > 2 * UID_MAX)
        return 0;
    for (size_t i = 0; i < length; i += 2)
    {
        int high = hex_digit(hex[i]), low = hex_digit(hex[i + 1]);
        if (high < 0 || low < 0)
            return 0;
        if (uid)
            uid[i / 2] = (unsigned char)(high * 16 + low);
    }
    return (int)(length / 2);
}

/* The blank placeholder photo: a white 102 x 126 24-bit BMP, rows padded to 4 bytes. */
#define BMP_WIDTH 102
#define BMP_HEIGHT 126
#define BMP_ROW ((BMP_WIDTH * 3 + 3) / 4 * 4)
#define BMP_HEADER 54
#define BMP_SIZE (BMP_HEADER + BMP_ROW * BMP_HEIGHT)

static inline void put_le32(unsigned char *p, unsigned int value)
{
    for (int i = 0; i < 4; i++)
        p[i] = (unsigned char)(value >> (8 * i));
}

static inline void blank_bmp(unsigned char *bmp)
{
    memset(bmp, 0, BMP_HEADER);
    bmp[0] = 'B';
    bmp[1] = 'M';
    put_le32(bmp + 2, BMP_SIZE);
    put_le32(bmp + 10, BMP_HEADER);
    put_le32(bmp + 14, 40);
    put_le32(bmp + 18, BMP_WIDTH);
    put_le32(bmp + 22, BMP_HEIGHT);
    bmp[26] = 1;
    bmp[28] = 24;
    put_le32(bmp + 34, BMP_ROW * BMP_HEIGHT);
    memset(bmp + BMP_HEADER, 0xFF, BMP_ROW * BMP_HEIGHT);
}

/* Writes the placeholder photo to photo.bmp in the working directory. */
static inline int save_blank_bmp(void)
{
    static unsigned char bmp[BMP_SIZE];
    FILE *file = fopen("photo.bmp", "wb");
    size_t written;
    if (!file)
        return DEVICE_ERROR_INVALID_HANDLE;
    blank_bmp(bmp);
    written = fwrite(bmp, 1, BMP_SIZE, file);
    return fclose(file) == 0 && written == BMP_SIZE ? 0 : DEVICE_ERROR_INVALID_HANDLE;
}

#endif
