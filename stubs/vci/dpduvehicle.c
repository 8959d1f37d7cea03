/*
 * Stand-in for a D-PDU API vendor library (ISO 22900-2: the PDU* functions that 021's Iso22900Api, Module and
 * ComLogicalLink bind), acting as one MVCI protocol module (module type 1, handle 1) whose CAN link reaches the
 * simulated vehicle of vehicle.h: one engine ECU on CAN 11 bit at 500 kbit/s that answers OBD-II (ISO 15031-5 on
 * ISO 15765-4: service 01 PIDs 00/0C/0D, service 09 info types 00/02) and WWH-OBD ReadDataByIdentifier (F400,
 * F40C, F40D, F800, F802) requests sent to 7DF (functional) or 7E0 (physical), and responds from 7E8.
 * ComParams, their ids and the resources are those of the module description file dpduvehicle_mdf.xml beside it.
 * ComPrimitives run on a worker thread; events are queued per API, module and ComLogicalLink and announced
 * through the registered callbacks. Items handed out are freed by PDUDestroyItem.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "vehicle.h"

typedef uint32_t UNUM32;

/* return codes */
#define PDU_STATUS_NOERROR 0x00
#define PDU_ERR_FCT_FAILED 0x01
#define PDU_ERR_PDUAPI_NOT_CONSTRUCTED 0x20
#define PDU_ERR_SHARING_VIOLATION 0x21
#define PDU_ERR_CLL_NOT_CONNECTED 0x40
#define PDU_ERR_INVALID_PARAMETERS 0x50
#define PDU_ERR_INVALID_HANDLE 0x60
#define PDU_ERR_ID_NOT_SUPPORTED 0x62
#define PDU_ERR_COMPARAM_NOT_SUPPORTED 0x63
#define PDU_ERR_TX_QUEUE_FULL 0x70
#define PDU_ERR_EVENT_QUEUE_EMPTY 0x71
#define PDU_ERR_MODULE_NOT_CONNECTED 0xA3

/* item types */
#define PDU_IT_RSC_STATUS 0x1100
#define PDU_IT_PARAM 0x1200
#define PDU_IT_RESULT 0x1300
#define PDU_IT_STATUS 0x1301
#define PDU_IT_RSC_ID 0x1400
#define PDU_IT_RSC_CONFLICT 0x1500
#define PDU_IT_MODULE_ID 0x1600
#define PDU_IT_UNIQUE_RESP_ID_TABLE 0x1700

/* ComPrimitive types, object types, states */
#define PDU_COPT_UPDATEPARAM 0x8003
#define PDU_COPT_SENDRECV 0x8004
#define PDU_COPT_RESTORE_PARAM 0x8006
#define PDU_OBJT_COMPARAM 0x8024
#define PDU_OBJT_RESOURCE 0x8026
#define PDU_COPST_EXECUTING 0x8011
#define PDU_COPST_FINISHED 0x8012
#define PDU_COPST_CANCELLED 0x8013
#define PDU_CLLST_OFFLINE 0x8050
#define PDU_CLLST_ONLINE 0x8051
#define PDU_MODST_READY 0x8060
#define PDU_MODST_AVAIL 0x8063
#define PDU_EVT_DATA_AVAILABLE 0x0801
#define PDU_HANDLE_UNDEF 0xFFFFFFFFu
#define PDU_ID_UNDEF 0xFFFFFFFEu
#define PDU_PT_UNUM32 0x105
#define PDU_PT_LONGFIELD 0x109

#define RXFLAG_TRANSMIT_INDICATION 0x08000000u
#define TXFLAG_ENABLE_EXTRA_INFO 0x00000020u

#define MODULE_HANDLE 1
#define MODULE_TYPE 1

typedef struct { UNUM32 NumFlagBytes; uint8_t *pFlagData; } PDU_FLAG_DATA;
typedef struct { UNUM32 ItemType; UNUM32 ComParamId; UNUM32 ComParamDataType; UNUM32 ComParamClass; void *pComParamData; } PDU_PARAM_ITEM;
typedef struct { UNUM32 ParamMaxLen; UNUM32 ParamActLen; UNUM32 *pDataArray; } PDU_PARAM_LONGFIELD_DATA;
typedef struct { UNUM32 ModuleTypeId; UNUM32 hMod; char *VendorModuleName; char *VendorAdditionalInfo; UNUM32 ModuleStatus; } PDU_MODULE_DATA;
typedef struct { UNUM32 ItemType; UNUM32 NumEntries; void *pEntries; } PDU_LIST_ITEM;
typedef struct { UNUM32 ItemType; UNUM32 hCop; void *pCoPTag; UNUM32 Timestamp; void *pData; } PDU_EVENT_ITEM;
typedef struct { UNUM32 NumHeaderBytes; UNUM32 NumFooterBytes; uint8_t *pHeaderBytes; uint8_t *pFooterBytes; } PDU_EXTRA_INFO;
typedef struct {
    PDU_FLAG_DATA RxFlag;
    UNUM32 UniqueRespIdentifier;
    UNUM32 AcceptanceId;
    PDU_FLAG_DATA TimestampFlags;
    UNUM32 TxMsgDoneTimestamp;
    UNUM32 StartMsgTimestamp;
    PDU_EXTRA_INFO *pExtraInfo;
    UNUM32 NumDataBytes;
    uint8_t *pDataBytes;
} PDU_RESULT_DATA;
typedef struct { UNUM32 ResponseType; UNUM32 AcceptanceId; UNUM32 NumMaskPatternBytes; uint8_t *pMaskData; uint8_t *pPatternData; UNUM32 NumUniqueRespIds; UNUM32 *pUniqueRespIds; } PDU_EXP_RESP_DATA;
typedef struct { UNUM32 Time; int32_t NumSendCycles; int32_t NumReceiveCycles; UNUM32 TempParamUpdate; PDU_FLAG_DATA TxFlag; UNUM32 NumPossibleExpectedResponses; PDU_EXP_RESP_DATA *pExpectedResponseArray; } PDU_COP_CTRL_DATA;
typedef struct { UNUM32 UniqueRespIdentifier; UNUM32 NumParamItems; PDU_PARAM_ITEM *pParams; } PDU_ECU_UNIQUE_RESP_DATA;
typedef struct { UNUM32 hMod; UNUM32 ResourceId; UNUM32 ResourceStatus; } PDU_RSC_STATUS_DATA;
typedef struct { UNUM32 BusTypeId; UNUM32 ProtocolId; UNUM32 NumPinData; void *pDLCPinData; } PDU_RSC_DATA;
typedef struct { UNUM32 hMod; UNUM32 NumIds; UNUM32 *pResourceIdArray; } PDU_RSC_ID_ITEM_DATA;
typedef struct {
    UNUM32 MVCI_Part1StandardVersion, MVCI_Part2StandardVersion, HwSerialNumber;
    char HwName[64];
    UNUM32 HwVersion, HwDate, HwInterface;
    char FwName[64];
    UNUM32 FwVersion, FwDate;
    char VendorName[64];
    char PDUApiSwName[64];
    UNUM32 PDUApiSwVersion, PDUApiSwDate;
} PDU_VERSION_DATA;

