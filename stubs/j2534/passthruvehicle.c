/*
 * Stand-in for a vendor SAE J2534-1 (04.04) PassThru library, the library a J2534 interface registers under
 * HKLM\Software\PassThruSupport.04.04\VENDORS (FUNCTION_LIBRARY). It acts as one simulated vehicle (see
 * ../vci/vehicle.h): an engine ECU on ISO 15765-4, CAN 11 bit, 500 kbit/s, functional request 7DF, physical
 * request 7E0, response 7E8. A channel on another protocol, baud rate or CAN ID size sees no vehicle.
 * The ECU answers: OBD-II service 01 (supported PIDs 00/20, 05 coolant, 0C engine speed, 0D road speed), service 09
 * (supported infotypes, 02 VIN), UDS 22 ReadDataByIdentifier (F190 VIN, F18C PIN, the WWH-OBD DIDs F400
 * supported DIDs, F405, F40C, F40D, F4xx of the PIDs; other DIDs: negative response 31), 10 session control and
 * 3E tester present. Received messages pass the channel's pass and flow-control filters, as J2534 requires.
 * PassThruIoctl READ_VBATT gives the battery voltage in millivolts.
 * Environment (besides vehicle.h): VCI_STUB_VBATT_MV battery voltage (12600), VCI_STUB_COOLANT_C coolant (90),
 * VCI_STUB_UNPLUGGED set to 1: the interface is not connected (PassThruOpen fails).
 */
#include <pthread.h>
#include <stdio.h>
#include <time.h>
#include "../vci/vehicle.h"

#define EXPORT __attribute__((visibility("default")))

enum {
    STATUS_NOERROR = 0x00, ERR_NOT_SUPPORTED = 0x01, ERR_INVALID_CHANNEL_ID = 0x02, ERR_INVALID_PROTOCOL_ID = 0x03,
    ERR_NULL_PARAMETER = 0x04, ERR_INVALID_FLAGS = 0x06, ERR_FAILED = 0x07, ERR_DEVICE_NOT_CONNECTED = 0x08,
    ERR_TIMEOUT = 0x09, ERR_INVALID_MSG = 0x0A, ERR_EXCEEDED_LIMIT = 0x0C, ERR_INVALID_MSG_ID = 0x0D,
    ERR_DEVICE_IN_USE = 0x0E, ERR_INVALID_IOCTL_ID = 0x0F, ERR_BUFFER_EMPTY = 0x10, ERR_BUFFER_FULL = 0x11,
    ERR_MSG_PROTOCOL_ID = 0x15, ERR_INVALID_FILTER_ID = 0x16, ERR_NOT_UNIQUE = 0x18, ERR_INVALID_DEVICE_ID = 0x1A
};
enum { J1850VPW = 1, J1850PWM, ISO9141, ISO14230, CAN, ISO15765 };
enum { PASS_FILTER = 1, BLOCK_FILTER = 2, FLOW_CONTROL_FILTER = 3 };
enum { GET_CONFIG = 1, SET_CONFIG, READ_VBATT, FIVE_BAUD_INIT, FAST_INIT, CLEAR_TX_BUFFER = 7, CLEAR_RX_BUFFER,
       CLEAR_PERIODIC_MSGS, CLEAR_MSG_FILTERS };
#define CAN_29BIT_ID 0x00000100u
#define CAN_ID_BOTH 0x00000800u
#define DATA_RATE 0x01

typedef struct {
    uint32_t ProtocolID, RxStatus, TxFlags, Timestamp, DataSize, ExtraDataIndex;
    uint8_t Data[4128];
} PASSTHRU_MSG;
typedef struct { uint32_t Parameter, Value; } SCONFIG;
typedef struct { uint32_t NumOfParams; SCONFIG *ConfigPtr; } SCONFIG_LIST;

#define DEVICE_ID 1u
#define FIRST_CHANNEL 0x10u
#define MAX_CHANNELS 4
#define MAX_FILTERS 10
#define QUEUE 64

typedef struct { int used, type; uint8_t mask[4], pattern[4]; } Filter;
typedef struct {
    int used;
    uint32_t protocol, flags, baud;
    Filter filters[MAX_FILTERS];
    PASSTHRU_MSG queue[QUEUE];
    int head, count;
} Channel;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int device_open;
static uint64_t opened_at;
static Channel channels[MAX_CHANNELS];
static char last_error[80] = "";

static int32_t result(int32_t code, const char *text)
{
    snprintf(last_error, sizeof last_error, "%s", text);
    return code;
}

