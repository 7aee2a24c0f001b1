/* Stand-in for the native Atlas wrapper library (AtlasWrapper.dll) that the ATS48Plus, AtsBasic and
 * AtsOptimum interpreters load: its calls in the forms the interpreters declare, parameters named
 * by mnemonic and values passed as 32-bit words, answered by the engine core (engine.c) from the
 * device-description file given to pam_create_instance. */
#include <stddef.h>
#include "engine.h"

static param_t *find(void *pam, const char *mnemo)
{
    return engine_find((pam_t *)pam, mnemo);
}

static long to_value(const param_t *p, unsigned int word)
{
    return p->is_signed ? (long)(int)word : (long)word;
}

EXPORT void *pam_create_instance(const char *path) { return engine_create(path); }

EXPORT unsigned int pam_destroy_instance(void *pam)
{
    engine_destroy((pam_t *)pam);
    return 0;
}

EXPORT int load_device_description(void *pam)
{
    if (!pam)
        return 0;
    ((pam_t *)pam)->loaded = 1;
    return 1;
}

/* The compatibility data (rating, options...) in the order the interpreter sends them. */
EXPORT int set_compat_data_values(void *pam, const unsigned int *values, int count)
{
    pam_t *instance = pam;
    if (!instance || !instance->loaded || !values || count <= 0 || count > 32)
        return 0;
    for (int i = 0; i < count; i++)
        instance->compat[i] = values[i];
    instance->ncompat = count;
    return 1;
}

EXPORT int back_to_factory_settings(void *pam) { return engine_factory_settings((pam_t *)pam); }

EXPORT const char *get_all_parameters_mnemos(void *pam) { return pam ? ((pam_t *)pam)->all_mnemos : NULL; }

EXPORT const char *get_parameters_modified_during_the_last_writing_of_parameter_value(void *pam)
{
    return pam ? ((pam_t *)pam)->modified : NULL;
}

EXPORT const char *get_visibility_modified_during_the_last_writing_of_parameter(void *pam)
{
    return pam ? ((pam_t *)pam)->visibility_modified : NULL;
}

/* A parameter of the description is visible unless the description hides it (hidden=1). */
EXPORT int get_parameter_visibility(void *pam, const char *hmi_id)
{
    param_t *p = find(pam, hmi_id);
    return p && !p->hidden;
}

EXPORT int write_value(void *pam, unsigned int value, const char *mnemo)
{
    param_t *p = find(pam, mnemo);
    return p && engine_write((pam_t *)pam, p, to_value(p, value));
}

EXPORT int read_value(void *pam, unsigned int *value, const char *mnemo)
{
    param_t *p = find(pam, mnemo);
    if (!p || !value)
        return 0;
    *value = (unsigned int)p->value;
    return 1;
}

EXPORT int get_default_value(void *pam, unsigned int *value, const char *mnemo)
{
    param_t *p = find(pam, mnemo);
    if (!p || !value)
        return 0;
    *value = (unsigned int)p->def;
    return 1;
}

EXPORT int get_range(void *pam, unsigned int *minimum, unsigned int *maximum, const char *mnemo)
{
    param_t *p = find(pam, mnemo);
    if (!p || !minimum || !maximum)
        return 0;
    *minimum = (unsigned int)p->min;
    *maximum = (unsigned int)p->max;
    return 1;
}

EXPORT int get_types(void *pam, int *type, int *safety, int *storage, const char *mnemo)
{
    param_t *p = find(pam, mnemo);
    if (!p || !type || !safety || !storage)
        return 0;
    *type = p->type;
    *safety = p->safety;
    *storage = p->storage;
    return 1;
}

EXPORT int is_signed(void *pam, int *out_is_signed, const char *mnemo)
{
    param_t *p = find(pam, mnemo);
    if (!p || !out_is_signed)
        return 0;
    *out_is_signed = p->is_signed;
    return 1;
}

EXPORT int get_number_of_decimals(void *pam, int *decimals, const char *mnemo)
{
    param_t *p = find(pam, mnemo);
    if (!p || !decimals)
        return 0;
    *decimals = p->decimals;
    return 1;
}

EXPORT void get_unit_mnemonic(void *pam, const char *mnemo, const char **result)
{
    param_t *p = find(pam, mnemo);
    if (result)
        *result = p && p->unit[0] ? p->unit : NULL;
}

/* The codes of a list parameter, as 16-bit words. */
EXPORT int get_possible_list_values(void *pam, int *count, short **values, const char *mnemo)
{
    param_t *p = find(pam, mnemo);
    if (!p || !count || !values || (p->type != T_LIST && p->type != T_MULTLIST))
        return 0;
    *count = p->nvalues;
    *values = p->codes16;
    return 1;
}

/* The label of one code of a list parameter. */
EXPORT void get_one_list_mnemonic(void *pam, int code, const char *mnemo, const char **result)
{
    if (result)
        *result = engine_label(find(pam, mnemo), code);
}

EXPORT int get_number_of_mixed_mnemonics(void *pam, int *count, const char *mnemo)
{
    param_t *p = find(pam, mnemo);
    if (!p || !count || p->type != T_MIXED)
        return 0;
    *count = p->nvalues;
    return 1;
}

/* The index-th specific value of a mixed parameter and its label. */
EXPORT const char *get_one_mixed_specific_value(void *pam, unsigned short *value, int index, const char *mnemo)
{
    param_t *p = find(pam, mnemo);
    if (!p || !value || index < 0 || index >= p->nvalues)
        return NULL;
    *value = (unsigned short)p->codes[index];
    return p->labels[index];
}
