/*
 * Stand-in: the simulated vehicle behind the VCI stand-ins (the RP1210 library librp1210vehicle.so and the
 * D-PDU API library libdpduvehicle.so). One vehicle: an engine ECU on CAN 11 bit, 500 kbit/s
 * (OBD-II on ISO 15765-4, request 7E0/7DF, response 7E8) that is also J1939 source address 0x00 on the truck bus.
 * Its state comes from the environment at every request, so a test or a run step can set it:
 *   VCI_STUB_VIN        vehicle identification number (17 characters)
 *   VCI_STUB_RPM        engine speed in rpm
 *   VCI_STUB_SPEED_KPH  road speed in km/h
 *   VCI_STUB_PIN        product identification number (J1939)
 */
#ifndef VCI_VEHICLE_H
#define VCI_VEHICLE_H

#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

static inline const char *vehicle_text(const char *name, const char *fallback)
{
    const char *value = getenv(name);
    return value != NULL && value[0] != '\0' ? value : fallback;
}

static inline double vehicle_number(const char *name, double fallback)
{
    const char *value = getenv(name);
    return value != NULL && value[0] != '\0' ? atof(value) : fallback;
}

static inline const char *vehicle_vin(void) { return vehicle_text("VCI_STUB_VIN", "1VBSIMULATED00042"); }
static inline const char *vehicle_pin(void) { return vehicle_text("VCI_STUB_PIN", "VBX-ENGINE-0001"); }
static inline double vehicle_rpm(void) { return vehicle_number("VCI_STUB_RPM", 1250.0); }
static inline double vehicle_speed_kph(void) { return vehicle_number("VCI_STUB_SPEED_KPH", 72.0); }

/* Milliseconds of a monotonic clock. */
static inline uint64_t vehicle_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint64_t)ts.tv_sec * 1000u + (uint64_t)ts.tv_nsec / 1000000u;
}

#endif