typedef void (*EVENT_CALLBACK)(UNUM32 eventType, UNUM32 hMod, UNUM32 hCll, void *cllTag, void *apiTag);

/* The ComParams of the module (ids as in dpduvehicle_mdf.xml). Class 6 (unique id) ComParams are kept per
 * unique response identifier as well. */
typedef struct { UNUM32 id; const char *name; UNUM32 type; UNUM32 cls; UNUM32 value; } PARAM_DEF;
enum { P_TESTER_PRESENT, P_BAUDRATE_RECORD, P_REQUEST_ADDR_MODE, P_FUNC_REQ_FORMAT, P_FUNC_REQ_ID, P_TRANSMIT_IND,
       P_REPEAT_REQ_COUNT, P_FILLER_BYTE, P_PHYS_REQ_FORMAT, P_PHYS_REQ_ID, P_RESP_FORMAT, P_RESP_ID, P_BAUDRATE,
       P_P2MAX, PARAM_COUNT };
static const PARAM_DEF PARAMS[PARAM_COUNT] = {
    { 1, "CP_TesterPresentHandling", PDU_PT_UNUM32, 7, 0 },
    { 2, "CP_CanBaudrateRecord", PDU_PT_LONGFIELD, 5, 0 },
    { 3, "CP_RequestAddrMode", PDU_PT_UNUM32, 3, 1 },
    { 4, "CP_CanFuncReqFormat", PDU_PT_UNUM32, 3, 5 },
    { 5, "CP_CanFuncReqId", PDU_PT_UNUM32, 3, 0x7DF },
    { 6, "CP_TransmitIndEnable", PDU_PT_UNUM32, 3, 0 },
    { 7, "CP_RepeatReqCountApp", PDU_PT_UNUM32, 4, 0 },
    { 8, "CP_CanFillerByteHandling", PDU_PT_UNUM32, 3, 1 },
    { 9, "CP_CanPhysReqFormat", PDU_PT_UNUM32, 6, 5 },
    { 10, "CP_CanPhysReqId", PDU_PT_UNUM32, 6, 0x7E0 },
    { 11, "CP_CanRespUSDTFormat", PDU_PT_UNUM32, 6, 5 },
    { 12, "CP_CanRespUSDTId", PDU_PT_UNUM32, 6, 0x7E8 },
    { 13, "CP_Baudrate", PDU_PT_UNUM32, 5, 500000 },
    { 14, "CP_P2Max", PDU_PT_UNUM32, 1, 50000 },
};
#define RECORD_LENGTH 8
#define URID_PARAM_COUNT 4
static const int URID_PARAMS[URID_PARAM_COUNT] = { P_PHYS_REQ_FORMAT, P_PHYS_REQ_ID, P_RESP_FORMAT, P_RESP_ID };

/* resources of the module (dpduvehicle_mdf.xml): 1 = ISO_OBD_on_ISO_15765_4, 2 = ISO_14229_3_on_ISO_15765_2 */
#define RESOURCE_COUNT 2

typedef struct {
    UNUM32 value[PARAM_COUNT];
    UNUM32 record[RECORD_LENGTH];
    UNUM32 recordLength;
} PARAM_SET;

typedef struct { UNUM32 urid; UNUM32 value[URID_PARAM_COUNT]; } URID_ENTRY;

typedef struct node { struct node *next; PDU_EVENT_ITEM *item; } NODE;
typedef struct { NODE *head, *tail; int notify; EVENT_CALLBACK callback; UNUM32 hMod, hCll; } QUEUE;

#define MAX_URIDS 16
#define MAX_EXPECTED 8
#define MAX_DATA 64
typedef struct {
    UNUM32 type, acceptanceId, count, uridCount;
    uint8_t mask[16], pattern[16];
    UNUM32 urids[8];
} EXPECTED;

typedef struct cll {
    int used;
    UNUM32 handle, resourceId, state;
    PARAM_SET working, active;
    URID_ENTRY urids[MAX_URIDS];
    int uridCount;
    QUEUE events;
} CLL;

typedef struct {
    int used;
    UNUM32 handle, state, txFlags, time;
    CLL *cll;
    int32_t sendCycles; /* <= 0: until cancelled */
    uint8_t data[MAX_DATA];
    int length;
    EXPECTED expected[MAX_EXPECTED];
    int expectedCount;
    uint64_t due;
} COP;

#define MAX_CLLS 8
#define MAX_COPS 64
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake = PTHREAD_COND_INITIALIZER;
static pthread_t worker;
static int constructed, stopping, moduleConnected;
static uint64_t constructedAt;
static UNUM32 nextHandle = 100;
static QUEUE systemEvents, moduleEvents;
static CLL clls[MAX_CLLS];
static COP cops[MAX_COPS];

static UNUM32 timestamp_us(void) { return (UNUM32)((vehicle_ms() - constructedAt) * 1000u); }

/* ---- events ---- */

static void post(QUEUE *queue, UNUM32 itemType, UNUM32 hCop, void *data, size_t dataSize, size_t extra)
{
    /* one block: the event item, then its data (freed together by PDUDestroyItem) */
    PDU_EVENT_ITEM *item = calloc(1, sizeof(PDU_EVENT_ITEM) + dataSize + extra);
    item->ItemType = itemType;
    item->hCop = hCop;
    item->Timestamp = timestamp_us();
    item->pData = (uint8_t *)(item + 1);
    memcpy(item->pData, data, dataSize);
    NODE *node = malloc(sizeof(NODE));
    node->next = NULL;
    node->item = item;
    if (queue->tail != NULL) {
        queue->tail->next = node;
    } else {
        queue->head = node;
    }
    queue->tail = node;
    queue->notify = 1;
    pthread_cond_signal(&wake);
}

static void post_status(QUEUE *queue, UNUM32 hCop, UNUM32 status) { post(queue, PDU_IT_STATUS, hCop, &status, sizeof(status), 0); }

