/* 替身：代替 Elep 加密狗 SDK（elep.dll）和加密狗本身，仅供测试和示例。
   工作目录中有 elep.dev（加密狗内存映像）即算插着加密狗。
   替身不存产品密钥：签名和验签一律失败，授权检查照旧有效。 */
#include <stdint.h>
#include <stdio.h>

// 成功返回值，同 LANVOTO.cs 中的 ELEP_SUCCESS
#define ELEP_SUCCESS 0x80000000u
#define ELEP_FAILED 0x00000001u

// 打开的加密狗
static FILE *ElepDevice;

uint32_t ElepOpenFirst(uint32_t ulDevMajNumber, uint32_t ulDevMinNumber, uint32_t ulPin1, uint32_t ulPin2, uint32_t ulPin3, uint32_t ulPin4, uint32_t *pulHandle)
{
    if (ElepDevice != NULL)
    {
        fclose(ElepDevice);
    }
    ElepDevice = fopen("elep.dev", "rb");
    if (ElepDevice == NULL)
    {
        return ELEP_FAILED;
    }
    *pulHandle = 1;
    return ELEP_SUCCESS;
}

uint32_t ElepClose(uint32_t ulDeviceHandle)
{
    if (ElepDevice == NULL)
    {
        return ELEP_FAILED;
    }
    fclose(ElepDevice);
    ElepDevice = NULL;
    return ELEP_SUCCESS;
}

uint32_t ElepReadMemory(uint32_t ulDeviceHandle, uint16_t usOffset, uint8_t *pucBuff, uint16_t usDataLen)
{
    if (ElepDevice == NULL || fseek(ElepDevice, usOffset, SEEK_SET) != 0 || fread(pucBuff, 1, usDataLen, ElepDevice) != usDataLen)
    {
        return ELEP_FAILED;
    }
    return ELEP_SUCCESS;
}

// 替身没有产品私钥，从不签名
uint32_t ElepSign(uint32_t ulDeviceHandle, const uint8_t *pucContent, uint32_t ulLen, uint8_t *pucSignature)
{
    return ELEP_FAILED;
}

// 替身不验签，一律失败
uint32_t ElepVerifySign(const uint8_t *pucPublicKey, const uint8_t *pucContent, uint32_t ulLen, const uint8_t *pucSignature)
{
    return ELEP_FAILED;
}
