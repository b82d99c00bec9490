/* Stand-in for the Windows calls that Common.PInvoke declares (advapi32, srclient, user32, shell32).
 * Built into libadvapi32.so, libsrclient.so, libuser32.so and libshell32.so, which Mono loads in
 * place of the Windows DLLs. Registry keys are Mono's registry folders; calls that would change the
 * system print what they were asked to stderr and succeed. */
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef uint16_t wchar;

/* UTF-16 to UTF-8 (the basic plane is enough for key and file names); the result is malloc'd. */
static char *narrow(const wchar *w)
{
    size_t n = 0, i = 0;
    while (w && w[n]) n++;
    char *s = malloc(n * 3 + 1);
    for (size_t k = 0; k < n; k++) {
        wchar c = w[k];
        if (c < 0x80) s[i++] = (char)c;
        else if (c < 0x800) { s[i++] = 0xC0 | (c >> 6); s[i++] = 0x80 | (c & 0x3F); }
        else { s[i++] = 0xE0 | (c >> 12); s[i++] = 0x80 | ((c >> 6) & 0x3F); s[i++] = 0x80 | (c & 0x3F); }
    }
    s[i] = 0;
    return s;
}

/* A key handle is the malloc'd path of the key's folder. */
int RegOpenKeyExW(void *root, const wchar *subKey, uint32_t options, uint32_t sam, char **result)
{
    const char *base = getenv("MONO_REGISTRY_PATH") ? getenv("MONO_REGISTRY_PATH") : "/etc/mono/registry";
    const char *hive = (uint32_t)(uintptr_t)root == 0x80000003u ? "Users" : "LocalMachine";
    char *sub = narrow(subKey);
    char *path = malloc(strlen(base) + strlen(hive) + strlen(sub) + 3);
    sprintf(path, "%s/%s/", base, hive);
    size_t start = strlen(path);
    for (size_t i = 0; sub[i]; i++)
        path[start + i] = sub[i] == '\\' ? '/' : (sub[i] >= 'A' && sub[i] <= 'Z' ? sub[i] + 32 : sub[i]);
    path[start + strlen(sub)] = 0;
    free(sub);
    struct stat st;
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode)) { free(path); return 2; }
    *result = path;
    return 0;
}

int RegCloseKey(char *key)
{
    free(key);
    return 0;
}

static void save(const char *dir, FILE *out)
{
    char path[4096];
    snprintf(path, sizeof path, "%s/values.xml", dir);
    FILE *in = fopen(path, "rb");
    if (in) {
        char buf[8192];
        size_t n;
        while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
        fclose(in);
    }
    DIR *d = opendir(dir);
    struct dirent *e;
    while (d && (e = readdir(d))) {
        struct stat st;
        snprintf(path, sizeof path, "%s/%s", dir, e->d_name);
        if (e->d_name[0] != '.' && stat(path, &st) == 0 && S_ISDIR(st.st_mode)) save(path, out);
    }
    if (d) closedir(d);
}

/* Writes the values of the key and all its subkeys into a new file, as RegSaveKey writes a hive. */
int RegSaveKeyW(char *key, const wchar *file, void *security)
{
    char *name = narrow(file);
    int fd = open(name, O_WRONLY | O_CREAT | O_EXCL, 0644);
    free(name);
    if (fd < 0) return errno == EEXIST ? 183 : 5;
    FILE *out = fdopen(fd, "wb");
    save(key, out);
    fclose(out);
    return 0;
}

int RegReplaceKeyW(char *key, const wchar *subKey, const wchar *newFile, const wchar *oldFile)
{
    char *n = narrow(newFile), *o = narrow(oldFile);
    fprintf(stderr, "RegReplaceKey: %s replaced by %s, old hive kept as %s\n", key, n, o);
    free(n);
    free(o);
    return 0;
}

int OpenProcessToken(void *process, uint32_t access, void **token)
{
    *token = (void *)1;
    return 1;
}

int LookupPrivilegeValueW(const wchar *system, const wchar *name, int64_t *luid)
{
    *luid = 0;
    return 1;
}

int AdjustTokenPrivileges(void *token, int disableAll, void *state, uint32_t length, void *previous, void *returned)
{
    return 1;
}

#pragma pack(push, 1)
typedef struct { int32_t eventType, restorePtType; int64_t sequence; wchar description[256]; } RESTOREPOINTINFOW;
typedef struct { int32_t status; int64_t sequence; } STATEMGRSTATUS;
#pragma pack(pop)

/* BEGIN_SYSTEM_CHANGE (100) hands out the next sequence number; other events reuse the one given. */
int SRSetRestorePointW(RESTOREPOINTINFOW *info, STATEMGRSTATUS *status)
{
    static int64_t last;
    char *d = narrow(info->description);
    status->status = 0;
    status->sequence = info->eventType == 100 ? ++last : info->sequence;
    fprintf(stderr, "SRSetRestorePoint: event %d, \"%s\", sequence %lld\n", info->eventType, d, (long long)status->sequence);
    free(d);
    return 1;
}

int ExitWindowsEx(uint32_t flags, uint32_t reason)
{
    fprintf(stderr, "ExitWindowsEx: flags 0x%x, reason 0x%x\n", flags, reason);
    return 1;
}

typedef struct { uint32_t cbSize, fMask; void *hwnd; const wchar *lpVerb, *lpFile; } SHELLEXECUTEINFOW;

int ShellExecuteExW(SHELLEXECUTEINFOW *info)
{
    char *v = narrow(info->lpVerb), *f = narrow(info->lpFile);
    fprintf(stderr, "ShellExecuteEx: %s %s\n", v, f);
    free(v);
    free(f);
    return 1;
}