static Channel *channel_of(uint32_t id)
{
    if (!device_open || id < FIRST_CHANNEL || id >= FIRST_CHANNEL + MAX_CHANNELS || !channels[id - FIRST_CHANNEL].used)
        return NULL;
    return &channels[id - FIRST_CHANNEL];
}

/* The simulated ECU is on CAN 11 bit at 500 kbit/s. */
static int sees_vehicle(const Channel *ch)
{
    return ch->protocol == ISO15765 && ch->baud == 500000 && (!(ch->flags & CAN_29BIT_ID) || (ch->flags & CAN_ID_BOTH));
}

static int passes_filters(const Channel *ch, const uint8_t id[4])
{
    int passed = 0;
    for (int f = 0; f < MAX_FILTERS; f++) {
        const Filter *filter = &ch->filters[f];
        if (!filter->used)
            continue;
        int match = 1;
        for (int i = 0; i < 4; i++)
            match &= (id[i] & filter->mask[i]) == (filter->pattern[i] & filter->mask[i]);
        if (match && filter->type == BLOCK_FILTER)
            return 0;
        passed |= match;
    }
    return passed;
}

static void receive(Channel *ch, uint32_t can_id, const uint8_t *payload, size_t length)
{
    uint8_t id[4] = { (uint8_t)(can_id >> 24), (uint8_t)(can_id >> 16), (uint8_t)(can_id >> 8), (uint8_t)can_id };
    if (!passes_filters(ch, id) || ch->count == QUEUE)
        return;
    PASSTHRU_MSG *msg = &ch->queue[(ch->head + ch->count++) % QUEUE];
    memset(msg, 0, sizeof *msg);
    msg->ProtocolID = ch->protocol;
    msg->Timestamp = (uint32_t)((vehicle_ms() - opened_at) * 1000u);
    memcpy(msg->Data, id, 4);
    memcpy(msg->Data + 4, payload, length);
    msg->DataSize = msg->ExtraDataIndex = (uint32_t)(4 + length);
}

/* Supported-PID bitmap of the range after `base` for the given PIDs. */
static void bitmap(uint8_t out[4], int base, const int *pids, int n)
{
    memset(out, 0, 4);
    for (int i = 0; i < n; i++) {
        int index = pids[i] - base - 1;
        if (index >= 0 && index < 32)
            out[index / 8] |= (uint8_t)(0x80 >> (index % 8));
    }
}

static size_t append_text(uint8_t *out, const char *text, size_t max)
{
    size_t n = strlen(text);
    if (n > max)
        n = max;
    memcpy(out, text, n);
    return n;
}

/* The value of OBD-II PID `pid` (service 01 / WWH-OBD DID F4pid); 0 when not supported. */
static size_t pid_value(int pid, uint8_t *out)
{
    static const int supported[] = { 0x05, 0x0C, 0x0D, 0x20 };
    unsigned rpm4 = (unsigned)(vehicle_rpm() * 4.0 + 0.5);
    double speed = vehicle_speed_kph();
    switch (pid) {
    case 0x00:
        bitmap(out, 0x00, supported, 4);
        return 4;
    case 0x20:
        bitmap(out, 0x20, supported, 4);
        return 4;
    case 0x05:
        out[0] = (uint8_t)(vehicle_number("VCI_STUB_COOLANT_C", 90.0) + 40.0);
        return 1;
    case 0x0C:
        out[0] = (uint8_t)(rpm4 >> 8);
        out[1] = (uint8_t)rpm4;
        return 2;
    case 0x0D:
        out[0] = (uint8_t)(speed < 0 ? 0 : speed > 255 ? 255 : speed + 0.5);
        return 1;
    default:
        return 0;
    }
}

