/*
 * Stand-in for an RP1210 vendor library (RP1210_* functions, as 021's Rp1210Library and 009's COM wrapper
 * bind them), acting as one adapter (device 1) on one simulated truck (vehicle.h): the engine (source
 * address 0x00) broadcasts EEC1 (engine speed) every 20 ms and CCVS (wheel-based speed) every 100 ms, and
 * answers requests (PGN 0xEA00) for the VIN (0xFEEC) and the product identification number (0xFF16).
 * Messages read in the J1939 format: timestamp (4, big endian), [echo byte], PGN (3, little endian),
 * how/priority, source, destination, data. Filters, echo and address claim follow RP1210.
 */
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include "vehicle.h"

#define ERR_INVALID_CLIENT_ID 129
#define ERR_CLIENT_AREA_FULL 131
#define ERR_INVALID_DEVICE 134
#define ERR_INVALID_PROTOCOL 136
#define ERR_MESSAGE_TOO_LONG 141
#define ERR_COMMAND_NOT_SUPPORTED 143
#define ERR_INVALID_COMMAND 144
#define ERR_ADDRESS_CLAIM_FAILED 146
#define ERR_ADDRESS_NEVER_CLAIMED 157
#define ERR_MAX_FILTERS_EXCEEDED 161
#define ERR_INVALID_IOCTL_ID 600

#define CMD_SET_ALL_FILTERS_TO_PASS 3
#define CMD_SET_J1939_FILTER 4
#define CMD_ECHO_TRANSMITTED 16
#define CMD_SET_ALL_FILTERS_TO_DISCARD 17
#define CMD_PROTECT_J1939_ADDRESS 19
#define CMD_SET_J1939_FILTER_TYPE 25
#define CMD_RELEASE_J1939_ADDRESS 31

#define PGN_REQUEST 0xEA00
#define PGN_EEC1 0xF004
#define PGN_CCVS 0xFEF1
#define PGN_VI 0xFEEC
#define PGN_PI 0xFF16
#define ENGINE_ADDRESS 0x00

#define MAX_CLIENTS 16
#define MAX_FILTERS 32
#define QUEUE_LENGTH 64
#define MAX_MESSAGE 64

typedef struct {
    int flags;
    uint32_t pgn;
    uint8_t priority, source, destination;
} filter_t;

typedef struct {
    uint32_t pgn;
    uint8_t priority, source, destination, echo;
    uint8_t data[MAX_MESSAGE];
    int length;
} message_t;

typedef struct {
    int used, echo, passAll, inclusive, filterCount, claimedAddress;
    filter_t filters[MAX_FILTERS];
    message_t queue[QUEUE_LENGTH];
    int head, count;
    uint64_t connectedAt, nextEec1, nextCcvs;
} client_t;

static client_t clients[MAX_CLIENTS];

static client_t *get_client(short id)
{
    return id >= 0 && id < MAX_CLIENTS && clients[id].used ? &clients[id] : NULL;
}

static int passes_filters(const client_t *client, const message_t *message)
{
    if (client->passAll) {
        return 1;
    }
    if (client->filterCount == 0) {
        return 0;
    }
    int matches = 0;
    for (int i = 0; i < client->filterCount && !matches; i++) {
        const filter_t *f = &client->filters[i];
        matches = (!(f->flags & 0x01) || f->pgn == message->pgn)
            && (!(f->flags & 0x02) || f->priority == message->priority)
            && (!(f->flags & 0x04) || f->source == message->source)
            && (!(f->flags & 0x08) || f->destination == message->destination);
    }
    return client->inclusive ? matches : !matches;
}

static void enqueue(client_t *client, const message_t *message)
{
    if (!message->echo && !passes_filters(client, message)) {
        return;
    }
    if (client->count == QUEUE_LENGTH) {
        client->head = (client->head + 1) % QUEUE_LENGTH;
        client->count--;
    }
    client->queue[(client->head + client->count) % QUEUE_LENGTH] = *message;
    client->count++;
}

static void broadcast(client_t *client, uint32_t pgn, uint8_t priority, const uint8_t *data, int length)
{
    message_t m = { .pgn = pgn, .priority = priority, .source = ENGINE_ADDRESS, .destination = 0xFF, .length = length };
    memcpy(m.data, data, (size_t)length);
    enqueue(client, &m);
}

/* The engine's periodic messages that are due. */
static void vehicle_broadcasts(client_t *client)
{
    uint64_t now = vehicle_ms();
    if (now >= client->nextEec1) {
        unsigned raw = (unsigned)(vehicle_rpm() * 8.0 + 0.5);
        uint8_t eec1[8] = { 0xF0, 0x7D, 0x7D, (uint8_t)(raw & 0xFF), (uint8_t)(raw >> 8), ENGINE_ADDRESS, 0xF0, 0x7D };
        broadcast(client, PGN_EEC1, 3, eec1, 8);
        client->nextEec1 = now + 20;
    }
    if (now >= client->nextCcvs) {
        unsigned raw = (unsigned)(vehicle_speed_kph() * 256.0 + 0.5);
        uint8_t ccvs[8] = { 0xC3, (uint8_t)(raw & 0xFF), (uint8_t)(raw >> 8), 0x00, 0x00, 0x00, 0x00, 0xFF };
        broadcast(client, PGN_CCVS, 6, ccvs, 8);
        client->nextCcvs = now + 100;
    }
}