/* A result: the data bytes, optionally the CAN identifier as header bytes ([0, id big endian]). */
static void post_result(CLL *cll, COP *cop, UNUM32 rxFlag, UNUM32 urid, UNUM32 acceptanceId, const uint8_t *data, int length, const UNUM32 *canId)
{
    size_t size = sizeof(PDU_RESULT_DATA) + sizeof(UNUM32) + sizeof(PDU_EXTRA_INFO) + 5 + (size_t)length;
    uint8_t block[sizeof(PDU_RESULT_DATA) + sizeof(UNUM32) + sizeof(PDU_EXTRA_INFO) + 5 + MAX_DATA];
    memset(block, 0, sizeof(block));
    PDU_RESULT_DATA *result = (PDU_RESULT_DATA *)block;
    result->RxFlag.NumFlagBytes = 4;
    result->UniqueRespIdentifier = urid;
    result->AcceptanceId = acceptanceId;
    result->TxMsgDoneTimestamp = result->StartMsgTimestamp = timestamp_us();
    result->NumDataBytes = (UNUM32)length;
    memcpy(block + sizeof(PDU_RESULT_DATA), &rxFlag, sizeof(UNUM32));
    post(&cll->events, PDU_IT_RESULT, cop->handle, block, size, 0);
    /* fix the pointers inside the posted copy */
    PDU_EVENT_ITEM *item = cll->events.tail->item;
    uint8_t *base = item->pData;
    PDU_RESULT_DATA *posted = (PDU_RESULT_DATA *)base;
    uint8_t *flags = base + sizeof(PDU_RESULT_DATA);
    PDU_EXTRA_INFO *extra = (PDU_EXTRA_INFO *)(flags + sizeof(UNUM32));
    uint8_t *header = (uint8_t *)(extra + 1);
    uint8_t *bytes = header + 5;
    posted->RxFlag.pFlagData = flags;
    posted->pDataBytes = length > 0 ? bytes : NULL;
    memcpy(bytes, data, (size_t)length);
    if (canId != NULL && (cop->txFlags & TXFLAG_ENABLE_EXTRA_INFO)) {
        header[0] = 0;
        header[1] = (uint8_t)(*canId >> 24);
        header[2] = (uint8_t)(*canId >> 16);
        header[3] = (uint8_t)(*canId >> 8);
        header[4] = (uint8_t)*canId;
        extra->NumHeaderBytes = 5;
        extra->pHeaderBytes = header;
        posted->pExtraInfo = extra;
    }
}

static void clear_queue(QUEUE *queue)
{
    while (queue->head != NULL) {
        NODE *node = queue->head;
        queue->head = node->next;
        free(node->item);
        free(node);
    }
    queue->tail = NULL;
    queue->notify = 0;
}

/* ---- the simulated engine ECU ---- */

static int ecu_answer(const uint8_t *request, int length, int functional, uint8_t *response)
{
    uint8_t service = request[0];
    char vin[18];
    snprintf(vin, sizeof(vin), "%-17.17s", vehicle_vin());
    double rpm = vehicle_rpm(), speed = vehicle_speed_kph();
    unsigned rawRpm = (unsigned)(rpm * 4.0 + 0.5);
    unsigned rawSpeed = speed < 0 ? 0 : speed > 255 ? 255 : (unsigned)(speed + 0.5);
    if (service == 0x01 && length >= 2) {
        uint8_t pid = request[1];
        response[0] = 0x41;
        response[1] = pid;
        switch (pid) {
        case 0x00: response[2] = 0x00; response[3] = 0x18; response[4] = 0x00; response[5] = 0x00; return 6;
        case 0x0C: response[2] = (uint8_t)(rawRpm >> 8); response[3] = (uint8_t)rawRpm; return 4;
        case 0x0D: response[2] = (uint8_t)rawSpeed; return 3;
        }
    } else if (service == 0x09 && length >= 2) {
        uint8_t infoType = request[1];
        response[0] = 0x49;
        response[1] = infoType;
        switch (infoType) {
        case 0x00: response[2] = 0x40; response[3] = 0x00; response[4] = 0x00; response[5] = 0x00; return 6;
        case 0x02: response[2] = 0x01; memcpy(response + 3, vin, 17); return 20;
        }
    } else if (service == 0x22 && length >= 3) {
        unsigned did = (unsigned)(request[1] << 8 | request[2]);
        response[0] = 0x62;
        response[1] = request[1];
        response[2] = request[2];
        switch (did) {
        case 0xF400: response[3] = 0x00; response[4] = 0x18; response[5] = 0x00; response[6] = 0x00; return 7;
        case 0xF40C: response[3] = (uint8_t)(rawRpm >> 8); response[4] = (uint8_t)rawRpm; return 5;
        case 0xF40D: response[3] = (uint8_t)rawSpeed; return 4;
        case 0xF800: response[3] = 0x40; response[4] = 0x00; response[5] = 0x00; response[6] = 0x00; return 7;
        case 0xF802: memcpy(response + 3, vin, 17); return 20;
        }
        if (!functional) {
            response[0] = 0x7F; response[1] = 0x22; response[2] = 0x31; return 3;
        }
        return 0;
    }
    if (functional) {
        return 0;
    }
    response[0] = 0x7F;
    response[1] = service;
    response[2] = (service == 0x01 || service == 0x09) ? 0x12 : 0x11;
    return 3;
}

/* The ECU sits on CAN 11 bit at 500 kbit/s: it hears a request sent there with its functional or physical id. */
static int ecu_hears(const PARAM_SET *params, UNUM32 format, UNUM32 canId, int functional)
{
    int baudOk = 0;
    if (params->recordLength > 0) {
        for (UNUM32 i = 0; i < params->recordLength; i++) {
            baudOk |= params->record[i] == 500000;
        }
    } else {
        baudOk = params->value[P_BAUDRATE] == 500000;
    }
    int elevenBit = (format & 0x02) == 0;
    return baudOk && elevenBit && canId == (functional ? 0x7DFu : 0x7E0u);
}

static int expected_match(const EXPECTED *e, UNUM32 urid, const uint8_t *data, int length)
{
    int uridOk = 0;
    for (UNUM32 i = 0; i < e->uridCount; i++) {
        uridOk |= e->urids[i] == urid;
    }
    if (!uridOk || (int)e->count > length) {
        return 0;
    }
    for (UNUM32 i = 0; i < e->count; i++) {
        if ((data[i] & e->mask[i]) != (e->pattern[i] & e->mask[i])) {
            return 0;
        }
    }
    return 1;
}

