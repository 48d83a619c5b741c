/* Stand-in for reader.dll, the card reader's card library. The reader and its cards are devices and
   are not rebuilt: this keeps one card's memory in the process (64 Mifare blocks, a config record,
   a user file) for the card whose serial number READER_CARD_UID holds, and computes 3DES with
   OpenSSL's libcrypto. */
#include <unistd.h>
#include <openssl/evp.h>
#include "stand_in.h"

#define BLOCKS 64
#define BLOCK_SIZE 16
#define KEY_SIZE 16
#define RECORD_SIZE 256

static unsigned char blocks[BLOCKS][BLOCK_SIZE];
static int config_card, config_index;
static unsigned char config_key[KEY_SIZE], config_record[RECORD_SIZE];
static int user_card, user_file;
static unsigned char user_key[KEY_SIZE], user_record[RECORD_SIZE];

/* Copies data into the card's memory when write is set, else the card's memory into data. */
static void copy_card(unsigned char *card, unsigned char *data, size_t size, int write)
{
    if (write)
        memcpy(card, data, size);
    else
        memcpy(data, card, size);
}

static int serial_number(unsigned char *uid, unsigned char *length)
{
    int n = card_uid(uid);
    if (!n)
        return DEVICE_ERROR_NO_DATA;
    length[0] = (unsigned char)n;
    return 0;
}

int MF_Getsnr(short halt, short mode, unsigned char *packet, unsigned char *uid)
{
    return serial_number(uid, packet);
}

int GET_SNR(short icdev, short DeviceAddress, unsigned char mode, unsigned char RDM_halt, unsigned char *snr, unsigned char *buffer)
{
    return serial_number(snr, buffer);
}

int CPU_Getsnr(short halt, short mode, unsigned char *snr, unsigned char *buffer)
{
    return serial_number(snr, buffer);
}

static int transfer_blocks(unsigned char blk_add, unsigned char num_blk, unsigned char *snr, unsigned char *buffer, int write)
{
    unsigned char uid[UID_MAX];
    int n = card_uid(uid);
    if (!n)
        return DEVICE_ERROR_NO_DATA;
    if (num_blk == 0 || blk_add + num_blk > BLOCKS)
        return DEVICE_ERROR_OUT_OF_INDEX;
    copy_card(blocks[blk_add], buffer, num_blk * BLOCK_SIZE, write);
    memcpy(snr, uid, n);
    return 0;
}

int API_PCDRead(short icdev, short DeviceAddress, unsigned char mode, unsigned char blk_add, unsigned char num_blk, unsigned char *snr, unsigned char *buffer)
{
    return transfer_blocks(blk_add, num_blk, snr, buffer, 0);
}

int API_PCDWrite(short icdev, short DeviceAddress, unsigned char mode, unsigned char blk_add, unsigned char num_blk, unsigned char *snr, unsigned char *buffer)
{
    return transfer_blocks(blk_add, num_blk, snr, buffer, 1);
}

/* Answers the APDU in place and returns the answer's length. */
int TypeACPU_Transfer(unsigned char cardlength, unsigned char *carddata)
{
    int le = cardlength > 4 ? carddata[4] : 0;
    if (!card_uid(NULL))
        return DEVICE_ERROR_NO_DATA;
    if (cardlength < 4)
        return DEVICE_ERROR_PARAMTER;
    switch (carddata[1])
    {
    case 0x84:
        if (getentropy(carddata, le) != 0)
            return DEVICE_ERROR_NOT_SUPPORTED;
        carddata[le] = 0x90;
        carddata[le + 1] = 0x00;
        return le + 2;
    case 0xA4:
        carddata[0] = 0x90;
        carddata[1] = 0x00;
        return 2;
    default:
        carddata[0] = 0x6D;
        carddata[1] = 0x00;
        return 2;
    }
}

/* 3DES ECB with a 16-byte key, no padding. */
static int des3(const unsigned char *key, const unsigned char *source, int length, unsigned char *result, int encrypt)
{
    EVP_CIPHER_CTX *ctx;
    int written = 0, ok;
    if (length <= 0 || length % 8)
        return DEVICE_ERROR_PARAMTER;
    ctx = EVP_CIPHER_CTX_new();
    ok = ctx && EVP_CipherInit_ex(ctx, EVP_des_ede_ecb(), NULL, key, NULL, encrypt)
        && EVP_CIPHER_CTX_set_padding(ctx, 0)
        && EVP_CipherUpdate(ctx, result, &written, source, length);
    EVP_CIPHER_CTX_free(ctx);
    return ok ? 0 : DEVICE_ERROR_NOT_SUPPORTED;
}