short RP1210_ClientConnect(void *windowHandle, short deviceId, const char *protocol, int32_t sendBuffer, int32_t receiveBuffer, short isAppPacketizing)
{
    (void)windowHandle; (void)sendBuffer; (void)receiveBuffer; (void)isAppPacketizing;
    if (deviceId != 1) {
        return ERR_INVALID_DEVICE;
    }
    if (protocol == NULL || strncmp(protocol, "J1939", 5) != 0 || (protocol[5] != '\0' && protocol[5] != ':')) {
        return ERR_INVALID_PROTOCOL;
    }
    for (short id = 0; id < MAX_CLIENTS; id++) {
        if (!clients[id].used) {
            memset(&clients[id], 0, sizeof(client_t));
            clients[id].used = 1;
            clients[id].claimedAddress = -1;
            clients[id].connectedAt = vehicle_ms();
            clients[id].nextEec1 = clients[id].nextCcvs = clients[id].connectedAt;
            return id;
        }
    }
    return ERR_CLIENT_AREA_FULL;
}

short RP1210_ClientDisconnect(short clientId)
{
    client_t *client = get_client(clientId);
    if (client == NULL) {
        return ERR_INVALID_CLIENT_ID;
    }
    client->used = 0;
    return 0;
}

short RP1210_SendMessage(short clientId, const uint8_t *message, short size, short notifyStatusOnTx, short blockOnSend)
{
    (void)notifyStatusOnTx; (void)blockOnSend;
    client_t *client = get_client(clientId);
    if (client == NULL) {
        return ERR_INVALID_CLIENT_ID;
    }
    if (size < 6 || size - 6 > MAX_MESSAGE) {
        return ERR_MESSAGE_TOO_LONG;
    }
    message_t sent = { .pgn = (uint32_t)(message[0] | (message[1] << 8) | (message[2] << 16)), .priority = (uint8_t)(message[3] & 7),
                       .source = message[4], .destination = message[5], .length = size - 6 };
    memcpy(sent.data, message + 6, (size_t)sent.length);
    if (client->claimedAddress < 0 || sent.source != client->claimedAddress) {
        return ERR_ADDRESS_NEVER_CLAIMED;
    }
    if (client->echo) {
        message_t echo = sent;
        echo.echo = 1;
        enqueue(client, &echo);
    }
    if (sent.pgn == PGN_REQUEST && sent.length >= 3 && (sent.destination == 0xFF || sent.destination == ENGINE_ADDRESS)) {
        uint32_t requested = (uint32_t)(sent.data[0] | (sent.data[1] << 8) | (sent.data[2] << 16));
        const char *text = requested == PGN_VI ? vehicle_vin() : requested == PGN_PI ? vehicle_pin() : NULL;
        if (text != NULL) {
            message_t answer = { .pgn = requested, .priority = 6, .source = ENGINE_ADDRESS, .destination = sent.source };
            answer.length = snprintf((char *)answer.data, MAX_MESSAGE, "%s*", text);
            enqueue(client, &answer);
        }
    }
    return 0;
}

short RP1210_ReadMessage(short clientId, uint8_t *buffer, short bufferSize, short blockOnRead)
{
    (void)blockOnRead;
    client_t *client = get_client(clientId);
    if (client == NULL) {
        return -ERR_INVALID_CLIENT_ID;
    }
    vehicle_broadcasts(client);
    if (client->count == 0) {
        return 0;
    }
    const message_t *m = &client->queue[client->head];
    int n = 0;
    int needed = 10 + (client->echo ? 1 : 0) + m->length;
    if (needed > bufferSize) {
        return -ERR_MESSAGE_TOO_LONG;
    }
    uint32_t timestamp = (uint32_t)(vehicle_ms() - client->connectedAt);
    buffer[n++] = (uint8_t)(timestamp >> 24);
    buffer[n++] = (uint8_t)(timestamp >> 16);
    buffer[n++] = (uint8_t)(timestamp >> 8);
    buffer[n++] = (uint8_t)timestamp;
    if (client->echo) {
        buffer[n++] = m->echo;
    }
    buffer[n++] = (uint8_t)(m->pgn & 0xFF);
    buffer[n++] = (uint8_t)((m->pgn >> 8) & 0xFF);
    buffer[n++] = (uint8_t)((m->pgn >> 16) & 0xFF);
    buffer[n++] = m->priority;
    buffer[n++] = m->source;
    buffer[n++] = m->destination;
    memcpy(buffer + n, m->data, (size_t)m->length);
    n += m->length;
    client->head = (client->head + 1) % QUEUE_LENGTH;
    client->count--;
    return (short)n;
}

