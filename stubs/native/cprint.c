/*
 * Stand-in for the print manager gjppri/Cprint.dll (a device driver that can't be had here):
 * exports CloudPartPrint and GetStyleNames as the delegates in MIVOVEX.SokCall's APIService.cs
 * declare them. Those delegates carry no [UnmanagedFunctionPointer], so they use the platform's
 * default convention (stdcall on 32-bit Windows; Mono on Linux calls the C convention) and ANSI
 * strings (char *; Mono passes UTF-8), the message being a 1024-character StringBuilder buffer.
 * CloudPartPrint writes each job (printer, report, copies, template, data) to a new file in the
 * folder "spool" beside this library and returns 0 (success), or -1 with the reason when the
 * file can't be written. GetStyleNames knows no styles: it returns 0 and an empty list.
 * Built by build.sh (gcc, Linux) as gjppri/Cprint.dll.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <limits.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define MESSAGE_SIZE 1024

int CloudPartPrint(const char *printerName, const char *aReportName, const char *aTemplateJson,
                   const char *jsonData, int aCopies, char *message)
{
    static int job;
    Dl_info info;
    char dir[PATH_MAX], path[PATH_MAX + 64];
    struct timespec now;

    dladdr((void *)CloudPartPrint, &info);
    snprintf(dir, sizeof dir, "%s", info.dli_fname);
    char *slash = strrchr(dir, '/');
    snprintf(slash ? slash : dir, sizeof dir - (slash ? slash - dir : 0), slash ? "/spool" : "spool");
    mkdir(dir, 0755);

    clock_gettime(CLOCK_REALTIME, &now);
    snprintf(path, sizeof path, "%s/%lld%09ld-%d-%d.job", dir, (long long)now.tv_sec, now.tv_nsec,
             (int)getpid(), __sync_add_and_fetch(&job, 1));
    FILE *f = fopen(path, "w");
    if (!f) {
        snprintf(message, MESSAGE_SIZE, "spool file %s: %s", path, strerror(errno));
        return -1;
    }
    fprintf(f, "printer=%s\nreport=%s\ncopies=%d\ntemplate=%s\ndata=%s\n", printerName ? printerName : "",
            aReportName ? aReportName : "", aCopies, aTemplateJson ? aTemplateJson : "", jsonData ? jsonData : "");
    fclose(f);
    snprintf(message, MESSAGE_SIZE, "%s", path);
    return 0;
}

int GetStyleNames(const char *reportName, char *styleNames)
{
    styleNames[0] = '\0';
    return 0;
}
