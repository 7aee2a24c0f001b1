/* Stand-in for the drives' native parameter engine (the Atlas wrapper and its device-description
 * library, and the ATV71 PS2 wrapper with its GP interpreter), which does not come with the code.
 * The core below reads the stand-in's own plain text device description and keeps the values set
 * since; atlas.c and atv71.c give it the two libraries' call forms. */
#ifndef PARAMETER_ENGINE_H
#define PARAMETER_ENGINE_H

enum { T_UNDEFINED = 0, T_NUM = 1, T_LIST = 2, T_MIXED = 3, T_REG = 4, T_MULTLIST = 5 };

typedef struct {
    char mnemo[16];
    unsigned short address;
    int type, decimals, is_signed, safety, storage, zone, hidden;
    long def, min, max, value;
    char unit[16];
    int nvalues;
    long *codes;
    char **labels;
    short *codes16;
    int *codes32;
} param_t;

typedef struct {
    int id;
    char name[32];
    int n;
    unsigned short *addresses;
} group_t;

typedef struct {
    param_t *params;
    int count;
    char *all_mnemos;
    int loaded;
    int consistency;
    unsigned int compat[32];
    int ncompat;
    char modified[8192];
    char visibility_modified[8];
    /* The dictionary of the ATV71 engine: families, applicative functions and blocks. */
    group_t *families, *functions, *blocks;
    int nfamilies, nfunctions, nblocks;
} pam_t;

#if defined(_WIN32)
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

pam_t *engine_create(const char *path);
void engine_destroy(pam_t *pam);
param_t *engine_find(pam_t *pam, const char *mnemo);
param_t *engine_at(pam_t *pam, unsigned short address);
int engine_accepts(const param_t *p, long value);
int engine_write(pam_t *pam, param_t *p, long value);
int engine_factory_settings(pam_t *pam);
const char *engine_label(const param_t *p, long code);
int engine_load_dictionary(pam_t *pam, const char *text, int size);

#endif
