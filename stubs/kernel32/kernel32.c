/*
 * 替身(stand-in): Windows kernel32 的 INI 读写函数,供 Mono 下的 DllImport("kernel32") 使用,
 * 编译为 bin/libkernel32.so。只实现调用方用到的两个函数:
 *   GetPrivateProfileString  读取 [section] key 的值; 节与键不区分大小写; 找不到时返回默认值;
 *                            结果截断为 size-1 个字符, 返回复制的字符数。
 *   WritePrivateProfileString 写入 key=value: 文件、节或键不存在时创建, 已存在时替换值。
 * 路径中的反斜杠按 '/' 处理; 文件开头的 UTF-8 BOM 忽略。
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define MAX_LINES 4096
#define LINE_LEN 4096

static void to_unix_path(const char *src, char *dst, size_t size)
{
    size_t i;
    for (i = 0; src[i] && i < size - 1; i++)
        dst[i] = src[i] == '\\' ? '/' : src[i];
    dst[i] = '\0';
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = '\0';
    return s;
}

/* 读取整个文件为行数组(去掉行尾换行), 返回行数; 文件不存在返回 -1 */
static int read_lines(const char *path, char **lines)
{
    char buf[LINE_LEN];
    int n = 0;
    FILE *f = fopen(path, "r");
    if (!f)
        return -1;
    while (n < MAX_LINES && fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = '\0';
        /* 跳过文件开头的 UTF-8 BOM (Mono 的 Encoding.Default 创建空文件时写入) */
        lines[n] = strdup(n == 0 && strncmp(buf, "\xEF\xBB\xBF", 3) == 0 ? buf + 3 : buf);
        n++;
    }
    fclose(f);
    return n;
}

static void free_lines(char **lines, int n)
{
    for (int i = 0; i < n; i++)
        free(lines[i]);
}

/* 若该行是节头 [name], 返回去掉空白的节名(写入 name), 否则返回 0 */
static int section_name(const char *line, char *name, size_t size)
{
    char tmp[LINE_LEN];
    char *s, *end;
    strncpy(tmp, line, sizeof tmp - 1);
    tmp[sizeof tmp - 1] = '\0';
    s = trim(tmp);
    if (*s != '[' || !(end = strchr(s, ']')))
        return 0;
    *end = '\0';
    strncpy(name, trim(s + 1), size - 1);
    name[size - 1] = '\0';
    return 1;
}

/* 若该行是 key=value 且键与 key 相同(不区分大小写), 返回值的起始位置, 否则 NULL */
static char *match_key(char *line, const char *key, char *tmp)
{
    char *eq;
    strcpy(tmp, line);
    eq = strchr(tmp, '=');
    if (!eq)
        return NULL;
    *eq = '\0';
    if (strcasecmp(trim(tmp), key) != 0)
        return NULL;
    return trim(eq + 1);
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *retVal, int size, const char *filePath)
{
    char path[LINE_LEN], name[LINE_LEN], tmp[LINE_LEN];
    char *lines[MAX_LINES];
    const char *value = def ? def : "";
    int n, in_section = 0, len;

    to_unix_path(filePath, path, sizeof path);
    n = read_lines(path, lines);
    for (int i = 0; i < n; i++) {
        char *v;
        if (section_name(lines[i], name, sizeof name)) {
            in_section = strcasecmp(name, section) == 0;
            continue;
        }
        if (in_section && (v = match_key(lines[i], key, tmp))) {
            value = v;
            break;
        }
    }
    if (size <= 0)
        len = 0;
    else {
        len = (int)strlen(value);
        if (len > size - 1)
            len = size - 1;
        memcpy(retVal, value, len);
        retVal[len] = '\0';
    }
    free_lines(lines, n > 0 ? n : 0);
    return len;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val,
                               const char *filePath)
{
    char path[LINE_LEN], name[LINE_LEN], tmp[LINE_LEN], entry[LINE_LEN];
    char *lines[MAX_LINES];
    int n, in_section = 0, section_end = -1, key_line = -1;
    FILE *f;

    to_unix_path(filePath, path, sizeof path);
    snprintf(entry, sizeof entry, "%s=%s", key, val ? val : "");
    n = read_lines(path, lines);
    if (n < 0)
        n = 0;
    for (int i = 0; i < n && key_line < 0; i++) {
        if (section_name(lines[i], name, sizeof name)) {
            in_section = strcasecmp(name, section) == 0;
            if (in_section)
                section_end = i;
            continue;
        }
        if (in_section) {
            if (match_key(lines[i], key, tmp))
                key_line = i;
            else if (*trim(strcpy(tmp, lines[i])))
                section_end = i;
        }
    }
    f = fopen(path, "w");
    if (!f) {
        free_lines(lines, n);
        return 0;
    }
    for (int i = 0; i < n; i++) {
        fprintf(f, "%s\r\n", i == key_line ? entry : lines[i]);
        if (key_line < 0 && i == section_end)
            fprintf(f, "%s\r\n", entry);
    }
    if (section_end < 0)
        fprintf(f, "[%s]\r\n%s\r\n", section, entry);
    fclose(f);
    free_lines(lines, n);
    return 1;
}
