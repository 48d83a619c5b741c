/* Stand-in for DLL_File.dll, the ID card photo decoder. No package decodes the card's photo format,
   so unpack gives the blank placeholder photo: it fills szDstPicData (at least BMP_SIZE bytes) with
   it and, where iIsSaveToBmp is not 0, also saves it as photo.bmp in the working directory. */
#include "stand_in.h"

int unpack(const unsigned char *pi_szSrcWltData, unsigned char *szDstPicData, int iIsSaveToBmp)
{
    blank_bmp(szDstPicData);
    return iIsSaveToBmp ? save_blank_bmp() : 0;
}
