/*
 * 替身(stand-in): 大华条码秤的 PLU 下发库 DhScalePluNet.dll (编译为 ELF 共享库 bin/DhScalePluNet.dll)。
 * 不连接真实的秤。dhSendPluDefault() 与原库一样只读配置文件:
 *   本库所在文件夹的 dhip.ini (前 6 行为说明, 之后每行 "IP<TAB>秤型") 与 dhplupathname.ini (PLU 文件路径,
 *   相对路径按本库所在文件夹解析), 以及该 PLU 文件。
 * 返回: -1 dhip.ini 不存在或没有秤; -3 dhplupathname.ini 不存在或为空; -4 PLU 文件不存在; -5 PLU 文件为空;
 *       否则在当前文件夹写 Return.txt (每台秤一行 "IP<TAB>0") 并返回 -6。
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdio.h>
#include <string.h>

#define LEN 4096

static void own_path(const char *file, char *out)
{
    Dl_info info;
    char dir[LEN];
    dladdr((void *)own_path, &info);
    strncpy(dir, info.dli_fname, LEN - 1);
    dir[LEN - 1] = '\0';
    snprintf(out, LEN, "%s/%s", dirname(dir), file);
}

static void trim_line(char *s)
{
    s[strcspn(s, "\r\n")] = '\0';
}

int dhSendPluDefault(void)
{
    char path[LEN], line[LEN], scales[64][LEN];
    int nScales = 0, nLine = 0;
    FILE *f;

    own_path("dhip.ini", path);
    if (!(f = fopen(path, "r")))
        return -1;
    while (fgets(line, LEN, f) && nScales < 64) {
        char *tab;
        trim_line(line);
        if (nLine++ < 6 || !(tab = strchr(line, '\t')) || tab == line)
            continue;
        *tab = '\0';
        strcpy(scales[nScales++], line);
    }
    fclose(f);
    if (nScales == 0)
        return -1;

    own_path("dhplupathname.ini", path);
    if (!(f = fopen(path, "r")))
        return -3;
    line[0] = '\0';
    fgets(line, LEN, f);
    fclose(f);
    trim_line(line);
    if (line[0] == '\0')
        return -3;
    for (char *p = line; *p; p++)
        if (*p == '\\')
            *p = '/';
    if (line[0] == '/')
        strcpy(path, line);
    else
        own_path(line, path);

    if (!(f = fopen(path, "r")))
        return -4;
    int empty = fgetc(f) == EOF;
    fclose(f);
    if (empty)
        return -5;

    if (!(f = fopen("Return.txt", "w")))
        return -6;
    for (int i = 0; i < nScales; i++)
        fprintf(f, "%s\t0\r\n", scales[i]);
    fclose(f);
    return -6;
}
