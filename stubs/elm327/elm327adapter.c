/*
 * Stand-in for an ELM327 OBD-II adapter on a serial port: a pseudo-terminal whose other end answers like an
 * ELM327 v1.5 connected (ISO 15765-4, CAN 11 bit, 500 kbit/s) to the simulated vehicle of ../vci/vehicle.h.
 * The test loads this library and calls elm327_start(), which opens the pseudo-terminal, serves it on a thread and
 * gives the name of the port to open (/dev/pts/N); elm327_stop() ends it.
 * AT commands: Z (reset), I (identify), E0/E1 (echo), H0/H1 (headers), L, S, SP, AT (accepted), DPN (protocol
 * number "A6"), RV (battery voltage, VCI_STUB_VBATT_MV), anything else "?". OBD requests (hex): service 01 PIDs 00,
 * 20, 05, 0C, 0D and service 09 PIDs 00, 02 (VIN, in the ELM327's multi-frame format); others "NO DATA".
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <termios.h>
#include <unistd.h>
#include "../vci/vehicle.h"

#define EXPORT __attribute__((visibility("default")))

static int master_fd = -1, slave_fd = -1, running;
static pthread_t server;
static int echo = 1, headers;

static void reply(const char *text)
{
    char out[512];
    int n = snprintf(out, sizeof out, "%s\r\r>", text);
    if (write(master_fd, out, (size_t)n) < 0)
        running = 0;
}

static void hex_line(char *out, size_t size, const unsigned char *bytes, size_t count)
{
    size_t used = 0;
    out[0] = '\0';
    for (size_t i = 0; i < count && used + 4 < size; i++)
        used += (size_t)snprintf(out + used, size - used, i ? " %02X" : "%02X", bytes[i]);
}

static void obd(const char *command)
{
    unsigned service, pid;
    char text[256];
    unsigned char bytes[8];
    if (sscanf(command, "%2x%2x", &service, &pid) != 2) {
        reply("?");
        return;
    }
    unsigned rpm4 = (unsigned)(vehicle_rpm() * 4.0 + 0.5);
    double speed = vehicle_speed_kph();
    size_t n = 0;
    bytes[0] = (unsigned char)(service + 0x40);
    bytes[1] = (unsigned char)pid;
    if (service == 0x01 && pid == 0x00) {
        static const unsigned char map[] = { 0x08, 0x18, 0x00, 0x01 }; /* 05, 0C, 0D, 20 */
        memcpy(bytes + 2, map, 4);
        n = 6;
    } else if (service == 0x01 && pid == 0x20) {
        memset(bytes + 2, 0, 4);
        n = 6;
    } else if (service == 0x01 && pid == 0x05) {
        bytes[2] = (unsigned char)(vehicle_number("VCI_STUB_COOLANT_C", 90.0) + 40.0);
        n = 3;
    } else if (service == 0x01 && pid == 0x0C) {
        bytes[2] = (unsigned char)(rpm4 >> 8);
        bytes[3] = (unsigned char)rpm4;
        n = 4;
    } else if (service == 0x01 && pid == 0x0D) {
        bytes[2] = (unsigned char)(speed < 0 ? 0 : speed > 255 ? 255 : speed + 0.5);
        n = 3;
    } else if (service == 0x09 && pid == 0x00) {
        static const unsigned char map[] = { 0x40, 0x00, 0x00, 0x00 }; /* 02 */
        memcpy(bytes + 2, map, 4);
        n = 6;
    } else if (service == 0x09 && pid == 0x02) {
        /* 20 bytes (49 02 01 + 17 characters) in three CAN frames, as an ELM327 prints them with headers off */
        unsigned char message[20] = { 0x49, 0x02, 0x01 };
        memcpy(message + 3, vehicle_vin(), strlen(vehicle_vin()) < 17 ? strlen(vehicle_vin()) : 17);
        char line0[64], line1[64], line2[64];
        hex_line(line0, sizeof line0, message, 6);
        hex_line(line1, sizeof line1, message + 6, 7);
        hex_line(line2, sizeof line2, message + 13, 7);
        snprintf(text, sizeof text, "014\r0: %s\r1: %s\r2: %s", line0, line1, line2);
        reply(text);
        return;
    }
    if (n == 0) {
        reply("NO DATA");
        return;
    }
    char data[64];
    hex_line(data, sizeof data, bytes, n);
    if (headers)
        snprintf(text, sizeof text, "7E8 %02X %s", (unsigned)n, data);
    else
        snprintf(text, sizeof text, "%s", data);
    reply(text);
}

