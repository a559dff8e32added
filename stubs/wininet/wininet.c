// Stand-in for wininet.dll's InternetGetConnectedState (Windows): reports a connection when a network interface other than loopback is up.
#include <ifaddrs.h>
#include <net/if.h>
int InternetGetConnectedState(int *description, int reserved)
{
    struct ifaddrs *list, *entry;
    int connected = 0;
    if (getifaddrs(&list) != 0) return 0;
    for (entry = list; entry; entry = entry->ifa_next)
        if ((entry->ifa_flags & IFF_UP) && !(entry->ifa_flags & IFF_LOOPBACK)) connected = 1;
    freeifaddrs(list);
    if (description) *description = connected ? 0x40 : 0;
    return connected;
}
