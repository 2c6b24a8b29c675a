/*
 * Stand-in for the mxsp.dll serial interface driver, for machines without the onboard serial
 * boards. The ports' modes persist in the text file named by MXSP_STATE, "<port> <mode>" a line,
 * so that a later process can read what the service set.
 */
#include <stdio.h>
#include <stdlib.h>

#define MAX_PORTS 256
#define SIF_MODE_UNKNOWN 4

static int ports[MAX_PORTS], modes[MAX_PORTS];

/* Loads the state file into ports/modes and returns how many ports it holds. */
static int load(void)
{
    const char *name = getenv("MXSP_STATE");
    FILE *file = name ? fopen(name, "r") : NULL;
    int n = 0;

    while (file && n < MAX_PORTS && fscanf(file, "%d %d", &ports[n], &modes[n]) == 2)
        n++;
    if (file)
        fclose(file);
    return n;
}

void *mxsp_open(void)
{
    return malloc(1);
}

void mxsp_close(void *fd)
{
    free(fd);
}

int mxsp_get_interface(void *fd, int port_no)
{
    int n = load();

    for (int i = 0; i < n; i++)
        if (ports[i] == port_no)
            return modes[i];
    return SIF_MODE_UNKNOWN;
}

int mxsp_set_interface(void *fd, int port_no, int port_interface)
{
    const char *name = getenv("MXSP_STATE");
    int n, i = 0;
    FILE *file;

    if (port_interface < 0 || port_interface >= SIF_MODE_UNKNOWN || !name)
        return -1;
    n = load();
    while (i < n && ports[i] != port_no)
        i++;
    if (i == MAX_PORTS || !(file = fopen(name, "w")))
        return -1;
    ports[i] = port_no;
    modes[i] = port_interface;
    if (i == n)
        n++;
    for (i = 0; i < n; i++)
        fprintf(file, "%d %d\n", ports[i], modes[i]);
    fclose(file);
    return 0;
}

int msxp_list_interface(void)
{
    int n = load();

    for (int i = 0; i < n; i++)
        printf("COM%d %d\n", ports[i], modes[i]);
    fflush(stdout);
    return n;
}