static void deliver(CLL *cll, COP *cop, UNUM32 responseId, const uint8_t *response, int length)
{
    for (int u = 0; u < cll->uridCount; u++) {
        const URID_ENTRY *entry = &cll->urids[u];
        if (entry->value[3] != responseId) {
            continue;
        }
        for (int e = 0; e < cop->expectedCount; e++) {
            if (expected_match(&cop->expected[e], entry->urid, response, length)) {
                post_result(cll, cop, 0, entry->urid, cop->expected[e].acceptanceId, response, length, &responseId);
                return;
            }
        }
    }
}

/* One send cycle of a send-receive ComPrimitive. */
static void run_cycle(COP *cop)
{
    CLL *cll = cop->cll;
    const PARAM_SET *p = &cll->active;
    uint8_t response[MAX_DATA];
    if (p->value[P_TRANSMIT_IND]) {
        post_result(cll, cop, RXFLAG_TRANSMIT_INDICATION, PDU_ID_UNDEF, 0, NULL, 0, NULL);
    }
    if (p->value[P_REQUEST_ADDR_MODE] == 2) {
        if (ecu_hears(p, p->value[P_FUNC_REQ_FORMAT], p->value[P_FUNC_REQ_ID], 1)) {
            int n = ecu_answer(cop->data, cop->length, 1, response);
            if (n > 0) {
                deliver(cll, cop, 0x7E8, response, n);
            }
        }
        return;
    }
    /* physical: to each unique response identifier that an expected response names */
    for (int u = 0; u < cll->uridCount; u++) {
        const URID_ENTRY *entry = &cll->urids[u];
        int named = 0;
        for (int e = 0; e < cop->expectedCount && !named; e++) {
            for (UNUM32 i = 0; i < cop->expected[e].uridCount; i++) {
                named |= cop->expected[e].urids[i] == entry->urid;
            }
        }
        if (named && ecu_hears(p, entry->value[0], entry->value[1], 0)) {
            int n = ecu_answer(cop->data, cop->length, 0, response);
            if (n > 0) {
                deliver(cll, cop, 0x7E8, response, n);
            }
        }
    }
}

static void *work(void *unused)
{
    (void)unused;
    pthread_mutex_lock(&lock);
    while (!stopping) {
        uint64_t now = vehicle_ms(), next = now + 1000;
        for (int i = 0; i < MAX_COPS; i++) {
            COP *cop = &cops[i];
            if (!cop->used || cop->state != PDU_COPST_EXECUTING) {
                continue;
            }
            if (cop->due <= now) {
                run_cycle(cop);
                if (cop->sendCycles > 0 && --cop->sendCycles == 0) {
                    cop->state = PDU_COPST_FINISHED;
                    post_status(&cop->cll->events, cop->handle, PDU_COPST_FINISHED);
                    continue;
                }
                cop->due = now + (cop->time > 0 ? cop->time : 1);
            }
            if (cop->due < next) {
                next = cop->due;
            }
        }
        /* announce the queued events, outside the lock; a queue without a callback is polled */
        QUEUE *queues[MAX_CLLS + 2];
        int queueCount = 0, count = 0;
        queues[queueCount++] = &systemEvents;
        queues[queueCount++] = &moduleEvents;
        for (int i = 0; i < MAX_CLLS; i++) {
            if (clls[i].used) {
                queues[queueCount++] = &clls[i].events;
            }
        }
        struct { EVENT_CALLBACK callback; UNUM32 hMod, hCll; } calls[MAX_CLLS + 2];
        for (int i = 0; i < queueCount; i++) {
            if (queues[i]->notify && queues[i]->callback != NULL) {
                calls[count].callback = queues[i]->callback;
                calls[count].hMod = queues[i]->hMod;
                calls[count].hCll = queues[i]->hCll;
                count++;
            }
            queues[i]->notify = 0;
        }
        if (count > 0) {
            pthread_mutex_unlock(&lock);
            for (int i = 0; i < count; i++) {
                calls[i].callback(PDU_EVT_DATA_AVAILABLE, calls[i].hMod, calls[i].hCll, NULL, NULL);
            }
            pthread_mutex_lock(&lock);
            continue;
        }
        struct timespec until;
        clock_gettime(CLOCK_REALTIME, &until);
        uint64_t wait = next > now ? next - now : 0;
        until.tv_sec += (time_t)(wait / 1000);
        until.tv_nsec += (long)(wait % 1000) * 1000000L;
        if (until.tv_nsec >= 1000000000L) {
            until.tv_sec++;
            until.tv_nsec -= 1000000000L;
        }
        pthread_cond_timedwait(&wake, &lock, &until);
    }
    pthread_mutex_unlock(&lock);
    return NULL;
}

/* ---- lookups ---- */

static int param_index(UNUM32 id)
{
    for (int i = 0; i < PARAM_COUNT; i++) {
        if (PARAMS[i].id == id) {
            return i;
        }
    }
    return -1;
}

static CLL *find_cll(UNUM32 hMod, UNUM32 hCll)
{
    if (hMod != MODULE_HANDLE) {
        return NULL;
    }
    for (int i = 0; i < MAX_CLLS; i++) {
        if (clls[i].used && clls[i].handle == hCll) {
            return &clls[i];
        }
    }
    return NULL;
}

static void default_params(PARAM_SET *set)
{
    memset(set, 0, sizeof(*set));
    for (int i = 0; i < PARAM_COUNT; i++) {
        set->value[i] = PARAMS[i].value;
    }
}

static void default_urid_entry(URID_ENTRY *entry, UNUM32 urid)
{
    entry->urid = urid;
    for (int i = 0; i < URID_PARAM_COUNT; i++) {
        entry->value[i] = PARAMS[URID_PARAMS[i]].value;
    }
}

/* Writes a ComParam value from a PDU_PARAM_ITEM (built by the caller) into a set. */
static UNUM32 read_param_item(const PDU_PARAM_ITEM *item, PARAM_SET *set, URID_ENTRY *entry)
{
    int index = param_index(item->ComParamId);
    if (index < 0 || item->pComParamData == NULL) {
        return PDU_ERR_COMPARAM_NOT_SUPPORTED;
    }
    if ((item->ComParamDataType & 0xFFFF) != PARAMS[index].type) {
        return PDU_ERR_INVALID_PARAMETERS;
    }
    if (PARAMS[index].type == PDU_PT_LONGFIELD) {
        const PDU_PARAM_LONGFIELD_DATA *field = item->pComParamData;
        if (set == NULL || field->ParamActLen > RECORD_LENGTH) {
            return PDU_ERR_INVALID_PARAMETERS;
        }
        set->recordLength = field->ParamActLen;
        memcpy(set->record, field->pDataArray, field->ParamActLen * sizeof(UNUM32));
        return PDU_STATUS_NOERROR;
    }
    UNUM32 value = *(const UNUM32 *)item->pComParamData;
    if (entry != NULL) {
        for (int i = 0; i < URID_PARAM_COUNT; i++) {
            if (URID_PARAMS[i] == index) {
                entry->value[i] = value;
                return PDU_STATUS_NOERROR;
            }
        }
        return PDU_ERR_COMPARAM_NOT_SUPPORTED;
    }
    set->value[index] = value;
    return PDU_STATUS_NOERROR;
}

