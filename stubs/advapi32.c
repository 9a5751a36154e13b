/* Stand-in for advapi32.dll's service calls on Linux (built as libadvapi32.so), as ServiceHelper
 * makes them. A service is the file $PATCH_STANDIN_STATE/services/<service name> holding its state
 * as SERVICE_STATUS.dwCurrentState counts it (1 stopped, 4 running); a service with no file is not
 * installed. Each change of state is also noted, as "<service name> <state>", in
 * $PATCH_STANDIN_STATE/services.log. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define SERVICE_STOPPED 1
#define SERVICE_RUNNING 4
#define SERVICE_CONTROL_STOP 1

typedef struct {
    int type, state, controls_accepted, exit_code, specific_exit_code, check_point, wait_hint;
} SERVICE_STATUS;

typedef struct {
    char path[4096];
} handle;

static handle *new_handle(const char *dir, const char *name)
{
    handle *h;
    if (dir == NULL || name == NULL || (h = calloc(1, sizeof *h)) == NULL)
        return NULL;
    if ((size_t)snprintf(h->path, sizeof h->path, "%s/%s", dir, name) >= sizeof h->path) {
        free(h);
        return NULL;
    }
    return h;
}

static int read_state(const handle *h)
{
    int state = 0;
    FILE *f = fopen(h->path, "r");
    if (f == NULL)
        return 0;
    if (fscanf(f, "%d", &state) != 1)
        state = 0;
    fclose(f);
    return state;
}

static int write_state(const handle *h, int state, SERVICE_STATUS *status)
{
    FILE *f = fopen(h->path, "w");
    if (f == NULL)
        return 0;
    fprintf(f, "%d\n", state);
    if (fclose(f) != 0)
        return 0;
    const char *name = strrchr(h->path, '/') + 1;
    char log[4096];
    snprintf(log, sizeof log, "%.*s.log", (int)(name - 1 - h->path), h->path);
    if ((f = fopen(log, "a")) != NULL) {
        fprintf(f, "%s %d\n", name, state);
        fclose(f);
    }
    if (status != NULL) {
        memset(status, 0, sizeof *status);
        status->type = 0x10;
        status->state = state;
    }
    return 1;
}

void *OpenSCManager(const char *machine, const char *database, unsigned int access)
{
    (void)machine;
    (void)database;
    (void)access;
    return new_handle(getenv("PATCH_STANDIN_STATE"), "services");
}

void *OpenService(void *manager, const char *name, unsigned int desired_access)
{
    handle *h;
    (void)desired_access;
    if (manager == NULL || (h = new_handle(((handle *)manager)->path, name)) == NULL)
        return NULL;
    if (access(h->path, F_OK) != 0) {
        free(h);
        return NULL;
    }
    return h;
}

int QueryServiceStatus(void *service, SERVICE_STATUS *status)
{
    int state = read_state(service);
    if (state <= 0)
        return 0;
    memset(status, 0, sizeof *status);
    status->type = 0x10;
    status->state = state;
    return 1;
}

/* Only a running service takes the stop request. */
int ControlService(void *service, unsigned int control, SERVICE_STATUS *status)
{
    if (control != SERVICE_CONTROL_STOP || read_state(service) != SERVICE_RUNNING)
        return 0;
    return write_state(service, SERVICE_STOPPED, status);
}

/* A running service cannot be started again. */
int StartService(void *service, unsigned int argc, const char **argv)
{
    (void)argc;
    (void)argv;
    if (read_state(service) == SERVICE_RUNNING)
        return 0;
    return write_state(service, SERVICE_RUNNING, NULL);
}

int CloseServiceHandle(void *object)
{
    free(object);
    return 1;
}