short RP1210_SendCommand(short command, short clientId, const uint8_t *payload, short size)
{
    client_t *client = get_client(clientId);
    if (client == NULL) {
        return ERR_INVALID_CLIENT_ID;
    }
    switch (command) {
    case CMD_SET_ALL_FILTERS_TO_PASS:
        client->passAll = 1;
        return 0;
    case CMD_SET_ALL_FILTERS_TO_DISCARD:
        client->passAll = 0;
        client->filterCount = 0;
        return 0;
    case CMD_SET_J1939_FILTER_TYPE:
        if (payload == NULL || size < 1) {
            return ERR_INVALID_COMMAND;
        }
        client->inclusive = payload[0] == 0;
        client->passAll = 0;
        return 0;
    case CMD_SET_J1939_FILTER:
        if (payload == NULL || size < 7) {
            return ERR_INVALID_COMMAND;
        }
        if (client->filterCount == MAX_FILTERS) {
            return ERR_MAX_FILTERS_EXCEEDED;
        }
        client->filters[client->filterCount++] = (filter_t){ payload[0], (uint32_t)(payload[1] | (payload[2] << 8) | (payload[3] << 16)),
                                                             payload[4], payload[5], payload[6] };
        return 0;
    case CMD_ECHO_TRANSMITTED:
        if (payload == NULL || size < 1) {
            return ERR_INVALID_COMMAND;
        }
        client->echo = payload[0] != 0;
        return 0;
    case CMD_PROTECT_J1939_ADDRESS:
        if (payload == NULL || size < 10) {
            return ERR_INVALID_COMMAND;
        }
        if (payload[0] == ENGINE_ADDRESS || payload[0] > 0xFD) {
            return ERR_ADDRESS_CLAIM_FAILED;
        }
        client->claimedAddress = payload[0];
        return 0;
    case CMD_RELEASE_J1939_ADDRESS:
        client->claimedAddress = -1;
        return 0;
    default:
        return ERR_COMMAND_NOT_SUPPORTED;
    }
}

short RP1210_GetHardwareStatus(short clientId, uint8_t *info, short infoSize, short blockOnRequest)
{
    (void)blockOnRequest;
    if (get_client(clientId) == NULL) {
        return ERR_INVALID_CLIENT_ID;
    }
    if (infoSize < 16) {
        return ERR_INVALID_COMMAND;
    }
    int connected = 0;
    for (int i = 0; i < MAX_CLIENTS; i++) {
        connected += clients[i].used;
    }
    memset(info, 0, (size_t)infoSize);
    info[0] = 0x01 | 0x04;        /* device located, external */
    info[1] = (uint8_t)connected; /* clients connected to the device */
    info[2] = 0x01 | 0x02;        /* J1939 link active, traffic in the last second */
    info[3] = (uint8_t)connected; /* clients on the J1939 link */
    return 0;
}

short RP1210_ReadDetailedVersion(short clientId, char *apiVersion, char *dllVersion, char *firmwareVersion)
{
    if (get_client(clientId) == NULL) {
        return ERR_INVALID_CLIENT_ID;
    }
    strcpy(apiVersion, "3.0");
    strcpy(dllVersion, "1.0.0");
    strcpy(firmwareVersion, "1.0");
    return 0;
}

short RP1210_GetErrorMsg(short errorCode, char *message)
{
    const char *text;
    switch (errorCode) {
    case ERR_INVALID_CLIENT_ID: text = "Invalid client id"; break;
    case ERR_CLIENT_AREA_FULL: text = "Too many clients"; break;
    case ERR_INVALID_DEVICE: text = "Invalid device"; break;
    case ERR_INVALID_PROTOCOL: text = "Invalid protocol"; break;
    case ERR_MESSAGE_TOO_LONG: text = "Message too long"; break;
    case ERR_COMMAND_NOT_SUPPORTED: text = "Command not supported"; break;
    case ERR_INVALID_COMMAND: text = "Invalid command"; break;
    case ERR_ADDRESS_CLAIM_FAILED: text = "Address claim failed"; break;
    case ERR_ADDRESS_NEVER_CLAIMED: text = "Address never claimed"; break;
    case ERR_MAX_FILTERS_EXCEEDED: text = "Too many filters"; break;
    default: return 154; /* ERR_CODE_NOT_FOUND */
    }
    snprintf(message, 80, "%s", text);
    return 0;
}

short RP1210_GetLastErrorMsg(short errorCode, int *subErrorCode, char *message, short clientId)
{
    (void)clientId;
    *subErrorCode = -1;
    return RP1210_GetErrorMsg(errorCode, message);
}

short RP1210_Ioctl(short clientId, int32_t ioctlId, void *input, void *output)
{
    (void)ioctlId; (void)input; (void)output;
    return get_client(clientId) == NULL ? ERR_INVALID_CLIENT_ID : ERR_INVALID_IOCTL_ID;
}