/* Fills a PDU_PARAM_ITEM and its data at *space; returns the bytes used after the item array. */
static size_t write_param_item(PDU_PARAM_ITEM *item, int index, UNUM32 value, const PARAM_SET *set, uint8_t *space)
{
    item->ItemType = PDU_IT_PARAM;
    item->ComParamId = PARAMS[index].id;
    item->ComParamDataType = PARAMS[index].type;
    item->ComParamClass = PARAMS[index].cls;
    item->pComParamData = space;
    if (PARAMS[index].type == PDU_PT_LONGFIELD) {
        PDU_PARAM_LONGFIELD_DATA *field = (PDU_PARAM_LONGFIELD_DATA *)space;
        field->ParamMaxLen = RECORD_LENGTH;
        field->ParamActLen = set->recordLength;
        field->pDataArray = (UNUM32 *)(field + 1);
        memcpy(field->pDataArray, set->record, RECORD_LENGTH * sizeof(UNUM32));
        return sizeof(PDU_PARAM_LONGFIELD_DATA) + RECORD_LENGTH * sizeof(UNUM32);
    }
    *(UNUM32 *)space = value;
    return sizeof(UNUM32) * 2;
}

/* ---- the API ---- */

UNUM32 PDUConstruct(const char *optionString, void *apiTag)
{
    (void)optionString; (void)apiTag;
    pthread_mutex_lock(&lock);
    if (constructed) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_SHARING_VIOLATION;
    }
    constructed = 1;
    stopping = 0;
    moduleConnected = 0;
    constructedAt = vehicle_ms();
    memset(clls, 0, sizeof(clls));
    memset(cops, 0, sizeof(cops));
    memset(&systemEvents, 0, sizeof(systemEvents));
    memset(&moduleEvents, 0, sizeof(moduleEvents));
    systemEvents.hMod = systemEvents.hCll = PDU_HANDLE_UNDEF;
    moduleEvents.hMod = MODULE_HANDLE;
    moduleEvents.hCll = PDU_HANDLE_UNDEF;
    pthread_create(&worker, NULL, work, NULL);
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUDestruct(void)
{
    pthread_mutex_lock(&lock);
    if (!constructed) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    }
    stopping = 1;
    pthread_cond_signal(&wake);
    pthread_mutex_unlock(&lock);
    if (!pthread_equal(pthread_self(), worker)) {
        pthread_join(worker, NULL);
    }
    pthread_mutex_lock(&lock);
    clear_queue(&systemEvents);
    clear_queue(&moduleEvents);
    for (int i = 0; i < MAX_CLLS; i++) {
        clear_queue(&clls[i].events);
    }
    memset(clls, 0, sizeof(clls));
    memset(cops, 0, sizeof(cops));
    constructed = 0;
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUDestroyItem(void *item)
{
    free(item);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUGetModuleIds(PDU_LIST_ITEM **moduleIdList)
{
    if (!constructed) {
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    }
    static const char name[] = "Velbebex simulated VCI";
    static const char info[] = "CAN 11 bit 500 kbit/s to the simulated vehicle";
    PDU_LIST_ITEM *list = calloc(1, sizeof(PDU_LIST_ITEM) + sizeof(PDU_MODULE_DATA) + sizeof(name) + sizeof(info));
    PDU_MODULE_DATA *data = (PDU_MODULE_DATA *)(list + 1);
    char *strings = (char *)(data + 1);
    memcpy(strings, name, sizeof(name));
    memcpy(strings + sizeof(name), info, sizeof(info));
    list->ItemType = PDU_IT_MODULE_ID;
    list->NumEntries = 1;
    list->pEntries = data;
    data->ModuleTypeId = MODULE_TYPE;
    data->hMod = MODULE_HANDLE;
    data->VendorModuleName = strings;
    data->VendorAdditionalInfo = strings + sizeof(name);
    data->ModuleStatus = moduleConnected ? PDU_MODST_READY : PDU_MODST_AVAIL;
    *moduleIdList = list;
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUGetObjectId(UNUM32 objectType, const char *shortName, UNUM32 *objectId)
{
    static const char *RESOURCES[RESOURCE_COUNT] = { "ISO_OBD_on_ISO_15765_4_CAN", "ISO_14229_3_on_ISO_15765_2_CAN" };
    *objectId = PDU_ID_UNDEF;
    if (!constructed) {
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    }
    if (shortName == NULL) {
        return PDU_ERR_INVALID_PARAMETERS;
    }
    if ((objectType & 0xFFFF) == PDU_OBJT_COMPARAM) {
        for (int i = 0; i < PARAM_COUNT; i++) {
            if (strcmp(PARAMS[i].name, shortName) == 0) {
                *objectId = PARAMS[i].id;
            }
        }
    } else if ((objectType & 0xFFFF) == PDU_OBJT_RESOURCE) {
        for (int i = 0; i < RESOURCE_COUNT; i++) {
            if (strcmp(RESOURCES[i], shortName) == 0) {
                *objectId = (UNUM32)i + 1;
            }
        }
    }
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUGetConflictingResources(UNUM32 resourceId, void *inputModuleList, PDU_LIST_ITEM **outputConflictList)
{
    (void)resourceId; (void)inputModuleList;
    PDU_LIST_ITEM *list = calloc(1, sizeof(PDU_LIST_ITEM));
    list->ItemType = PDU_IT_RSC_CONFLICT;
    *outputConflictList = list;
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUModuleConnect(UNUM32 hMod)
{
    if (!constructed) {
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    }
    if (hMod != MODULE_HANDLE) {
        return PDU_ERR_INVALID_HANDLE;
    }
    moduleConnected = 1;
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUModuleDisconnect(UNUM32 hMod)
{
    if (hMod != MODULE_HANDLE) {
        return PDU_ERR_INVALID_HANDLE;
    }
    moduleConnected = 0;
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUGetVersion(UNUM32 hMod, PDU_VERSION_DATA *version)
{
    if (hMod != MODULE_HANDLE) {
        return PDU_ERR_INVALID_HANDLE;
    }
    memset(version, 0, sizeof(*version));
    version->MVCI_Part1StandardVersion = version->MVCI_Part2StandardVersion = 3u << 24;
    version->HwSerialNumber = 42;
    snprintf(version->HwName, sizeof(version->HwName), "Simulated MVCI module");
    version->HwVersion = version->FwVersion = version->PDUApiSwVersion = (1u << 24) | (2u << 16);
    version->HwDate = version->FwDate = version->PDUApiSwDate = (24u << 24) | (6u << 16) | (1u << 8);
    snprintf(version->FwName, sizeof(version->FwName), "dpduvehicle");
    snprintf(version->VendorName, sizeof(version->VendorName), "Velbebex stand-in");
    snprintf(version->PDUApiSwName, sizeof(version->PDUApiSwName), "libdpduvehicle");
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUGetTimestamp(UNUM32 hMod, UNUM32 *timestamp)
{
    if (hMod != MODULE_HANDLE) {
        return PDU_ERR_INVALID_HANDLE;
    }
    *timestamp = timestamp_us();
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUGetStatus(UNUM32 hMod, UNUM32 hCll, UNUM32 hCop, uint16_t *status, UNUM32 *timestamp, UNUM32 *extraInfo)
{
    *timestamp = timestamp_us();
    *extraInfo = 0;
    pthread_mutex_lock(&lock);
    UNUM32 result = PDU_STATUS_NOERROR;
    if (hCll == PDU_HANDLE_UNDEF) {
        if (hMod != MODULE_HANDLE) {
            result = PDU_ERR_INVALID_HANDLE;
        } else {
            *status = moduleConnected ? PDU_MODST_READY : PDU_MODST_AVAIL;
        }
    } else {
        CLL *cll = find_cll(hMod, hCll);
        if (cll == NULL) {
            result = PDU_ERR_INVALID_HANDLE;
        } else if (hCop == PDU_HANDLE_UNDEF) {
            *status = (uint16_t)cll->state;
        } else {
            result = PDU_ERR_INVALID_HANDLE;
            for (int i = 0; i < MAX_COPS; i++) {
                if (cops[i].used && cops[i].cll == cll && cops[i].handle == hCop) {
                    *status = (uint16_t)cops[i].state;
                    result = PDU_STATUS_NOERROR;
                }
            }
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

UNUM32 PDUGetLastError(UNUM32 hMod, UNUM32 hCll, UNUM32 *errorCode, UNUM32 *hCop, UNUM32 *timestamp, UNUM32 *extraErrorInfo)
{
    (void)hCll;
    *errorCode = 0;
    *hCop = PDU_HANDLE_UNDEF;
    *timestamp = timestamp_us();
    *extraErrorInfo = 0;
    return hMod == MODULE_HANDLE ? PDU_STATUS_NOERROR : PDU_ERR_INVALID_HANDLE;
}

UNUM32 PDUGetResourceIds(UNUM32 hMod, PDU_RSC_DATA *resourceData, PDU_LIST_ITEM **resourceIdList)
{
    if (hMod != MODULE_HANDLE || resourceData == NULL) {
        return PDU_ERR_INVALID_PARAMETERS;
    }
    /* the protocol ids of the module description file: 1 = ISO_OBD_on_ISO_15765_4, 2 = ISO_14229_3_on_ISO_15765_2; bus type 1 = ISO_11898_2_DWCAN */
    int matches = resourceData->BusTypeId == 1 && (resourceData->ProtocolId == 1 || resourceData->ProtocolId == 2);
    PDU_LIST_ITEM *list = calloc(1, sizeof(PDU_LIST_ITEM) + sizeof(PDU_RSC_ID_ITEM_DATA) + sizeof(UNUM32));
    PDU_RSC_ID_ITEM_DATA *data = (PDU_RSC_ID_ITEM_DATA *)(list + 1);
    UNUM32 *ids = (UNUM32 *)(data + 1);
    list->ItemType = PDU_IT_RSC_ID;
    list->NumEntries = 1;
    list->pEntries = data;
    data->hMod = MODULE_HANDLE;
    data->NumIds = matches ? 1 : 0;
    data->pResourceIdArray = ids;
    ids[0] = resourceData->ProtocolId;
    *resourceIdList = list;
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUGetResourceStatus(PDU_LIST_ITEM *resourceStatus)
{
    if (resourceStatus == NULL) {
        return PDU_ERR_INVALID_PARAMETERS;
    }
    PDU_RSC_STATUS_DATA *data = resourceStatus->pEntries;
    pthread_mutex_lock(&lock);
    for (UNUM32 i = 0; i < resourceStatus->NumEntries; i++) {
        int inUse = 0;
        for (int c = 0; c < MAX_CLLS; c++) {
            inUse |= clls[c].used && clls[c].resourceId == data[i].ResourceId;
        }
        data[i].ResourceStatus = data[i].ResourceId >= 1 && data[i].ResourceId <= RESOURCE_COUNT ? (UNUM32)inUse : 2;
    }
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUCreateComLogicalLink(UNUM32 hMod, PDU_RSC_DATA *resourceData, UNUM32 resourceId, void *cllTag, UNUM32 *hCll, PDU_FLAG_DATA *createFlags)
{
    (void)cllTag; (void)createFlags;
    if (!constructed) {
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    }
    if (hMod != MODULE_HANDLE) {
        return PDU_ERR_INVALID_HANDLE;
    }
    if (!moduleConnected) {
        return PDU_ERR_MODULE_NOT_CONNECTED;
    }
    if (resourceData != NULL && resourceId == PDU_ID_UNDEF) {
        resourceId = resourceData->BusTypeId == 1 ? resourceData->ProtocolId : 0;
    }
    if (resourceId < 1 || resourceId > RESOURCE_COUNT) {
        return PDU_ERR_INVALID_PARAMETERS;
    }
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_CLLS; i++) {
        if (!clls[i].used) {
            CLL *cll = &clls[i];
            memset(cll, 0, sizeof(*cll));
            cll->used = 1;
            cll->handle = nextHandle++;
            cll->resourceId = resourceId;
            cll->state = PDU_CLLST_OFFLINE;
            default_params(&cll->working);
            cll->active = cll->working;
            default_urid_entry(&cll->urids[0], PDU_HANDLE_UNDEF);
            cll->uridCount = 1;
            cll->events.hMod = MODULE_HANDLE;
            cll->events.hCll = cll->handle;
            *hCll = cll->handle;
            pthread_mutex_unlock(&lock);
            return PDU_STATUS_NOERROR;
        }
    }
    pthread_mutex_unlock(&lock);
    return PDU_ERR_FCT_FAILED;
}

static void cancel_cops(CLL *cll)
{
    for (int i = 0; i < MAX_COPS; i++) {
        if (cops[i].used && cops[i].cll == cll) {
            if (cops[i].state == PDU_COPST_EXECUTING) {
                post_status(&cll->events, cops[i].handle, PDU_COPST_CANCELLED);
            }
            cops[i].used = 0;
        }
    }
}

UNUM32 PDUDestroyComLogicalLink(UNUM32 hMod, UNUM32 hCll)
{
    pthread_mutex_lock(&lock);
    CLL *cll = find_cll(hMod, hCll);
    if (cll == NULL) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_INVALID_HANDLE;
    }
    cancel_cops(cll);
    clear_queue(&cll->events);
    cll->used = 0;
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUConnect(UNUM32 hMod, UNUM32 hCll)
{
    pthread_mutex_lock(&lock);
    CLL *cll = find_cll(hMod, hCll);
    if (cll == NULL) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_INVALID_HANDLE;
    }
    cll->active = cll->working;
    cll->state = PDU_CLLST_ONLINE;
    post_status(&cll->events, PDU_HANDLE_UNDEF, PDU_CLLST_ONLINE);
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUDisconnect(UNUM32 hMod, UNUM32 hCll)
{
    pthread_mutex_lock(&lock);
    CLL *cll = find_cll(hMod, hCll);
    if (cll == NULL) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_INVALID_HANDLE;
    }
    cancel_cops(cll);
    cll->state = PDU_CLLST_OFFLINE;
    post_status(&cll->events, PDU_HANDLE_UNDEF, PDU_CLLST_OFFLINE);
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDULockResource(UNUM32 hMod, UNUM32 hCll, UNUM32 lockMask)
{
    (void)lockMask;
    return find_cll(hMod, hCll) != NULL ? PDU_STATUS_NOERROR : PDU_ERR_INVALID_HANDLE;
}

UNUM32 PDUUnlockResource(UNUM32 hMod, UNUM32 hCll, UNUM32 lockMask)
{
    (void)lockMask;
    return find_cll(hMod, hCll) != NULL ? PDU_STATUS_NOERROR : PDU_ERR_INVALID_HANDLE;
}

UNUM32 PDURegisterEventCallback(UNUM32 hMod, UNUM32 hCll, EVENT_CALLBACK callback)
{
    if (!constructed) {
        return PDU_ERR_PDUAPI_NOT_CONSTRUCTED;
    }
    UNUM32 result = PDU_STATUS_NOERROR;
    pthread_mutex_lock(&lock);
    if (hMod == PDU_HANDLE_UNDEF) {
        systemEvents.callback = callback;
    } else if (hCll == PDU_HANDLE_UNDEF) {
        if (hMod == MODULE_HANDLE) {
            moduleEvents.callback = callback;
        } else {
            result = PDU_ERR_INVALID_HANDLE;
        }
    } else {
        CLL *cll = find_cll(hMod, hCll);
        if (cll != NULL) {
            cll->events.callback = callback;
            cll->events.notify = cll->events.head != NULL;
            pthread_cond_signal(&wake);
        } else {
            result = PDU_ERR_INVALID_HANDLE;
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

UNUM32 PDUGetEventItem(UNUM32 hMod, UNUM32 hCll, PDU_EVENT_ITEM **eventItem)
{
    *eventItem = NULL;
    pthread_mutex_lock(&lock);
    QUEUE *queue = NULL;
    if (hMod == PDU_HANDLE_UNDEF) {
        queue = &systemEvents;
    } else if (hCll == PDU_HANDLE_UNDEF) {
        queue = hMod == MODULE_HANDLE ? &moduleEvents : NULL;
    } else {
        CLL *cll = find_cll(hMod, hCll);
        queue = cll != NULL ? &cll->events : NULL;
    }
    if (queue == NULL) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_INVALID_HANDLE;
    }
    NODE *node = queue->head;
    if (node == NULL) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_EVENT_QUEUE_EMPTY;
    }
    queue->head = node->next;
    if (queue->head == NULL) {
        queue->tail = NULL;
    }
    *eventItem = node->item;
    free(node);
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUGetComParam(UNUM32 hMod, UNUM32 hCll, UNUM32 paramId, PDU_PARAM_ITEM **paramItem)
{
    *paramItem = NULL;
    pthread_mutex_lock(&lock);
    CLL *cll = find_cll(hMod, hCll);
    int index = param_index(paramId);
    if (cll == NULL || index < 0) {
        pthread_mutex_unlock(&lock);
        return cll == NULL ? PDU_ERR_INVALID_HANDLE : PDU_ERR_COMPARAM_NOT_SUPPORTED;
    }
    PDU_PARAM_ITEM *item = calloc(1, sizeof(PDU_PARAM_ITEM) + sizeof(PDU_PARAM_LONGFIELD_DATA) + RECORD_LENGTH * sizeof(UNUM32));
    write_param_item(item, index, cll->working.value[index], &cll->working, (uint8_t *)(item + 1));
    *paramItem = item;
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUSetComParam(UNUM32 hMod, UNUM32 hCll, PDU_PARAM_ITEM *paramItem)
{
    if (paramItem == NULL) {
        return PDU_ERR_INVALID_PARAMETERS;
    }
    pthread_mutex_lock(&lock);
    CLL *cll = find_cll(hMod, hCll);
    UNUM32 result = cll == NULL ? PDU_ERR_INVALID_HANDLE : read_param_item(paramItem, &cll->working, NULL);
    pthread_mutex_unlock(&lock);
    return result;
}

UNUM32 PDUGetUniqueRespIdTable(UNUM32 hMod, UNUM32 hCll, PDU_LIST_ITEM **table)
{
    *table = NULL;
    pthread_mutex_lock(&lock);
    CLL *cll = find_cll(hMod, hCll);
    if (cll == NULL) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_INVALID_HANDLE;
    }
    size_t perEntry = URID_PARAM_COUNT * (sizeof(PDU_PARAM_ITEM) + 2 * sizeof(UNUM32));
    PDU_LIST_ITEM *list = calloc(1, sizeof(PDU_LIST_ITEM) + (size_t)cll->uridCount * (sizeof(PDU_ECU_UNIQUE_RESP_DATA) + perEntry));
    PDU_ECU_UNIQUE_RESP_DATA *entries = (PDU_ECU_UNIQUE_RESP_DATA *)(list + 1);
    uint8_t *space = (uint8_t *)(entries + cll->uridCount);
    list->ItemType = PDU_IT_UNIQUE_RESP_ID_TABLE;
    list->NumEntries = (UNUM32)cll->uridCount;
    list->pEntries = entries;
    for (int u = 0; u < cll->uridCount; u++) {
        PDU_PARAM_ITEM *items = (PDU_PARAM_ITEM *)space;
        uint8_t *data = space + URID_PARAM_COUNT * sizeof(PDU_PARAM_ITEM);
        entries[u].UniqueRespIdentifier = cll->urids[u].urid;
        entries[u].NumParamItems = URID_PARAM_COUNT;
        entries[u].pParams = items;
        for (int i = 0; i < URID_PARAM_COUNT; i++) {
            data += write_param_item(&items[i], URID_PARAMS[i], cll->urids[u].value[i], NULL, data);
        }
        space = data;
    }
    *table = list;
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUSetUniqueRespIdTable(UNUM32 hMod, UNUM32 hCll, PDU_LIST_ITEM *table)
{
    if (table == NULL || table->NumEntries > MAX_URIDS) {
        return PDU_ERR_INVALID_PARAMETERS;
    }
    pthread_mutex_lock(&lock);
    CLL *cll = find_cll(hMod, hCll);
    if (cll == NULL) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_INVALID_HANDLE;
    }
    URID_ENTRY entries[MAX_URIDS];
    const PDU_ECU_UNIQUE_RESP_DATA *data = table->pEntries;
    for (UNUM32 u = 0; u < table->NumEntries; u++) {
        default_urid_entry(&entries[u], data[u].UniqueRespIdentifier);
        for (UNUM32 i = 0; i < data[u].NumParamItems; i++) {
            UNUM32 result = read_param_item(&data[u].pParams[i], NULL, &entries[u]);
            if (result != PDU_STATUS_NOERROR) {
                pthread_mutex_unlock(&lock);
                return result;
            }
        }
    }
    memcpy(cll->urids, entries, table->NumEntries * sizeof(URID_ENTRY));
    cll->uridCount = (int)table->NumEntries;
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUStartComPrimitive(UNUM32 hMod, UNUM32 hCll, UNUM32 copType, UNUM32 dataSize, const uint8_t *data, const PDU_COP_CTRL_DATA *control, void *copTag, UNUM32 *hCop)
{
    (void)copTag;
    pthread_mutex_lock(&lock);
    CLL *cll = find_cll(hMod, hCll);
    if (cll == NULL) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_INVALID_HANDLE;
    }
    copType &= 0xFFFF;
    *hCop = nextHandle++;
    if (copType == PDU_COPT_UPDATEPARAM || copType == PDU_COPT_RESTORE_PARAM) {
        if (copType == PDU_COPT_UPDATEPARAM) {
            cll->active = cll->working;
        } else {
            cll->working = cll->active;
        }
        post_status(&cll->events, *hCop, PDU_COPST_FINISHED);
        pthread_mutex_unlock(&lock);
        return PDU_STATUS_NOERROR;
    }
    if (copType != PDU_COPT_SENDRECV || data == NULL || dataSize == 0 || dataSize > MAX_DATA || control == NULL) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_INVALID_PARAMETERS;
    }
    if (cll->state == PDU_CLLST_OFFLINE) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_CLL_NOT_CONNECTED;
    }
    /* a free slot, else the oldest ended one (an ended ComPrimitive can still be cancelled, without effect) */
    COP *cop = NULL;
    for (int i = 0; i < MAX_COPS && cop == NULL; i++) {
        if (!cops[i].used) {
            cop = &cops[i];
        }
    }
    for (int i = 0; i < MAX_COPS && cop == NULL; i++) {
        COP *candidate = &cops[(nextHandle + (UNUM32)i) % MAX_COPS];
        if (candidate->state != PDU_COPST_EXECUTING) {
            cop = candidate;
        }
    }
    if (cop == NULL) {
        pthread_mutex_unlock(&lock);
        return PDU_ERR_TX_QUEUE_FULL;
    }
    memset(cop, 0, sizeof(*cop));
    cop->used = 1;
    cop->handle = *hCop;
    cop->cll = cll;
    cop->state = PDU_COPST_EXECUTING;
    cop->sendCycles = control->NumSendCycles;
    cop->time = control->Time;
    if (control->TxFlag.NumFlagBytes >= 4 && control->TxFlag.pFlagData != NULL) {
        memcpy(&cop->txFlags, control->TxFlag.pFlagData, 4);
    }
    cop->length = (int)dataSize;
    memcpy(cop->data, data, dataSize);
    for (UNUM32 e = 0; e < control->NumPossibleExpectedResponses && e < MAX_EXPECTED; e++) {
        const PDU_EXP_RESP_DATA *source = &control->pExpectedResponseArray[e];
        EXPECTED *target = &cop->expected[cop->expectedCount++];
        target->type = source->ResponseType;
        target->acceptanceId = source->AcceptanceId;
        target->count = source->NumMaskPatternBytes < 16 ? source->NumMaskPatternBytes : 16;
        memcpy(target->mask, source->pMaskData, target->count);
        memcpy(target->pattern, source->pPatternData, target->count);
        target->uridCount = source->NumUniqueRespIds < 8 ? source->NumUniqueRespIds : 8;
        memcpy(target->urids, source->pUniqueRespIds, target->uridCount * sizeof(UNUM32));
    }
    /* a moment for the caller to note the handle before the first events */
    cop->due = vehicle_ms() + 10;
    pthread_cond_signal(&wake);
    pthread_mutex_unlock(&lock);
    return PDU_STATUS_NOERROR;
}

UNUM32 PDUCancelComPrimitive(UNUM32 hMod, UNUM32 hCll, UNUM32 hCop)
{
    pthread_mutex_lock(&lock);
    CLL *cll = find_cll(hMod, hCll);
    UNUM32 result = PDU_ERR_INVALID_HANDLE;
    for (int i = 0; cll != NULL && i < MAX_COPS; i++) {
        if (cops[i].used && cops[i].cll == cll && cops[i].handle == hCop) {
            if (cops[i].state == PDU_COPST_EXECUTING) {
                cops[i].state = PDU_COPST_CANCELLED;
                post_status(&cll->events, hCop, PDU_COPST_CANCELLED);
            }
            result = PDU_STATUS_NOERROR;
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}