/* The ECU's answer to one request; 0: no answer. */
static size_t answer(const uint8_t *request, size_t length, int functional, uint8_t *out)
{
    uint8_t sid = request[0];
    size_t n;
    if (sid == 0x01 && length >= 2) {
        if ((n = pid_value(request[1], out + 2)) == 0)
            return 0;
        out[0] = 0x41;
        out[1] = request[1];
        return n + 2;
    }
    if (sid == 0x09 && length >= 2) {
        out[0] = 0x49;
        out[1] = request[1];
        if (request[1] == 0x00) {
            static const int infotypes[] = { 0x02 };
            bitmap(out + 2, 0x00, infotypes, 1);
            return 6;
        }
        if (request[1] == 0x02) {
            out[2] = 1;
            return 3 + append_text(out + 3, vehicle_vin(), 17);
        }
        return 0;
    }
    if (sid == 0x22 && length >= 3) {
        unsigned did = (unsigned)request[1] << 8 | request[2];
        out[0] = 0x62;
        out[1] = request[1];
        out[2] = request[2];
        if (did == 0xF190)
            return 3 + append_text(out + 3, vehicle_vin(), 17);
        if (did == 0xF18C)
            return 3 + append_text(out + 3, vehicle_pin(), 32);
        if ((did & 0xFF00) == 0xF400 && (n = pid_value(did & 0xFF, out + 3)) != 0)
            return 3 + n;
        if (functional)
            return 0;
        out[0] = 0x7F;
        out[1] = 0x22;
        out[2] = 0x31; /* requestOutOfRange */
        return 3;
    }
    if (sid == 0x10 && length >= 2) {
        static const uint8_t timing[] = { 0x00, 0x32, 0x01, 0xF4 };
        out[0] = 0x50;
        out[1] = request[1];
        memcpy(out + 2, timing, sizeof timing);
        return 6;
    }
    if (sid == 0x3E && length >= 2) {
        if (request[1] & 0x80)
            return 0; /* suppressPosRspMsgIndicationBit */
        out[0] = 0x7E;
        out[1] = request[1];
        return 2;
    }
    if (functional || sid == 0x01 || sid == 0x09)
        return 0;
    out[0] = 0x7F;
    out[1] = sid;
    out[2] = 0x11; /* serviceNotSupported */
    return 3;
}

static void transmit(Channel *ch, const PASSTHRU_MSG *msg)
{
    uint32_t can_id = (uint32_t)msg->Data[0] << 24 | (uint32_t)msg->Data[1] << 16 | (uint32_t)msg->Data[2] << 8 | msg->Data[3];
    int functional = can_id == 0x7DF;
    if (!sees_vehicle(ch) || (msg->TxFlags & CAN_29BIT_ID) || !(functional || can_id == 0x7E0))
        return;
    uint8_t response[64];
    size_t n = answer(msg->Data + 4, msg->DataSize - 4, functional, response);
    if (n > 0)
        receive(ch, 0x7E8, response, n);
}

EXPORT int32_t PassThruOpen(const char *name, uint32_t *device_id)
{
    (void)name;
    if (device_id == NULL)
        return result(ERR_NULL_PARAMETER, "No device id pointer.");
    pthread_mutex_lock(&lock);
    int32_t status;
    if (vehicle_number("VCI_STUB_UNPLUGGED", 0) != 0)
        status = result(ERR_DEVICE_NOT_CONNECTED, "The interface is not connected.");
    else if (device_open)
        status = result(ERR_DEVICE_IN_USE, "The interface is open already.");
    else {
        device_open = 1;
        opened_at = vehicle_ms();
        memset(channels, 0, sizeof channels);
        *device_id = DEVICE_ID;
        status = result(STATUS_NOERROR, "");
    }
    pthread_mutex_unlock(&lock);
    return status;
}

EXPORT int32_t PassThruClose(uint32_t device_id)
{
    pthread_mutex_lock(&lock);
    int32_t status = device_id == DEVICE_ID && device_open ? STATUS_NOERROR : result(ERR_INVALID_DEVICE_ID, "Unknown device id.");
    if (status == STATUS_NOERROR) {
        device_open = 0;
        memset(channels, 0, sizeof channels);
    }
    pthread_mutex_unlock(&lock);
    return status;
}

EXPORT int32_t PassThruConnect(uint32_t device_id, uint32_t protocol, uint32_t flags, uint32_t baud, uint32_t *channel_id)
{
    if (channel_id == NULL)
        return result(ERR_NULL_PARAMETER, "No channel id pointer.");
    if (protocol < J1850VPW || protocol > ISO15765)
        return result(ERR_INVALID_PROTOCOL_ID, "Unknown protocol.");
    if ((flags & (CAN_29BIT_ID | CAN_ID_BOTH)) && protocol != CAN && protocol != ISO15765)
        return result(ERR_INVALID_FLAGS, "CAN ID flags on a protocol without CAN.");
    pthread_mutex_lock(&lock);
    int32_t status = result(ERR_EXCEEDED_LIMIT, "All channels are in use.");
    if (device_id != DEVICE_ID || !device_open)
        status = result(ERR_INVALID_DEVICE_ID, "Unknown device id.");
    else
        for (int i = 0; i < MAX_CHANNELS; i++)
            if (!channels[i].used) {
                memset(&channels[i], 0, sizeof channels[i]);
                channels[i].used = 1;
                channels[i].protocol = protocol;
                channels[i].flags = flags;
                channels[i].baud = baud;
                *channel_id = FIRST_CHANNEL + (uint32_t)i;
                status = STATUS_NOERROR;
                break;
            }
    pthread_mutex_unlock(&lock);
    return status;
}

