/*
 * Stand-in for the reader vendor's native SDK TelveBex.dll, not the SDK itself: built with gcc into
 * libTelveBex.so, which Mono loads for DllImport("TelveBex.dll") from beside QuavaBex.dll. It keeps a
 * small table of readers by IP and answers every call synchronously through the event callback given
 * to TelveBex_Init, as if each called tag answered at once. The telnet debug ports are plain TCP
 * listening sockets on 127.0.0.1.
 */
#include <stdint.h>
#include <string.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <netinet/in.h>
#include <sys/socket.h>

enum EN_RESULT
{
    TELVEBEX_OK = 0,
    TELVEBEX_ERR_READER_NOT_CONNECT,
    TELVEBEX_ERR_READER_TIMEOUT,
    TELVEBEX_ERR_READER_ALREADY_EXIST,
    TELVEBEX_ERR_READER_READER_NOT_EXIST,
    TELVEBEX_ERR_SDK_NOT_INIT,
    TELVEBEX_ERR_PARAM_WRONG,
    TELVEBEX_ERR_DEV_COUNT_REACH_MAX,
};

enum EN_EVENT_CODE
{
    EVENT_CONNECT_OK = 1,
    EVENT_DISCONNECT = 3,
    EVENT_CARD_READ = 4,
    EVENT_CALL_ACK = 5,
    EVENT_SMS_ACK = 6,
    EVENT_BULK_CALL_ACK = 7,
};

typedef struct
{
    uint32_t slot;
    uint32_t cardNo;
    uint8_t attr;
    uint8_t extData[7];
    int8_t rssi;
} TELVEBEX_CARD;

typedef struct
{
    uint32_t cardNo;
    uint8_t mode;
} TELVEBEX_CALL_CARD;

typedef int (*TelveBex_Event_CallBack)(int eventCode, int result, const char *devIp, TELVEBEX_CARD *pCard);

#define MAX_READERS 8
#define MAX_DEBUG_PORTS 8
#define READ_RSSI (-45)

static TelveBex_Event_CallBack eventCb;
static char readers[MAX_READERS][64];        /* "" marks a free entry */
static uint16_t debugPorts[MAX_DEBUG_PORTS]; /* 0 marks a free entry */
static int debugSockets[MAX_DEBUG_PORTS];

/* A reader is addressed by its IP, or all of them by "0". */
static int is_target(int i, const char *devIp)
{
    return readers[i][0] && (strcmp(devIp, "0") == 0 || strcmp(readers[i], devIp) == 0);
}

static int has_target(const char *devIp)
{
    for (int i = 0; devIp && i < MAX_READERS; i++)
        if (is_target(i, devIp))
            return 1;
    return 0;
}

static int card_ok(uint32_t cardNo, uint32_t mode)
{
    return ((cardNo >= 1 && cardNo <= 0xFFFFFE) || cardNo == 0xFFFFFFFF) && mode <= 1;
}

static void fire(int eventCode, const char *devIp, uint32_t slot, uint32_t cardNo)
{
    TELVEBEX_CARD card;
    memset(&card, 0, sizeof card);
    card.slot = slot;
    card.cardNo = cardNo;
    if (eventCode == EVENT_CARD_READ)
        card.rssi = READ_RSSI;
    eventCb(eventCode, TELVEBEX_OK, devIp, &card);
}

int TelveBex_Init(intptr_t ver, TelveBex_Event_CallBack cb)
{
    if (ver != 0x01 || cb == NULL)
        return TELVEBEX_ERR_PARAM_WRONG;
    eventCb = cb;
    return TELVEBEX_OK;
}

int TelveBex_NewReader(const char *devIp)
{
    int empty = -1;
    if (eventCb == NULL)
        return TELVEBEX_ERR_SDK_NOT_INIT;
    if (devIp == NULL || devIp[0] == '\0' || strlen(devIp) >= sizeof readers[0])
        return TELVEBEX_ERR_PARAM_WRONG;
    for (int i = 0; i < MAX_READERS; i++)
    {
        if (strcmp(readers[i], devIp) == 0)
            return TELVEBEX_ERR_READER_ALREADY_EXIST;
        if (empty < 0 && readers[i][0] == '\0')
            empty = i;
    }
    if (empty < 0)
        return TELVEBEX_ERR_DEV_COUNT_REACH_MAX;
    strcpy(readers[empty], devIp);
    eventCb(EVENT_CONNECT_OK, TELVEBEX_OK, devIp, NULL);
    return TELVEBEX_OK;
}

