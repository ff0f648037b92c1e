/*
 * Stand-in for Windows' wininet.dll (built as libwininet.so for Mono): only
 * InternetCheckConnection. It opens a TCP connection to the URL's host and port
 * (80 for http, 443 for https) and answers whether that worked. Where the
 * environment variable WININET_CHECK_HOST (host:port) is set, it connects there
 * instead.
 */
#include <netdb.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

int InternetCheckConnection(const char *url, int flags, int reserved)
{
    char host[256] = "", port[16] = "80";
    const char *target = getenv("WININET_CHECK_HOST");
    const char *start, *colon;
    size_t length;
    struct addrinfo hints, *addresses, *address;
    int connected = 0;

    (void)flags;
    (void)reserved;
    if (target != NULL && *target != '\0') {
        start = target;
    } else {
        if (url == NULL)
            return 0;
        if (strncmp(url, "https:", 6) == 0)
            strcpy(port, "443");
        start = strstr(url, "://");
        start = start != NULL ? start + 3 : url;
    }
    length = strcspn(start, ":/");
    if (length == 0 || length >= sizeof(host))
        return 0;
    memcpy(host, start, length);
    host[length] = '\0';
    colon = start + length;
    if (*colon == ':') {
        length = strcspn(colon + 1, "/");
        if (length == 0 || length >= sizeof(port))
            return 0;
        memcpy(port, colon + 1, length);
        port[length] = '\0';
    }

    memset(&hints, 0, sizeof(hints));
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &addresses) != 0)
        return 0;
    for (address = addresses; address != NULL && !connected; address = address->ai_next) {
        int s = socket(address->ai_family, address->ai_socktype, address->ai_protocol);
        if (s < 0)
            continue;
        connected = connect(s, address->ai_addr, address->ai_addrlen) == 0;
        close(s);
    }
    freeaddrinfo(addresses);
    return connected;
}