EXPORT int32_t PassThruDisconnect(uint32_t channel_id)
{
    pthread_mutex_lock(&lock);
    Channel *ch = channel_of(channel_id);
    if (ch != NULL)
        ch->used = 0;
    pthread_mutex_unlock(&lock);
    return ch != NULL ? STATUS_NOERROR : result(ERR_INVALID_CHANNEL_ID, "Unknown channel id.");
}

EXPORT int32_t PassThruReadMsgs(uint32_t channel_id, PASSTHRU_MSG *msgs, uint32_t *count, uint32_t timeout)
{
    if (msgs == NULL || count == NULL)
        return result(ERR_NULL_PARAMETER, "No message buffer.");
    uint32_t wanted = *count, read = 0;
    pthread_mutex_lock(&lock);
    Channel *ch = channel_of(channel_id);
    if (ch != NULL)
        for (; read < wanted && ch->count > 0; read++, ch->count--, ch->head = (ch->head + 1) % QUEUE)
            msgs[read] = ch->queue[ch->head];
    pthread_mutex_unlock(&lock);
    *count = read;
    if (ch == NULL)
        return result(ERR_INVALID_CHANNEL_ID, "Unknown channel id.");
    if (read == wanted)
        return STATUS_NOERROR;
    if (timeout == 0)
        return read > 0 ? STATUS_NOERROR : ERR_BUFFER_EMPTY;
    /* The simulated ECU answers at once: wait a little of the time given, no more is coming. */
    struct timespec pause = { 0, (long)(timeout < 20 ? timeout : 20) * 1000000L };
    nanosleep(&pause, NULL);
    return ERR_TIMEOUT;
}

EXPORT int32_t PassThruWriteMsgs(uint32_t channel_id, PASSTHRU_MSG *msgs, uint32_t *count, uint32_t timeout)
{
    (void)timeout;
    if (msgs == NULL || count == NULL)
        return result(ERR_NULL_PARAMETER, "No message buffer.");
    pthread_mutex_lock(&lock);
    Channel *ch = channel_of(channel_id);
    int32_t status = ch == NULL ? result(ERR_INVALID_CHANNEL_ID, "Unknown channel id.") : STATUS_NOERROR;
    for (uint32_t i = 0; status == STATUS_NOERROR && i < *count; i++) {
        if (msgs[i].ProtocolID != ch->protocol)
            status = result(ERR_MSG_PROTOCOL_ID, "The message's protocol is not the channel's.");
        else if ((ch->protocol == ISO15765 || ch->protocol == CAN) && (msgs[i].DataSize < 5 || msgs[i].DataSize > 4128))
            status = result(ERR_INVALID_MSG, "A CAN message needs a 4-byte ID and data.");
        else if (ch->protocol == ISO15765 || ch->protocol == CAN)
            transmit(ch, &msgs[i]);
    }
    pthread_mutex_unlock(&lock);
    return status;
}

EXPORT int32_t PassThruStartMsgFilter(uint32_t channel_id, uint32_t type, const PASSTHRU_MSG *mask,
    const PASSTHRU_MSG *pattern, const PASSTHRU_MSG *flow_control, uint32_t *filter_id)
{
    if (mask == NULL || pattern == NULL || filter_id == NULL)
        return result(ERR_NULL_PARAMETER, "Mask, pattern and filter id are required.");
    if (type < PASS_FILTER || type > FLOW_CONTROL_FILTER)
        return result(ERR_INVALID_MSG, "Unknown filter type.");
    pthread_mutex_lock(&lock);
    Channel *ch = channel_of(channel_id);
    int32_t status = STATUS_NOERROR;
    if (ch == NULL)
        status = result(ERR_INVALID_CHANNEL_ID, "Unknown channel id.");
    else if ((type == FLOW_CONTROL_FILTER) != (flow_control != NULL) || (type == FLOW_CONTROL_FILTER && ch->protocol != ISO15765))
        status = result(ERR_INVALID_MSG, "A flow-control filter, and only it, takes a flow-control message on ISO 15765.");
    else if (mask->DataSize == 0 || mask->DataSize != pattern->DataSize || mask->DataSize > 12)
        status = result(ERR_INVALID_MSG, "Mask and pattern differ in length.");
    else {
        int free_slot = -1;
        for (int f = MAX_FILTERS - 1; f >= 0; f--) {
            Filter *other = &ch->filters[f];
            if (!other->used)
                free_slot = f;
            else if (type == FLOW_CONTROL_FILTER && other->type == FLOW_CONTROL_FILTER && mask->DataSize >= 4 &&
                     memcmp(other->pattern, pattern->Data, 4) == 0)
                status = result(ERR_NOT_UNIQUE, "A flow-control filter has this pattern already.");
        }
        if (status == STATUS_NOERROR && free_slot < 0)
            status = result(ERR_EXCEEDED_LIMIT, "All filters are in use.");
        if (status == STATUS_NOERROR) {
            Filter *filter = &ch->filters[free_slot];
            memset(filter, 0, sizeof *filter);
            filter->used = 1;
            filter->type = (int)type;
            memcpy(filter->mask, mask->Data, mask->DataSize < 4 ? mask->DataSize : 4);
            memcpy(filter->pattern, pattern->Data, pattern->DataSize < 4 ? pattern->DataSize : 4);
            *filter_id = (uint32_t)free_slot;
        }
    }
    pthread_mutex_unlock(&lock);
    return status;
}

