/*
 * Stand-in for the devcon_dll.dll device driver, for machines without the onboard serial
 * boards. GetPortsName reads the ports from the text file named by DEVCON_PORTS, one a line:
 * <hardware id> <instance id> <port index on its board> COM<n>
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <strings.h>

int GetPortsName(const char *VendorName, const char *Path, int *PortNum, int *index,
                 intptr_t *count)
{
    const char *name = getenv("DEVCON_PORTS");
    FILE *file = name ? fopen(name, "r") : NULL;
    char vendor[256], path[256];
    int slot, com, filled = 0;

    while (file && filled < 2
           && fscanf(file, "%255s %255s %d COM%d", vendor, path, &slot, &com) == 4)
    {
        if (strcasecmp(vendor, VendorName) == 0 && strcasecmp(path, Path) == 0)
        {
            PortNum[filled] = com;
            index[filled] = slot;
            filled++;
        }
    }
    if (file)
        fclose(file);
    *count = filled;
    return 0;
}