static void command(char *line)
{
    char compact[64];
    size_t n = 0;
    for (char *c = line; *c && n + 1 < sizeof compact; c++)
        if (!isspace((unsigned char)*c))
            compact[n++] = (char)toupper((unsigned char)*c);
    compact[n] = '\0';
    if (echo) {
        char out[80];
        int length = snprintf(out, sizeof out, "%s\r", line);
        if (write(master_fd, out, (size_t)length) < 0)
            running = 0;
    }
    if (n == 0)
        return;
    if (strncmp(compact, "AT", 2) != 0) {
        obd(compact);
        return;
    }
    const char *at = compact + 2;
    if (strcmp(at, "Z") == 0) {
        echo = 1;
        headers = 0;
        reply("\rELM327 v1.5");
    } else if (strcmp(at, "I") == 0)
        reply("ELM327 v1.5");
    else if (strcmp(at, "E0") == 0 || strcmp(at, "E1") == 0) {
        echo = at[1] == '1';
        reply("OK");
    } else if (strcmp(at, "H0") == 0 || strcmp(at, "H1") == 0) {
        headers = at[1] == '1';
        reply("OK");
    } else if (at[0] == 'L' || at[0] == 'S' || strncmp(at, "SP", 2) == 0 || strncmp(at, "AT", 2) == 0)
        reply("OK");
    else if (strcmp(at, "DPN") == 0)
        reply("A6");
    else if (strcmp(at, "RV") == 0) {
        char volts[16];
        snprintf(volts, sizeof volts, "%.1fV", vehicle_number("VCI_STUB_VBATT_MV", 12600.0) / 1000.0);
        reply(volts);
    } else
        reply("?");
}

static void *serve(void *unused)
{
    (void)unused;
    char line[128];
    size_t used = 0;
    while (running) {
        char c;
        ssize_t got = read(master_fd, &c, 1);
        if (got <= 0) {
            usleep(10000);
            continue;
        }
        if (c == '\r') {
            line[used] = '\0';
            command(line);
            used = 0;
        } else if (c != '\n' && used + 1 < sizeof line)
            line[used++] = c;
    }
    return NULL;
}

/* Opens the pseudo-terminal and serves it; writes the port name into `port`. 0 on success. */
EXPORT int elm327_start(char *port, int size)
{
    if (running)
        return -1;
    master_fd = posix_openpt(O_RDWR | O_NOCTTY);
    if (master_fd < 0 || grantpt(master_fd) != 0 || unlockpt(master_fd) != 0 || fcntl(master_fd, F_SETFL, O_NONBLOCK) != 0)
        return -1;
    const char *name = ptsname(master_fd);
    if (name == NULL || (int)strlen(name) >= size)
        return -1;
    strcpy(port, name);
    /* keep the terminal open on this side too, so the adapter side reads nothing but the program's bytes */
    slave_fd = open(name, O_RDWR | O_NOCTTY);
    struct termios raw;
    if (slave_fd < 0 || tcgetattr(slave_fd, &raw) != 0)
        return -1;
    cfmakeraw(&raw);
    tcsetattr(slave_fd, TCSANOW, &raw);
    echo = 1;
    headers = 0;
    running = 1;
    return pthread_create(&server, NULL, serve, NULL) == 0 ? 0 : -1;
}

EXPORT void elm327_stop(void)
{
    if (!running)
        return;
    running = 0;
    pthread_join(server, NULL);
    close(slave_fd);
    close(master_fd);
    master_fd = slave_fd = -1;
}