EXPORT int32_t PassThruStopMsgFilter(uint32_t channel_id, uint32_t filter_id)
{
    pthread_mutex_lock(&lock);
    Channel *ch = channel_of(channel_id);
    int32_t status = ch == NULL ? result(ERR_INVALID_CHANNEL_ID, "Unknown channel id.")
        : filter_id >= MAX_FILTERS || !ch->filters[filter_id].used ? result(ERR_INVALID_FILTER_ID, "Unknown filter id.")
        : STATUS_NOERROR;
    if (status == STATUS_NOERROR)
        ch->filters[filter_id].used = 0;
    pthread_mutex_unlock(&lock);
    return status;
}

EXPORT int32_t PassThruIoctl(uint32_t channel_id, uint32_t ioctl_id, void *input, void *output)
{
    if (ioctl_id == READ_VBATT) {
        if (output == NULL)
            return result(ERR_NULL_PARAMETER, "No output pointer.");
        if (!device_open || (channel_id != DEVICE_ID && channel_of(channel_id) == NULL))
            return result(ERR_DEVICE_NOT_CONNECTED, "The interface is not open.");
        *(uint32_t *)output = (uint32_t)vehicle_number("VCI_STUB_VBATT_MV", 12600.0);
        return STATUS_NOERROR;
    }
    pthread_mutex_lock(&lock);
    Channel *ch = channel_of(channel_id);
    int32_t status = STATUS_NOERROR;
    if (ch == NULL)
        status = result(ERR_INVALID_CHANNEL_ID, "Unknown channel id.");
    else
        switch (ioctl_id) {
        case GET_CONFIG:
        case SET_CONFIG: {
            SCONFIG_LIST *list = input;
            if (list == NULL || list->ConfigPtr == NULL || list->NumOfParams > 64) {
                status = result(ERR_NULL_PARAMETER, "No configuration list.");
                break;
            }
            for (uint32_t i = 0; i < list->NumOfParams; i++) {
                SCONFIG *param = &list->ConfigPtr[i];
                if (param->Parameter == DATA_RATE && ioctl_id == SET_CONFIG)
                    ch->baud = param->Value;
                else if (ioctl_id == GET_CONFIG)
                    param->Value = param->Parameter == DATA_RATE ? ch->baud : 0;
            }
            break;
        }
        case FIVE_BAUD_INIT:
        case FAST_INIT:
            status = ch->protocol == ISO9141 || ch->protocol == ISO14230
                ? result(ERR_TIMEOUT, "No ECU answered the K-line initialisation.")
                : result(ERR_NOT_SUPPORTED, "The initialisation is for K-line protocols.");
            break;
        case CLEAR_TX_BUFFER:
        case CLEAR_PERIODIC_MSGS:
            break;
        case CLEAR_RX_BUFFER:
            ch->count = 0;
            break;
        case CLEAR_MSG_FILTERS:
            memset(ch->filters, 0, sizeof ch->filters);
            break;
        default:
            status = result(ERR_INVALID_IOCTL_ID, "Unknown ioctl.");
        }
    pthread_mutex_unlock(&lock);
    return status;
}

EXPORT int32_t PassThruGetLastError(char *description)
{
    if (description == NULL)
        return ERR_NULL_PARAMETER;
    strcpy(description, last_error);
    return STATUS_NOERROR;
}

EXPORT int32_t PassThruReadVersion(uint32_t device_id, char *firmware, char *dll, char *api)
{
    if (device_id != DEVICE_ID || !device_open)
        return result(ERR_INVALID_DEVICE_ID, "Unknown device id.");
    if (firmware)
        strcpy(firmware, "1.0");
    if (dll)
        strcpy(dll, "1.0 (simulated vehicle)");
    if (api)
        strcpy(api, "04.04");
    return STATUS_NOERROR;
}