int DES3_Encrypt(const unsigned char *Key, const unsigned char *Source, unsigned short SrcLen, unsigned char *result)
{
    return des3(Key, Source, SrcLen, result, 1);
}

int DES3_Decrypt(const unsigned char *Key, const unsigned char *Source, unsigned short SrcLen, unsigned char *result)
{
    return des3(Key, Source, SrcLen, result, 0);
}

int DES3_Encrypt_ConfigCard(const unsigned char *Key, const unsigned char *Source, short cardlength, unsigned char *result)
{
    return des3(Key, Source, cardlength, result, 1);
}

int rf_beep(short time)
{
    return time <= 0 ? DEVICE_ERROR_PARAMTER : 0;
}

int CreateConfigCard(const unsigned char *InPutKey, int Index)
{
    if (!card_uid(NULL))
        return DEVICE_ERROR_NO_DATA;
    if (config_card)
        return DEVICE_ERROR_CMD_EXIST;
    memcpy(config_key, InPutKey, KEY_SIZE);
    config_index = Index;
    config_card = 1;
    return 0;
}

int RecoveryConfigCard(const unsigned char *InPutKey, int Index)
{
    if (!card_uid(NULL))
        return DEVICE_ERROR_NO_DATA;
    if (!config_card || Index != config_index || memcmp(InPutKey, config_key, KEY_SIZE) != 0)
        return DEVICE_ERROR_INVALID_DATA;
    config_card = 0;
    memset(config_record, 0, RECORD_SIZE);
    return 0;
}

static int config_record_io(unsigned char *CardData, int write)
{
    if (!card_uid(NULL))
        return DEVICE_ERROR_NO_DATA;
    if (!config_card)
        return DEVICE_ERROR_DATA;
    copy_card(config_record, CardData, RECORD_SIZE, write);
    return 0;
}

int WriteConfigCard(unsigned char *CardData)
{
    return config_record_io(CardData, 1);
}

int ReadConfigCard(unsigned char *CardData)
{
    return config_record_io(CardData, 0);
}

/* A blank card's key is 16 bytes of 0xFF. */
static int user_key_matches(const unsigned char *key)
{
    for (int i = 0; i < KEY_SIZE; i++)
        if (key[i] != (user_card ? user_key[i] : 0xFF))
            return 0;
    return 1;
}

int CreateUserCard(const unsigned char *OldKey, const unsigned char *UserKey, int FileID)
{
    if (!card_uid(NULL))
        return DEVICE_ERROR_NO_DATA;
    if (!user_key_matches(OldKey))
        return DEVICE_ERROR_INVALID_DATA;
    memcpy(user_key, UserKey, KEY_SIZE);
    user_card = 1;
    user_file = FileID;
    memset(user_record, 0, RECORD_SIZE);
    return 0;
}

int RecoveryUserCard(const unsigned char *InPutKey)
{
    if (!card_uid(NULL))
        return DEVICE_ERROR_NO_DATA;
    if (!user_key_matches(InPutKey))
        return DEVICE_ERROR_INVALID_DATA;
    user_card = 0;
    memset(user_record, 0, RECORD_SIZE);
    return 0;
}

static int user_record_io(const unsigned char *UserKey, int FileID, unsigned char *CardData, int write)
{
    if (!card_uid(NULL))
        return DEVICE_ERROR_NO_DATA;
    if (!user_key_matches(UserKey))
        return DEVICE_ERROR_INVALID_DATA;
    if (!user_card || FileID != user_file)
        return DEVICE_ERROR_NO_DATA;
    copy_card(user_record, CardData, RECORD_SIZE, write);
    return 0;
}

int WriteUserCard(const unsigned char *UserKey, int FileID, unsigned char *CardData)
{
    return user_record_io(UserKey, FileID, CardData, 1);
}

int ReadUserCard(const unsigned char *UserKey, int FileID, unsigned char *CardData)
{
    return user_record_io(UserKey, FileID, CardData, 0);
}
