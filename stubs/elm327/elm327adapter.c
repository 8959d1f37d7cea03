/*
 * Stand-in for an ELM327 OBD-II adapter on a serial port: a pseudo-terminal whose other end answers like an
 * ELM327 v1.5 connected (ISO 15765-4, CAN 11 bit, 500 kbit/s) to the simulated vehicle of ../vci/vehicle.h.
 * The test loads this library and calls elm327_start(), which opens the pseudo-terminal, serves it on a thread and
 * gives the name of the port to open (/dev/pts/N); elm327_stop() ends it.
 * Mono's SerialPort sets the modem lines (DTR, RTS) of the port it opens, which a pseudo-terminal refuses (ENOTTY):
 * elm327_start() therefore points the ioctl calls of Mono's serial-port helper (libMonoPosixHelper) at a function
 * that keeps the modem lines of this pseudo-terminal itself and passes every other call on.
 * AT commands: Z (reset), I (identify), E0/E1 (echo), H0/H1 (headers), L, S, SP, AT (accepted), DPN (protocol
 * number "A6"), RV (battery voltage, VCI_STUB_VBATT_MV), anything else "?". OBD requests (hex): service 01 PIDs 00,
 * 20, 05, 0C, 0D and service 09 PIDs 00, 02 (VIN, in the ELM327's multi-frame format); others "NO DATA".
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <fcntl.h>
#include <link.h>
#include <sys/ioctl.h>
#include <sys/mman.h>
#include <sys/stat.h>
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

static dev_t slave_device;
static int modem_lines = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
static int (*libc_ioctl)(int, unsigned long, ...);

/* ioctl for Mono's serial-port helper: the modem-line requests on this pseudo-terminal are answered here. */
static int serial_ioctl(int fd, unsigned long request, void *argument)
{
    struct stat status;
    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) &&
        fstat(fd, &status) == 0 && S_ISCHR(status.st_mode) && status.st_rdev == slave_device) {
        int lines = argument ? *(int *)argument : 0;
        if (request == TIOCMGET && argument)
            *(int *)argument = modem_lines;
        else if (request == TIOCMSET)
            modem_lines = lines;
        else if (request == TIOCMBIS)
            modem_lines |= lines;
        else if (request == TIOCMBIC)
            modem_lines &= ~lines;
        return 0;
    }
    return libc_ioctl(fd, request, argument);
}

static void patch_slot(ElfW(Addr) base, ElfW(Addr) offset)
{
    void **slot = (void **)(base + offset);
    long page = sysconf(_SC_PAGESIZE);
    void *start = (void *)((uintptr_t)slot & ~(uintptr_t)(page - 1));
    if (mprotect(start, (size_t)page * 2, PROT_READ | PROT_WRITE) == 0)
        *slot = (void *)serial_ioctl;
}

static int patch_helper(struct dl_phdr_info *info, size_t size, void *found)
{
    (void)size;
    if (info->dlpi_name == NULL || strstr(info->dlpi_name, "libMonoPosixHelper") == NULL)
        return 0;
    for (int h = 0; h < info->dlpi_phnum; h++) {
        if (info->dlpi_phdr[h].p_type != PT_DYNAMIC)
            continue;
        ElfW(Dyn) *dynamic = (ElfW(Dyn) *)(info->dlpi_addr + info->dlpi_phdr[h].p_vaddr);
        ElfW(Addr) jmprel = 0, rela = 0, symtab = 0, strtab = 0;
        size_t jmprel_size = 0, rela_size = 0;
        for (ElfW(Dyn) *d = dynamic; d->d_tag != DT_NULL; d++) {
            ElfW(Addr) value = d->d_un.d_ptr;
            switch (d->d_tag) {
            case DT_JMPREL: jmprel = value; break;
            case DT_PLTRELSZ: jmprel_size = d->d_un.d_val; break;
            case DT_RELA: rela = value; break;
            case DT_RELASZ: rela_size = d->d_un.d_val; break;
            case DT_SYMTAB: symtab = value; break;
            case DT_STRTAB: strtab = value; break;
            }
        }
        /* the loader may or may not have relocated these addresses */
        ElfW(Addr) base = info->dlpi_addr;
        if (symtab < base) { symtab += base; strtab += base; jmprel += jmprel ? base : 0; rela += rela ? base : 0; }
        const ElfW(Sym) *symbols = (const ElfW(Sym) *)symtab;
        const char *names = (const char *)strtab;
        const ElfW(Addr) tables[2] = { jmprel, rela };
        const size_t sizes[2] = { jmprel_size, rela_size };
        for (int t = 0; t < 2; t++)
            for (size_t r = 0; tables[t] && r < sizes[t] / sizeof(ElfW(Rela)); r++) {
                const ElfW(Rela) *relocation = (const ElfW(Rela) *)tables[t] + r;
                size_t symbol = ELF64_R_SYM(relocation->r_info);
                if (symbol != 0 && strcmp(names + symbols[symbol].st_name, "ioctl") == 0) {
                    patch_slot(base, relocation->r_offset);
                    *(int *)found = 1;
                }
            }
    }
    return 0;
}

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
    struct stat status;
    fstat(slave_fd, &status);
    slave_device = status.st_rdev;
    int found = 0;
    libc_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_DEFAULT, "ioctl");
    dlopen("libMonoPosixHelper.so", RTLD_NOW); /* loaded now if Mono has not loaded it yet */
    dl_iterate_phdr(patch_helper, &found);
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
