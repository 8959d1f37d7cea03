/*
 * Stand-in for CUPS (libcups.so.2), the printing system Mono's System.Drawing asks for printers, paper sizes
 * and print jobs (PrintingServicesUnix). It reports one printer, "Preview", with A4 and Letter paper, one
 * paper source and 300 dpi, as a PostScript printer description would; a job "printed" on it is left in the
 * file Mono wrote (or copied into the folder CUPS_STUB_OUTPUT names). The structures follow CUPS's ppd.h and
 * cups.h as far as Mono reads them.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

typedef struct { char *name; char *value; } cups_option_t;
typedef struct { char *name; char *instance; int is_default; int num_options; cups_option_t *options; } cups_dest_t;

typedef struct ppd_option_s ppd_option_t;
typedef struct { char marked; char choice[41]; char text[81]; char *code; ppd_option_t *option; } ppd_choice_t;
struct ppd_option_s {
    char conflicted; char keyword[41]; char defchoice[41]; char text[81];
    int ui; int section; float order; int num_choices; ppd_choice_t *choices;
};
typedef struct { int marked; char name[42]; float width, length, left, bottom, right, top; } ppd_size_t;
typedef struct {
    int language_level, color_device, variable_sizes, accurate_screens, contone_only, landscape, model_number,
        manual_copies, throughput, colorspace;
    char *patches; int num_emulations; void *emulations;
    char *jcl_begin, *jcl_ps, *jcl_end, *lang_encoding, *lang_version, *modelname, *ttrasterizer, *manufacturer,
        *product, *nickname, *shortnickname;
    int num_groups; void *groups; int num_sizes; ppd_size_t *sizes;
    /* the options the description offers, kept after what Mono reads */
    ppd_option_t options[3];
} ppd_file_t;

static const char printer_name[] = "Preview";

EXPORT const char *cupsGetDefault(void) { return printer_name; }

EXPORT const char *cupsServer(void) { return "localhost"; }

EXPORT int cupsGetDests(cups_dest_t **dests)
{
    cups_dest_t *d = calloc(1, sizeof *d);
    d->name = strdup(printer_name);
    d->is_default = 1;
    d->num_options = 2;
    d->options = calloc(2, sizeof *d->options);
    d->options[0].name = strdup("printer-state");
    d->options[0].value = strdup("3");
    d->options[1].name = strdup("printer-comment");
    d->options[1].value = strdup("Print preview");
    *dests = d;
    return 1;
}

EXPORT void cupsFreeOptions(int num_options, cups_option_t *options)
{
    for (int i = 0; i < num_options; i++) {
        free(options[i].name);
        free(options[i].value);
    }
    free(options);
}

EXPORT void cupsFreeDests(int num_dests, cups_dest_t *dests)
{
    for (int i = 0; i < num_dests; i++) {
        free(dests[i].name);
        free(dests[i].instance);
        cupsFreeOptions(dests[i].num_options, dests[i].options);
    }
    free(dests);
}

EXPORT const char *cupsGetPPD(const char *name)
{
    return name && strcmp(name, printer_name) == 0 ? "Preview.ppd" : NULL;
}

static void set_option(ppd_option_t *o, const char *keyword, const char *text, const char *const *choices, int count)
{
    snprintf(o->keyword, sizeof o->keyword, "%s", keyword);
    snprintf(o->text, sizeof o->text, "%s", text);
    snprintf(o->defchoice, sizeof o->defchoice, "%s", choices[0]);
    o->num_choices = count;
    o->choices = calloc((size_t)count, sizeof *o->choices);
    for (int i = 0; i < count; i++) {
        snprintf(o->choices[i].choice, sizeof o->choices[i].choice, "%s", choices[i]);
        snprintf(o->choices[i].text, sizeof o->choices[i].text, "%s", choices[i]);
        o->choices[i].option = o;
    }
}

