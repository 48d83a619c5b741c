/* Shared by the stand-ins for the card reader's native libraries: the device error codes that
   UsbHidHelper declares. The stand-ins share no state. */
#ifndef STAND_IN_H
#define STAND_IN_H

#define DEVICE_ERROR_OUT_OF_INDEX (-1)
#define DEVICE_ERROR_OUT_OF_SIZE (-2)
#define DEVICE_ERROR_INVALID_ADDR (-4)
#define DEVICE_ERROR_INVALID_DATA (-5)
#define DEVICE_ERROR_DATA (-9)
#define DEVICE_ERROR_DATA_TOO_LONG (-10)
#define DEVICE_ERROR_NO_DATA (-11)
#define DEVICE_ERROR_PARAMTER (-12)
#define DEVICE_ERROR_CMD_EXIST (-14)
#define DEVICE_ERROR_NO_CONNECT (-15)

#endif
