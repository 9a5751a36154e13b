/* Stand-in for user32.dll on Linux (built as libuser32.so): FindWindow and PostMessage, as
 * WindowHelper declares them. A window is the file $PATCH_STANDIN_STATE/windows/<window name>,
 * made by the program that opens it (stubs/companion.sh) and holding that program's pid, which is
 * also the window's handle; the window is gone once the file or the program is. PostMessage writes
 * the message to the pipe <window name>.msg that the program waits on. */
#include <dirent.h>
#include <fcntl.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static int window_path(char *buf, size_t size, const char *name)
{
    const char *state = getenv("PATCH_STANDIN_STATE");
    return state != NULL && name != NULL &&
           (size_t)snprintf(buf, size, "%s/windows/%s", state, name) < size;
}

/* The pid in the window file, or 0 when there is no such window open. */
static long window_pid(const char *path)
{
    long pid = 0;
    FILE *f = fopen(path, "r");
    if (f == NULL)
        return 0;
    if (fscanf(f, "%ld", &pid) != 1)
        pid = 0;
    fclose(f);
    return (pid > 0 && kill((pid_t)pid, 0) == 0) ? pid : 0;
}

void *FindWindow(const char *class_name, const char *window_name)
{
    char path[4096];
    (void)class_name;
    if (!window_path(path, sizeof path, window_name))
        return NULL;
    return (void *)(intptr_t)window_pid(path);
}

int PostMessage(void *hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam)
{
    char dir[4096], path[4096];
    struct dirent *entry;
    int posted = 0;
    DIR *d;
    (void)wparam;
    (void)lparam;
    if (hwnd == NULL || !window_path(dir, sizeof dir, "") || (d = opendir(dir)) == NULL)
        return 0;
    while (!posted && (entry = readdir(d)) != NULL) {
        size_t len = strlen(entry->d_name);
        if (entry->d_name[0] == '.' || (len > 4 && strcmp(entry->d_name + len - 4, ".msg") == 0))
            continue;
        if (!window_path(path, sizeof path, entry->d_name) || window_pid(path) != (long)(intptr_t)hwnd)
            continue;
        char line[16];
        int length = snprintf(line, sizeof line, "%u\n", msg);
        strncat(path, ".msg", sizeof path - strlen(path) - 1);
        int fd = open(path, O_WRONLY | O_NONBLOCK);
        if (fd >= 0) {
            posted = write(fd, line, (size_t)length) == length;
            close(fd);
        }
    }
    closedir(d);
    return posted;
}