EXPORT ppd_file_t *ppdOpenFile(const char *filename)
{
    static const char *const sizes[] = { "A4", "Letter" };
    static const char *const slots[] = { "Auto" };
    static const char *const resolutions[] = { "300dpi" };
    static const float points[][2] = { { 595, 842 }, { 612, 792 } };

    if (filename == NULL)
        return NULL;

    ppd_file_t *ppd = calloc(1, sizeof *ppd);
    ppd->language_level = 3;
    ppd->color_device = 1;
    ppd->landscape = -90;
    ppd->num_sizes = 2;
    ppd->sizes = calloc(2, sizeof *ppd->sizes);
    for (int i = 0; i < 2; i++) {
        snprintf(ppd->sizes[i].name, sizeof ppd->sizes[i].name, "%s", sizes[i]);
        ppd->sizes[i].width = points[i][0];
        ppd->sizes[i].length = points[i][1];
        ppd->sizes[i].left = ppd->sizes[i].bottom = 18;
        ppd->sizes[i].right = points[i][0] - 18;
        ppd->sizes[i].top = points[i][1] - 18;
    }
    set_option(&ppd->options[0], "PageSize", "Page Size", sizes, 2);
    set_option(&ppd->options[1], "InputSlot", "Paper Source", slots, 1);
    set_option(&ppd->options[2], "Resolution", "Resolution", resolutions, 1);
    return ppd;
}

EXPORT ppd_option_t *ppdFindOption(ppd_file_t *ppd, const char *keyword)
{
    if (ppd == NULL || keyword == NULL)
        return NULL;
    for (int i = 0; i < 3; i++)
        if (strcmp(ppd->options[i].keyword, keyword) == 0)
            return &ppd->options[i];
    return NULL;
}

EXPORT void ppdClose(ppd_file_t *ppd)
{
    if (ppd == NULL)
        return;
    for (int i = 0; i < 3; i++)
        free(ppd->options[i].choices);
    free(ppd->sizes);
    free(ppd);
}

EXPORT int cupsTempFd(char *filename, int len)
{
    char name[] = "/tmp/cups_stubXXXXXX";
    int fd = mkstemp(name);
    if (fd >= 0 && filename != NULL && len > 0)
        snprintf(filename, (size_t)len, "%s", name);
    return fd;
}

EXPORT int cupsParseOptions(const char *arg, int num_options, cups_option_t **options)
{
    if (arg == NULL)
        return num_options;

    char *copy = strdup(arg), *save = NULL;
    for (char *word = strtok_r(copy, " ", &save); word != NULL; word = strtok_r(NULL, " ", &save)) {
        char *equals = strchr(word, '=');
        *options = realloc(*options, (size_t)(num_options + 1) * sizeof **options);
        (*options)[num_options].name = strndup(word, equals ? (size_t)(equals - word) : strlen(word));
        (*options)[num_options].value = strdup(equals ? equals + 1 : "");
        num_options++;
    }
    free(copy);
    return num_options;
}

EXPORT int cupsPrintFile(const char *printer, const char *filename, const char *title, int num_options, cups_option_t *options)
{
    (void)title; (void)num_options; (void)options;
    if (printer == NULL || strcmp(printer, printer_name) != 0 || filename == NULL || access(filename, R_OK) != 0)
        return 0;

    const char *folder = getenv("CUPS_STUB_OUTPUT");
    if (folder != NULL) {
        char target[4096];
        const char *base = strrchr(filename, '/');
        snprintf(target, sizeof target, "%s/%s.ps", folder, base ? base + 1 : filename);
        FILE *in = fopen(filename, "rb"), *out = fopen(target, "wb");
        char buffer[8192];
        size_t n;
        while (in && out && (n = fread(buffer, 1, sizeof buffer, in)) > 0)
            fwrite(buffer, 1, n, out);
        if (in) fclose(in);
        if (out) fclose(out);
    }
    return 1;
}
