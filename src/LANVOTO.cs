/*
 * Checks for a hardware key through elep.dll and reads records from its memory. Both CheckDog
 * overloads run a challenge-response: the device signs 10 fresh random bytes, and the host
 * verifies the signature with a public key held in this class. They return true only if open, sign
 * and verify each return ELEP_SUCCESS. All methods share the static handle, result and key fields,
 * and each closes the device after any step that follows a successful open. ComDBReadinfo reads a
 * record count at offset 1152 and then that many 16-byte records, and joins them with commas.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Dog
{
    public class LANVOTO
    {
        // 判断接口返回值是否表示成功
        private static uint ELEP_SUCCESS = 0x80000000;

        // 产品公钥
        private static byte[] DJDBElepPubKey = new byte[132];
        /// <summary>
        /// Both CheckDog overloads verify with this key. CheckDog(string) points it at one of the
        /// product arrays, and that choice stays in place for later calls to CheckDog().
        /// </summary>
        private static byte[] ElepPubKey = new byte[132];
        //产品公钥
        private static byte[] ComDBElepPubKey = new byte[132];

        private static byte[] ZJElepPubKey = new byte[132];
        //产品公钥
        private static byte[] ZNDBElepPubKey = new byte[132];
        //产品公钥
        private static byte[] SHAPElepPubKey = new byte[132];

        //返回设备Handle
        private static UInt32 ElepDeviceHandle;
        // 设备主版本号
        private static UInt32 DEV_MAJ_NUMBER = 0x00000000;
        // 设备次版本号
        private static UInt32 DEV_MIN_NUMBER = 0x00000000;

        // Elep.h中函数声明
        [DllImport("elep.dll")]
        private static extern UInt32 ElepOpenFirst(UInt32 ulDevMajNumber, UInt32 ulDevMinNumber, UInt32 ulPin1, UInt32 ulPin2, UInt32 ulPin3, UInt32 ulPin4, ref UInt32 pulHandle);
        [DllImport("elep.dll")]
        private static extern UInt32 ElepClose(UInt32 ulDeviceHandle);
        [DllImport("elep.dll")]
        private static extern UInt32 ElepReadMemory(UInt32 ulDeviceHandle, UInt16 usOffset, byte[] pucBuff, UInt16 usDataLen);

        /// <summary>
        /// 计算签名的SDK接口
        /// </summary>
        [DllImport("elep.dll")]
        private static extern UInt32 ElepSign(UInt32 ulDeviceHandle, byte[] pucContent, UInt32 ulLen, byte[] pucSignature);
        /// <summary>
        /// 验证签名的SDK接口
        /// </summary>
        [DllImport("elep.dll")]
        private static extern UInt32 ElepVerifySign(byte[] pucPublicKey, byte[] pucContent, UInt32 ulLen, byte[] pucSignature);


        // 返回结果
        private static UInt32 ElepResult;
        //需读取的地址
        private static UInt16 ReadDatOffset = 1152;
        //读取数据的长度
        private static UInt16 ReadDatLength = 16;
        //数据的Buff
        private static byte[] ReadDatBuff = new byte[ReadDatLength];

        //试验环境加密狗比对方法
        public static Boolean CheckDog(string Dogtype)
        {

            // A new random challenge on each call means a signature from an earlier check will not
            // verify for this one.
            byte[] ContentBuff = new byte[10];

            byte[] pucSignature = new byte[128];
            // Sign and verify both get this length, so it must match the size of ContentBuff.
            UInt16 length = 10;

            using (RNGCryptoServiceProvider rd = new RNGCryptoServiceProvider())
            {
                rd.GetBytes(ContentBuff);
            }
            //连接加密锁
            ElepResult = ElepOpenFirst(DEV_MAJ_NUMBER, DEV_MIN_NUMBER, 0, 0, 0, 0, ref ElepDeviceHandle);
            // If the open fails there is no handle, so the method returns without calling
            // ElepClose.
            if (ElepResult != ELEP_SUCCESS)
            {
                return false;
            }
            //加密狗计算签名
            ElepResult = ElepSign(ElepDeviceHandle, ContentBuff, length, pucSignature);
            if (ElepResult != ELEP_SUCCESS)
            {
                //断开加密锁
                ElepClose(ElepDeviceHandle);
                return false;
            }
            //根据输入值选择验签的公钥
            switch (Dogtype.ToLower())
            { 
                // Matching ignores case, so "ZJ" and "zj" pick the same key. An unmatched name
                // falls to default and keeps whatever key ElepPubKey already refers to.
                case "zj":
                    ElepPubKey = ZJElepPubKey;
                    break;
                case "comdb":
                    ElepPubKey = ComDBElepPubKey;
                    break;
                case "zndb":
                    ElepPubKey = ZNDBElepPubKey;
                    break;
                case "shap":
                    ElepPubKey = SHAPElepPubKey;
                    break;
                case "djdb":
                    ElepPubKey = DJDBElepPubKey;
                    break;
                default:
                    break;
            }
            //验证签名
            ElepResult = ElepVerifySign(ElepPubKey, ContentBuff, length, pucSignature);
            // Verification happens on the host with the public key only. Any result other than
            // ELEP_SUCCESS counts as a failed check.
            if (ElepResult != ELEP_SUCCESS)
            {
                //断开加密锁
                ElepClose(ElepDeviceHandle);
                return false;
            }
            //断开加密锁
            ElepClose(ElepDeviceHandle);
            return true;
        }
        //正式环境加密狗比对方法
        public static Boolean CheckDog()
        {

            byte[] ContentBuff = new byte[10];

            byte[] pucSignature = new byte[128];
            UInt16 length = 10;

            using (RNGCryptoServiceProvider rd = new RNGCryptoServiceProvider())
            {
                rd.GetBytes(ContentBuff);
            }
            //连接加密锁
            ElepResult = ElepOpenFirst(DEV_MAJ_NUMBER, DEV_MIN_NUMBER, 0, 0, 0, 0, ref ElepDeviceHandle);
            if (ElepResult != ELEP_SUCCESS)
            {
                return false;
            }
            //加密狗计算签名
            ElepResult = ElepSign(ElepDeviceHandle, ContentBuff, length, pucSignature);
            if (ElepResult != ELEP_SUCCESS)
            {
                //断开加密锁
                ElepClose(ElepDeviceHandle);
                return false;
            }
            //验证签名
            ElepResult = ElepVerifySign(ElepPubKey, ContentBuff, length, pucSignature);
            if (ElepResult != ELEP_SUCCESS)
            {
                //断开加密锁
                ElepClose(ElepDeviceHandle);
                return false;
            }
            //断开加密锁
            ElepClose(ElepDeviceHandle);
            return true;
        }
        public static string ComDBReadinfo()
        {
            // Errors come back as a fixed message string rather than an exception, so callers must
            // check the returned text.
            string DogInfo = "";
            //连接加密锁
            ElepResult = ElepOpenFirst(DEV_MAJ_NUMBER, DEV_MIN_NUMBER, 0, 0, 0, 0, ref ElepDeviceHandle);
            if (ElepResult != ELEP_SUCCESS)
            {
                return "软件狗有错，请检查！";
            }
            //读取数据
            ReadDatOffset = 1152;
            // ReadDatOffset is reset just above because the loop below advances this static field.
            // Without the reset, a second call would start reading past the count record.
            ElepResult = ElepReadMemory(ElepDeviceHandle, ReadDatOffset, ReadDatBuff, ReadDatLength);
            int InfoCount = 0;
            if (ElepResult == ELEP_SUCCESS)
            {
                try
                {
                    // The first 16 bytes are decoded with the system default encoding and parsed
                    // as the record count. If the parse fails, the device is closed and the error
                    // message is returned.
                    InfoCount = int.Parse(Encoding.Default.GetString(ReadDatBuff));
                }
                catch
                {
                    //断开加密锁
                    ElepClose(ElepDeviceHandle);
                    return "软件狗有错，请检查！";
                }
            }
            else
            {
                //断开加密锁
                ElepClose(ElepDeviceHandle);
                return "软件狗有错，请检查！";
            }

            // Records follow the count at 16-byte steps. For example, a count of 2 reads 1168 and
            // then 1184.
            for (int j = 0; j < InfoCount; j++)
            {
                ReadDatOffset += ReadDatLength;
                ElepResult = ElepReadMemory(ElepDeviceHandle, ReadDatOffset, ReadDatBuff, ReadDatLength);
                if (ElepResult == ELEP_SUCCESS)
                {
                    DogInfo = DogInfo + Encoding.Default.GetString(ReadDatBuff).Trim()+",";
                }
                else
                {
                    // A failed read is skipped, so the result can hold fewer values than the
                    // count.
                    continue;
                }
            }

            ElepClose(ElepDeviceHandle);
            if (DogInfo.Trim().Length > 0)
            {
                // This drops the trailing comma, so "A,B," becomes "A,B". A count of 0, or every
                // read failing, leaves an empty string.
                DogInfo = DogInfo.Trim().Substring(0, DogInfo.Trim().Length - 1);
            }
            return DogInfo;
        }
    }
}
