/*
 * 替身(stand-in): 顶尖(Aclas)条码秤 SDK AclasSDK.dll (编译为 ELF 共享库 bin/AclasSDK.dll), 不连接真实的秤。
 *   AclasSDK_Initialize       返回成功。
 *   AclasSDK_GetDevicesInfo   按 DJComm 声明的 TASSDKDeviceInfo (Pack = 1) 填写: 所问的地址、端口 5002、协议 1。
 *   AclasSDK_ExecTaskA        返回任务句柄; 在另一线程读取下发文件, 每行以代码 1 报告进度, 完成时报告代码 0;
 *                             文件读不了时报告错误代码 0x0101。lpUserData 原样交回回调。
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ASSDK_Err_Success 0
#define ASSDK_Err_Progress 1
#define ASSDK_Err_0x0101 0x0101

#pragma pack(push, 1)
typedef struct {
    uint32_t ProtocolType;
    uint32_t Addr;
    uint32_t Port;
    uint8_t Name[16];
    uint32_t ID;
    uint32_t Version;
    uint8_t Country;
    uint8_t DepartmentID;
    uint8_t KeyType;
    uint64_t PrinterDot;
    int64_t PrnStartDate;
    uint32_t LabelPage;
    uint32_t PrinterNo;
    uint16_t PLUStorage;
    uint16_t HotKeyCount;
    uint16_t NutritionStorage;
    uint16_t DiscountStorage;
    uint16_t Note1Storage;
    uint16_t Note2Storage;
    uint16_t Note3Storage;
    uint16_t Note4Storage;
    uint8_t FirmwareVersion[12];
    uint8_t DefaultProtocol;
    uint8_t LFCodeLen;
    uint8_t DeviceId[4];
    uint8_t StockId[4];
    uint8_t Adjunct[155];
} TASSDKDeviceInfo;
#pragma pack(pop)

typedef void (*TASSDKOnProgressEvent)(uint32_t nErrorCode, uint32_t Index, uint32_t Total, void *lpUserData);

typedef struct {
    char fileName[4096];
    TASSDKOnProgressEvent onProgress;
    void *userData;
} Task;

int AclasSDK_Initialize(void *adjunct)
{
    (void)adjunct;
    return 1;
}

int AclasSDK_GetDevicesInfo(uint32_t Addr, uint32_t Port, uint32_t ProtocolType, TASSDKDeviceInfo *info)
{
    (void)Port;
    (void)ProtocolType;
    memset(info, 0, sizeof *info);
    info->ProtocolType = 1;
    info->Addr = Addr;
    info->Port = 5002;
    memcpy(info->Name, "Aclas stand-in", 14);
    info->DefaultProtocol = 1;
    return 1;
}

static void *run_task(void *arg)
{
    Task *task = arg;
    char line[4096];
    uint32_t total = 0, index = 0;
    FILE *f = fopen(task->fileName, "r");
    if (!f) {
        task->onProgress(ASSDK_Err_0x0101, 0, 0, task->userData);
        free(task);
        return NULL;
    }
    while (fgets(line, sizeof line, f))
        total++;
    rewind(f);
    while (fgets(line, sizeof line, f))
        task->onProgress(ASSDK_Err_Progress, ++index, total, task->userData);
    fclose(f);
    task->onProgress(ASSDK_Err_Success, index, total, task->userData);
    free(task);
    return NULL;
}

void *AclasSDK_ExecTaskA(uint32_t Addr, uint32_t Port, uint32_t ProtocolType, uint32_t ProcType, uint32_t DataType,
                         const char *FileName, TASSDKOnProgressEvent OnProgress, void *lpUserData)
{
    pthread_t thread;
    Task *task = calloc(1, sizeof *task);
    (void)Addr, (void)Port, (void)ProtocolType, (void)ProcType, (void)DataType;
    strncpy(task->fileName, FileName, sizeof task->fileName - 1);
    for (char *p = task->fileName; *p; p++)
        if (*p == '\\')
            *p = '/';
    task->onProgress = OnProgress;
    task->userData = lpUserData;
    pthread_create(&thread, NULL, run_task, task);
    pthread_detach(thread);
    return (void *)(uintptr_t)thread;
}
