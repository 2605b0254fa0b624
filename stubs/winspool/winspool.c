/* Stand-in for winspool.drv's SetDefaultPrinter on CUPS: the queue named like the printer
   (spaces and / \ # ? ' " turned into '_', as the other spooler stand-ins do) becomes CUPS's
   default through lpadmin -d. Built by stubs/host as libwinspool.drv.so. */
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

int SetDefaultPrinter(const char *name)
{
    if (name == NULL || *name == '\0')
        return 0;
    char *queue = strdup(name);
    for (char *c = queue; *c; c++)
        if (strchr(" \t\r\n/\\#?'\"", *c))
            *c = '_';
    pid_t pid = fork();
    if (pid == 0) {
        execlp("lpadmin", "lpadmin", "-d", queue, (char *)NULL);
        _exit(127);
    }
    free(queue);
    int status;
    if (pid < 0 || waitpid(pid, &status, 0) < 0)
        return 0;
    return WIFEXITED(status) && WEXITSTATUS(status) == 0;
}