int TelveBex_DelReader(const char *devIp)
{
    if (eventCb == NULL)
        return TELVEBEX_ERR_SDK_NOT_INIT;
    for (int i = 0; devIp && i < MAX_READERS; i++)
    {
        if (readers[i][0] && strcmp(readers[i], devIp) == 0)
        {
            readers[i][0] = '\0';
            eventCb(EVENT_DISCONNECT, TELVEBEX_OK, devIp, NULL);
            return TELVEBEX_OK;
        }
    }
    return TELVEBEX_ERR_READER_READER_NOT_EXIST;
}

int TelveBex_CallLabel(const char *devIp, uint32_t slot, uint32_t cardNo, uint32_t mode, uint32_t keepSeconds)
{
    if (eventCb == NULL)
        return TELVEBEX_ERR_SDK_NOT_INIT;
    if (slot < 1 || !card_ok(cardNo, mode) || keepSeconds < 1 || keepSeconds > 10)
        return TELVEBEX_ERR_PARAM_WRONG;
    if (!has_target(devIp))
        return TELVEBEX_ERR_READER_READER_NOT_EXIST;
    for (int i = 0; i < MAX_READERS; i++)
    {
        if (is_target(i, devIp))
        {
            fire(EVENT_CALL_ACK, readers[i], slot, 0);
            fire(EVENT_CARD_READ, readers[i], slot, cardNo);
        }
    }
    return TELVEBEX_OK;
}

int TelveBex_BulkCallLabel(const char *devIp, uint32_t slot, uint32_t keepSeconds, const TELVEBEX_CALL_CARD *card, uint32_t cardNum)
{
    if (eventCb == NULL)
        return TELVEBEX_ERR_SDK_NOT_INIT;
    if (slot < 1 || keepSeconds < 1 || keepSeconds > 10 || card == NULL || cardNum < 1 || cardNum > 500)
        return TELVEBEX_ERR_PARAM_WRONG;
    for (uint32_t n = 0; n < cardNum; n++)
        if (!card_ok(card[n].cardNo, card[n].mode))
            return TELVEBEX_ERR_PARAM_WRONG;
    if (!has_target(devIp))
        return TELVEBEX_ERR_READER_READER_NOT_EXIST;
    for (int i = 0; i < MAX_READERS; i++)
    {
        if (is_target(i, devIp))
        {
            fire(EVENT_BULK_CALL_ACK, readers[i], slot, 0);
            for (uint32_t n = 0; n < cardNum; n++)
                fire(EVENT_CARD_READ, readers[i], slot, card[n].cardNo);
        }
    }
    return TELVEBEX_OK;
}

int TelveBex_SmsNotify(const char *devIp, uint32_t slot, uint32_t cardNo, uint32_t code, const char *content)
{
    if (eventCb == NULL)
        return TELVEBEX_ERR_SDK_NOT_INIT;
    if (slot < 1 || !card_ok(cardNo, 0) || code > 3 || content == NULL || content[0] != '#')
        return TELVEBEX_ERR_PARAM_WRONG;
    if (!has_target(devIp))
        return TELVEBEX_ERR_READER_READER_NOT_EXIST;
    for (int i = 0; i < MAX_READERS; i++)
        if (is_target(i, devIp))
            fire(EVENT_SMS_ACK, readers[i], slot, 0);
    return TELVEBEX_OK;
}

int TelveBex_OpenTelnetDebug(uint16_t port)
{
    struct sockaddr_in addr;
    int one = 1;
    int fd;
    if (eventCb == NULL)
        return TELVEBEX_ERR_SDK_NOT_INIT;
    for (int i = 0; port != 0 && i < MAX_DEBUG_PORTS; i++)
    {
        if (debugPorts[i] != 0)
            continue;
        fd = socket(AF_INET, SOCK_STREAM, 0);
        if (fd < 0)
            return TELVEBEX_ERR_PARAM_WRONG;
        memset(&addr, 0, sizeof addr);
        addr.sin_family = AF_INET;
        addr.sin_port = htons(port);
        addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
        setsockopt(fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
        if (bind(fd, (struct sockaddr *)&addr, sizeof addr) != 0 || listen(fd, 4) != 0)
        {
            close(fd);
            return TELVEBEX_ERR_PARAM_WRONG;
        }
        debugPorts[i] = port;
        debugSockets[i] = fd;
        return TELVEBEX_OK;
    }
    return TELVEBEX_ERR_PARAM_WRONG;
}

int TelveBex_CloseTelnetDebug(uint16_t port)
{
    int found = 0;
    if (eventCb == NULL)
        return TELVEBEX_ERR_SDK_NOT_INIT;
    for (int i = 0; i < MAX_DEBUG_PORTS; i++)
    {
        if (debugPorts[i] != 0 && (port == 0 || debugPorts[i] == port))
        {
            close(debugSockets[i]);
            debugPorts[i] = 0;
            found = 1;
        }
    }
    return found || port == 0 ? TELVEBEX_OK : TELVEBEX_ERR_PARAM_WRONG;
}
