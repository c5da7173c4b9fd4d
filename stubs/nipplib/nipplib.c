/*
 * Stand-in for the native iPrint client library nipplib.dll, which cannot be had here.
 * Built with gcc as an ELF shared library under the name nipplib.dll (see stubs/start), so the
 * DllImport in src/iPrint/iPrintClientAccess.cs loads it on Linux.
 *
 * IppListInstalledPrinters reads the installed printers from a text file, one a line:
 *   printer name|port (the printer URI)|iPrint flag|installed-for-user flag
 * from $NIPPLIB_PRINTERS, or printers.txt beside the library.
 * TrayJobRegisterEx appends "printer URI|job id|document|size in KB|state" to $NIPPLIB_TRAY_LOG,
 * or tray.log beside the library.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Laid out exactly as IPPInstalledPrinters in iPrintClientAccess.cs: UTF-16 strings. */
typedef struct {
    uint16_t printerName[256];
    uint16_t portName[512];
    int32_t userPrinter;
    int32_t persistence;
    uint32_t removeTimeLow;
    uint32_t removeTimeHigh;
    int32_t iPrintPrinter;
    int32_t installedAsWSACL;
    int32_t installedForUser;
    uint16_t directPrintCommand[512];
} InstalledPrinter;

int IPrintInitialize(void) { return 0; }

int IPrintShutdown(void) { return 0; }

/* The path in the environment variable, else the named file in this library's folder. */
static void data_path(const char *variable, const char *file, char *path, size_t size)
{
    const char *value = getenv(variable);
    Dl_info info;
    if (value != NULL && *value != '\0') {
        snprintf(path, size, "%s", value);
        return;
    }
    dladdr((void *)data_path, &info);
    snprintf(path, size, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    size_t folder = slash != NULL ? (size_t)(slash + 1 - path) : 0;
    snprintf(path + folder, size - folder, "%s", file);
}

/* ASCII into a UTF-16 field, cut to fit with its terminating zero. */
static void to_utf16(uint16_t *target, size_t length, const char *text)
{
    size_t i;
    for (i = 0; i + 1 < length && text[i] != '\0'; i++) {
        target[i] = (unsigned char)text[i];
    }
    target[i] = 0;
}

int IppListInstalledPrinters(int all, InstalledPrinter **list, int *numFound, void *error)
{
    char path[4096], line[2048];
    int count = 0, capacity = 4;
    InstalledPrinter *printers;
    FILE *file;
    (void)all;
    (void)error;

    data_path("NIPPLIB_PRINTERS", "printers.txt", path, sizeof path);
    file = fopen(path, "r");
    if (file == NULL) {
        return -1;
    }
    printers = calloc(capacity, sizeof(InstalledPrinter));
    while (fgets(line, sizeof line, file) != NULL) {
        char *name = strtok(line, "|\r\n");
        char *port = strtok(NULL, "|\r\n");
        char *iprint = strtok(NULL, "|\r\n");
        char *forUser = strtok(NULL, "|\r\n");
        if (name == NULL || port == NULL || iprint == NULL || forUser == NULL || name[0] == '#') {
            continue;
        }
        if (count == capacity) {
            capacity *= 2;
            printers = realloc(printers, capacity * sizeof(InstalledPrinter));
        }
        memset(&printers[count], 0, sizeof(InstalledPrinter));
        to_utf16(printers[count].printerName, 256, name);
        to_utf16(printers[count].portName, 512, port);
        printers[count].iPrintPrinter = atoi(iprint);
        printers[count].installedForUser = atoi(forUser);
        count++;
    }
    fclose(file);
    *list = printers;
    *numFound = count;
    return 0;
}

int TrayJobRegisterEx(const char *printerUri, int jobId, const char *docName, int docSizeInKb, int state)
{
    char path[4096];
    FILE *file;

    data_path("NIPPLIB_TRAY_LOG", "tray.log", path, sizeof path);
    file = fopen(path, "a");
    if (file == NULL) {
        return -1;
    }
    fprintf(file, "%s|%d|%s|%d|%d\n", printerUri, jobId, docName, docSizeInKb, state);
    fclose(file);
    return 0;
}
