/* Stand-in for the native ATV71 PS2 wrapper library (ATV71PS2Wrapper.dll) that the ATV71 interpreter
 * calls: parameters named by logical address and values passed as 16-bit words, answered by the
 * engine core (engine.c) from the GP interpreter file given to pam_create_instance; the interpreted
 * GP text given to load_device_description lays out its dictionary (families, applicative
 * functions, blocks). The dictionary and its groups are handed out as pointers into the instance. */
#include <stddef.h>
#include "engine.h"

static long to_value(const param_t *p, unsigned short word)
{
    return p->is_signed ? (long)(short)word : (long)word;
}

EXPORT void *pam_create_instance(const char *path) { return engine_create(path); }

EXPORT int pam_destroy_instance(void *pam)
{
    engine_destroy((pam_t *)pam);
    return pam != NULL;
}

EXPORT int load_device_description(void *pam, const char *text, int size)
{
    return engine_load_dictionary((pam_t *)pam, text, size);
}

EXPORT void *get_dictionary(void *pam) { return pam && ((pam_t *)pam)->loaded ? pam : NULL; }

EXPORT int write_value(void *pam, unsigned short value, unsigned short address)
{
    param_t *p = engine_at((pam_t *)pam, address);
    return p && engine_write((pam_t *)pam, p, to_value(p, value));
}

EXPORT int read_value(void *pam, unsigned short *value, unsigned short address)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (!p || !value)
        return 0;
    *value = (unsigned short)p->value;
    return 1;
}

EXPORT int get_mnemonic(void *pam, unsigned short address, const char **mnemo)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (mnemo)
        *mnemo = p ? p->mnemo : NULL;
    return p != NULL;
}

EXPORT int get_address(void *pam, unsigned short *address, const char *mnemo)
{
    param_t *p = engine_find((pam_t *)pam, mnemo);
    if (!p || !address)
        return 0;
    *address = p->address;
    return 1;
}

EXPORT int get_types(void *pam, int *type, int *safety, int *storage, unsigned short address)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (!p || !type || !safety || !storage)
        return 0;
    *type = p->type;
    *safety = p->safety;
    *storage = p->storage;
    return 1;
}

EXPORT int get_range(void *pam, unsigned short *minimum, unsigned short *maximum, unsigned short address)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (!p || !minimum || !maximum)
        return 0;
    *minimum = (unsigned short)p->min;
    *maximum = (unsigned short)p->max;
    return 1;
}

/* The codes of a list parameter, as 32-bit words; the buffer stays the instance's. */
EXPORT int get_possible_list_values(void *pam, int *count, int **values, unsigned short address)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (!p || !count || !values || (p->type != T_LIST && p->type != T_MULTLIST))
        return 0;
    *count = p->nvalues;
    *values = p->codes32;
    return 1;
}

EXPORT void release_possible_list_values(int **values)
{
    if (values)
        *values = NULL;
}

EXPORT int get_default_value(void *pam, int *has_default, unsigned short *value, unsigned short address)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (!p || !has_default || !value)
        return 0;
    *has_default = 1;
    *value = (unsigned short)p->def;
    return 1;
}

EXPORT int get_unit_mnemonic(void *pam, unsigned short address, const char **unit)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (unit)
        *unit = p && p->unit[0] ? p->unit : NULL;
    return p != NULL;
}

EXPORT int get_number_of_decimals(void *pam, int *decimals, unsigned short address)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (!p || !decimals)
        return 0;
    *decimals = p->decimals;
    return 1;
}

EXPORT int is_signed(void *pam, int *out_is_signed, unsigned short address)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (!p || !out_is_signed)
        return 0;
    *out_is_signed = p->is_signed;
    return 1;
}

/* The label of one code of a list parameter. */
EXPORT int get_one_list_mnemonic(void *pam, int code, unsigned short address, const char **mnemo)
{
    const char *label = engine_label(engine_at((pam_t *)pam, address), code);
    if (mnemo)
        *mnemo = label;
    return label != NULL;
}

EXPORT int get_number_of_mixed_mnemonics(void *pam, int *count, unsigned short address)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (!p || !count || p->type != T_MIXED)
        return 0;
    *count = p->nvalues;
    return 1;
}

EXPORT int get_one_mixed_specific_value(void *pam, unsigned short *value, int index, unsigned short address, const char **mnemo)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (!p || !value || !mnemo || index < 0 || index >= p->nvalues)
        return 0;
    *value = (unsigned short)p->codes[index];
    *mnemo = p->labels[index];
    return 1;
}

EXPORT int get_eeprom_gp_zone_mask_value(void *pam, unsigned short *zone, unsigned short address)
{
    param_t *p = engine_at((pam_t *)pam, address);
    if (!p || !zone)
        return 0;
    *zone = (unsigned short)p->zone;
    return 1;
}

/* The dictionary's groups. */
static group_t *group(group_t *groups, int n, int index) { return index >= 0 && index < n ? &groups[index] : NULL; }

EXPORT int get_number_of_families(void *dico) { return dico ? ((pam_t *)dico)->nfamilies : 0; }
EXPORT void *get_family(void *dico, int index) { return dico ? group(((pam_t *)dico)->families, ((pam_t *)dico)->nfamilies, index) : NULL; }
EXPORT int release_family(void *dico, void *family) { return dico && family; }
EXPORT int get_number_of_applicative_functions(void *dico) { return dico ? ((pam_t *)dico)->nfunctions : 0; }
EXPORT void *get_DIC_applicative_function(void *dico, int index) { return dico ? group(((pam_t *)dico)->functions, ((pam_t *)dico)->nfunctions, index) : NULL; }
EXPORT int release_DIC_applicative_function(void *dico, void *function) { return dico && function; }
EXPORT unsigned char get_number_of_blocks(void *dico) { return dico ? (unsigned char)((pam_t *)dico)->nblocks : 0; }
EXPORT void *get_a_block(void *dico, unsigned char index) { return dico ? group(((pam_t *)dico)->blocks, ((pam_t *)dico)->nblocks, index) : NULL; }
EXPORT int release_block(void *dico, void *block) { return dico && block; }

static int group_address(void *g, unsigned short *address, int index)
{
    group_t *found = g;
    if (!found || !address || index < 0 || index >= found->n)
        return 0;
    *address = found->addresses[index];
    return 1;
}

EXPORT unsigned short get_FAM_identifier(void *family) { return family ? (unsigned short)((group_t *)family)->id : 0; }
EXPORT int get_FAM_number_of_parameters(void *family) { return family ? ((group_t *)family)->n : 0; }
EXPORT int get_FAM_parameter_address_by_index(void *family, unsigned short *address, int index) { return group_address(family, address, index); }
EXPORT unsigned short get_APF_identifier(void *function) { return function ? (unsigned short)((group_t *)function)->id : 0; }
EXPORT int get_APF_number_of_parameters(void *function) { return function ? ((group_t *)function)->n : 0; }
EXPORT int get_APF_parameter_address_by_index(void *function, unsigned short *address, int index) { return group_address(function, address, index); }
EXPORT unsigned char get_DB_number_of_parameters(void *block) { return block ? (unsigned char)((group_t *)block)->n : 0; }
EXPORT unsigned short get_first_parameter_logical_address(void *block) { return block && ((group_t *)block)->n ? ((group_t *)block)->addresses[0] : 0; }
