/*
 * Binds native functions from four libraries, plus Sleep from kernel32, as static extern methods.
 * The class holds no state and adds no logic of its own. Each call goes straight to native code
 * and hands back the native int status unchanged, except Sleep, which returns nothing. Most
 * buffers are passed as ref byte, which gives the native side a pointer to one element, normally
 * the first element of a caller's array, so the caller has to size that array. A few calls take
 * IntPtr, StringBuilder or byte[] instead, and the DEVICE_ERROR fields give names to negative
 * status codes.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QRCode_Reader.Helper
{
    /// <summary>
    /// Every member is static, so callers reach the bindings through the class name and need no
    /// instance.
    /// </summary>
    internal class UsbHidHelper
    {

        /// <summary>
        /// Status codes run from -1 down to -15, one step apart. They are public static fields
        /// rather than const, so they are read at run time, cannot serve as case labels in a
        /// switch, and can be reassigned from anywhere in the program.
        /// </summary>
        public static int DEVICE_ERROR_OUT_OF_INDEX = -1;
        public static int DEVICE_ERROR_OUT_OF_SIZE = -2;
        public static int DEVICE_ERROR_INVALID_HANDLE = -3;
        public static int DEVICE_ERROR_INVALID_ADDR = -4;
        public static int DEVICE_ERROR_INVALID_DATA = -5;
        public static int DEVICE_ERROR_NO_MEM = -6;
        public static int DEVICE_ERROR_NOT_SUPPORTED = -7;
        public static int DEVICE_ERROR_DATA_CODE = -8;
        public static int DEVICE_ERROR_DATA = -9;
        public static int DEVICE_ERROR_DATA_TOO_LONG = -10;
        public static int DEVICE_ERROR_NO_DATA = -11;
        public static int DEVICE_ERROR_PARAMTER = -12;
        public static int DEVICE_ERROR_TIMEOUT = -13;
        public static int DEVICE_ERROR_CMD_EXIST = -14;
        /// <summary>
        /// -15 is the lowest named code, so any status below it has no name here.
        /// </summary>
        public static int DEVICE_ERROR_NO_CONNECT = -15;
        #region USB退出
        /// <summary>
        /// 关闭串口，释放占用的应用程序句柄
        /// </summary>
        /// <returns></returns>
        [DllImport(@"ICReader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int USBHidExitCommunicate();
        #endregion

        #region USB初始化
        /// <summary>
        /// Takes no arguments, so the returned int is the only sign of whether the link opened;
        /// callers compare it against zero or the codes above.
        /// </summary>
        [DllImport(@"ICReader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int USBHidInitCommunicate();
        #endregion

        #region 获取操作系统信息
        /// <summary>
        /// maxLen is a byte, so the limit passed to native code is at most 255. version should be
        /// the first element of an array at least that long. versionLength receives a one-byte
        /// count. CharSet.Ansi has no effect on these declarations, because no string parameter is
        /// involved.
        /// </summary>
        [DllImport(@"ICReader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetBootladerVersion(byte addr, ref byte version, ref byte versionLength, byte maxLen);
        #endregion

        #region 擦除操作系统

        /// <summary>
        /// Erase系统程序区程序
        /// </summary>
        /// <param name="addr"></param>
        /// <returns>成功返回0，否则返回1</returns>
        [DllImport(@"ICReader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int EarseFlashApp(byte addr);

        #endregion

        #region 检查bootloader
        /// <summary>
        /// 检查bootloader的状态
        /// </summary>
        /// <param name="addr">读卡器地址</param>
        /// <param name="startAddr">需要升级的程序起始地址</param>
        /// <param name="fileSize">需要升级的程序大小</param>
        /// <param name="checkSum">需要升级的程序校验和</param>
        /// <returns>成功返回0，否则返回1</returns>
        [DllImport(@"ICReader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int CheckBootloader(byte addr, int startAddr, uint fileSize, uint checkSum);
        #endregion

        #region Flash写操作
        /// <summary>
        /// Flash写操作
        /// </summary>
        /// <param name="addr">设备地址</param>
        /// <param name="startAddr">写flash的起始地址</param>
        /// <param name="outputStream">Flash内容</param>
        /// <param name="outputStreamLength">Flash长度</param>
        /// <returns>成功返回0，否则返回1</returns>
        [DllImport(@"ICReader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int WriteFlash(byte addr, int startAddr, ref byte outputStream, byte outputStreamLength);
        #endregion

        #region 切换
        /// <summary>
        /// 把模块切换到系统程序中
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        [DllImport(@"ICReader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int SwitchApp(byte addr);
        #endregion

        #region 获取IC卡的序列号
        /// <summary>
        /// 获取IC卡的序列号
        /// </summary>
        /// <param name="halt"></param>
        /// <param name="mode"></param>
        /// <param name="packet"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int MF_Getsnr(short halt, short mode, ref byte packet, ref byte uid);
        #endregion
        #region
        /// <summary>
        /// cardlength is a byte, so one call describes at most 255 bytes, and carddata points into
        /// the caller's array, which must hold them.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int TypeACPU_Transfer(byte cardlength, ref byte carddata);
        #endregion
        #region
        /// <summary>
        /// No lengths are passed for Key or result, so the caller's arrays must cover whatever the
        /// native routine reads and writes. SrcLen is a ushort, which caps the source at 65535
        /// bytes.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int DES3_Encrypt(ref byte Key, ref byte Source, ushort SrcLen, ref byte result);

        #endregion
        #region
        /// <summary>
        /// Same parameter list as DES3_Encrypt, so the same buffer sizing applies to Key, Source
        /// and result.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int DES3_Decrypt(ref byte Key, ref byte Source, ushort SrcLen, ref byte result);

        #endregion
        #region
        /// <summary>
        /// The IntPtr parameters need unmanaged memory that the caller allocates, fills and frees
        /// itself, for example with Marshal.AllocHGlobal, Marshal.Copy and Marshal.FreeHGlobal.
        /// cardlength is a signed Int16, so values above 32767 do not fit.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int DES3_Encrypt_ConfigCard(IntPtr Key, IntPtr Source, Int16 cardlength, IntPtr result);
        #endregion
        #region
        /// <summary>
        /// snr and buffer are raw IntPtr values, so their memory is owned by the caller and must
        /// stay allocated until the call returns.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int CPU_Getsnr(short halt, short mode, IntPtr snr, IntPtr buffer);
        #endregion
        #region
        /// <summary>
        /// Only a short goes across by value, so no buffer has to be prepared.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int rf_beep(short time);
        #endregion
        #region
        /// <summary>
        /// snr and buffer are passed as pointers to elements of caller arrays, and no buffer length
        /// goes with them, so the arrays must be large enough for the blocks requested through
        /// blk_add and num_blk.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int API_PCDRead(Int16 icdev, Int16 DeviceAddress, byte mode, byte blk_add, byte num_blk, ref byte snr, ref byte buffer);
        #endregion
        #region
        /// <summary>
        /// Takes the same parameters as API_PCDRead, so the same array sizing applies to snr and
        /// buffer.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int API_PCDWrite(Int16 icdev, Int16 DeviceAddress, byte mode, byte blk_add, byte num_blk, ref byte snr, ref byte buffer);
        #endregion
        #region
        /// <summary>
        /// snr and buffer are pointers into caller arrays with no lengths attached, so both must be
        /// sized by the caller.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int GET_SNR(short icdev, short DeviceAddress, byte mode, byte RDM_halt, ref byte snr, ref byte buffer);
        #endregion
        #region
        /// <summary>
        /// Private, so it can be called only from code inside this class. Version is an IntPtr to
        /// unmanaged memory that the caller provides.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int get_firmware_version(IntPtr Version);
        #endregion

        #region 创建配置卡
        /// <summary>
        /// InPutKey is a pointer to the first byte of the caller's key array, and Index goes by
        /// value.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int CreateConfigCard(ref byte InPutKey, int Index);
        #endregion

        #region Recover 配置卡
        /// <summary>
        /// Takes the same parameters as CreateConfigCard, so the key buffer is passed the same way.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int RecoveryConfigCard(ref byte InPutKey, int Index);
        #endregion

        #region 创建用户卡
        /// <summary>
        /// Both keys cross as pointers into caller arrays, and FileID goes by value.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int CreateUserCard(ref byte OldKey, ref byte UserKey, int FileID);
        #endregion

        #region 恢复用户卡

        /// <summary>
        /// The key is passed as a pointer to the caller's first key byte, with no length.
        /// </summary>
        [DllImport(@"reader.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int RecoveryUserCard(ref byte InPutKey);
        #endregion

        #region 写卡
        /// <summary>
        /// No CallingConvention or CharSet is given here, so the defaults apply: Winapi, which is
        /// StdCall on Windows, and Ansi. This holds for all the declarations from here on except
        /// unpack.
        /// </summary>
        [DllImport(@"reader.dll")]
        public static extern int WriteConfigCard(ref byte CardData);
        #endregion

        #region 读卡
        /// <summary>
        /// CardData is written through a pointer with no length attached, so the caller's array
        /// must be large enough for what the native side returns.
        /// </summary>
        [DllImport(@"reader.dll")]
        public static extern int ReadConfigCard(ref byte CardData);
        #endregion

        #region 读用户卡
        /// <summary>
        /// Reads into CardData through a pointer, so the caller sizes that array; UserKey and
        /// FileID select what is read.
        /// </summary>
        [DllImport(@"reader.dll")]
        public static extern int ReadUserCard(ref byte UserKey, int FileID, ref byte CardData);
        #endregion

        #region 写用户卡
        /// <summary>
        /// Same parameter list as ReadUserCard, but here CardData supplies the bytes to be written.
        /// </summary>
        [DllImport(@"reader.dll")]
        public static extern int WriteUserCard(ref byte UserKey, int FileID, ref byte CardData);
        #endregion

        // RFIDAPI
        #region  读身份证卡或非接CPU卡上文字、照片信息
        [DllImport(@"rfidapi.dll")]
        public static extern int ReadSFContent(int DeviceAddress, int Index, byte mode, ref byte ZwData, ref byte WltData);
        #endregion

        #region  HEX码转换为ASCII 码
        /// <summary>
        /// Both arrays go across as pointers to their first element and length goes by value. The
        /// managed side does no conversion of its own.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int hex_a(ref byte hex, ref byte a, int length);
        #endregion

        #region  ASCII 码转换为HEX 码
        /// <summary>
        /// Mirrors hex_a with the two buffers swapped; both arrays must be large enough for the
        /// native routine.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int a_hex(ref byte a, ref byte hex, int len);
        #endregion

        #region  创建网络连接函数
        /// <summary>
        /// The IP addresses are byte buffers rather than strings, so no string marshaling happens
        /// and the caller does any text encoding. Both ports are plain ints.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int Net_Connect(ref byte HostIp, int HostPort, ref byte ReaderIp, int ReaderPort);
        #endregion

        #region  Net_Exit
        /// <summary>
        /// Takes no arguments and returns only an int status.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int Net_Exit();
        #endregion
        #region  打开COM口连接函数
        /// <summary>
        /// port and baud are passed by value as plain ints.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int com_init(int port, int baud);
        #endregion
        #region  关闭COM口连接函数
        /// <summary>
        /// Takes no arguments and returns only an int status.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int com_exit();
        #endregion

        #region  获取身份证信息 char
        /// <summary>
        /// The StringBuilder is marshaled as an Ansi character buffer that native code writes into.
        /// Its Capacity must be set before the call, because that capacity is the buffer size
        /// handed to native code.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int GetCardInfoData(int index, StringBuilder value);
        #endregion

        #region  通用数据转换
        /// <summary>
        /// OutDataLen is passed by reference, so native code can write a length back into the
        /// caller's variable, while InDataLen goes by value.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int ReaderTransfer(int DeviceAddress, ref byte InData, int InDataLen, ref byte OutData, ref int OutDataLen);
        #endregion

        #region  转阀透传卡内存
        /// <summary>
        /// Three separate caller arrays are passed as pointers, and none of them comes with a
        /// length.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int InCmdFormContraler(int DeviceAddress, ref byte WData, ref byte UIDData, ref byte OutData);
        #endregion

        #region  转阀透传卡内存处理结果
        /// <summary>
        /// Data is a single pointer into a caller array, with no length.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int InResultFormContraler(int DeviceAddress, ref byte Data);
        #endregion

        #region  STB-9003设备出厂设置SAM模块的相关参数
        /// <summary>
        /// Only two ints cross, so no buffer setup is needed.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int ReaderFactorySetting(int DeviceAddress, int index);
        #endregion

        #region  存储保存位图数据
        /// <summary>
        /// Only an int index crosses, so no buffer is passed.
        /// </summary>
        [DllImport(@"rfidapi.dll")]
        public static extern int GetBmpPhoto(int index);
        #endregion

        #region 拆分图片
        /// <summary>
        /// This is the only import here that uses Cdecl. Byte arrays are blittable, so they are
        /// pinned during the call and native writes to szDstPicData show up directly in the
        /// caller's array. No length is passed for either array.
        /// </summary>
        [DllImport("DLL_File.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int unpack(byte[] pi_szSrcWltData, byte[] szDstPicData, int iIsSaveToBmp);
        #endregion

        #region  Sleep
        /// <summary>
        /// Blocks the calling thread for dwMilliseconds; on a UI thread the window stops responding
        /// for that long.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern void Sleep(int dwMilliseconds);
        #endregion

    }
}
