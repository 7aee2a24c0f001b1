/* Stand-in for the drives' native parameter engine: the core shared by both wrapper libraries.
 *
 * The device description is the stand-in's own plain text format, one parameter a line:
 *   MNEMONIC ADDRESS TYPE DEFAULT RANGE [unit=U] [dec=N] [signed=1] [safety=N] [storage=N] [zone=N] [hidden=1]
 *                                       [values=CODE:LABEL,CODE:LABEL...]
 * TYPE is num, list, mixed, reg or multlist; RANGE is MIN..MAX, or '-' for a list, whose range is
 * that of its codes. A mixed parameter takes a value in its range or one of its specific values.
 * '#' starts a comment line. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "engine.h"

static const char *type_names[] = { "", "num", "list", "mixed", "reg", "multlist" };

static void parse_values(param_t *p, char *text)
{
    char *save = NULL, *item;
    int capacity = 1;
    for (const char *c = text; *c; c++)
        capacity += *c == ',';
    p->codes = calloc(capacity, sizeof(long));
    p->labels = calloc(capacity, sizeof(char *));
    p->codes16 = calloc(capacity, sizeof(short));
    p->codes32 = calloc(capacity, sizeof(int));
    for (item = strtok_r(text, ",", &save); item; item = strtok_r(NULL, ",", &save)) {
        char *colon = strchr(item, ':');
        if (!colon)
            continue;
        *colon = '\0';
        p->codes[p->nvalues] = strtol(item, NULL, 10);
        p->codes16[p->nvalues] = (short)p->codes[p->nvalues];
        p->codes32[p->nvalues] = (int)p->codes[p->nvalues];
        p->labels[p->nvalues] = strdup(colon + 1);
        p->nvalues++;
    }
}

/* Reads one description line into p; 0 when the line is no parameter. */
static int parse_line(char *line, param_t *p)
{
    char *save = NULL, *field[5], *option;
    int i;
    memset(p, 0, sizeof *p);
    for (i = 0; i < 5; i++) {
        field[i] = strtok_r(i ? NULL : line, " \t\r\n", &save);
        if (!field[i] || field[0][0] == '#')
            return 0;
    }
    snprintf(p->mnemo, sizeof p->mnemo, "%s", field[0]);
    p->address = (unsigned short)strtoul(field[1], NULL, 10);
    for (i = 1; i <= T_MULTLIST; i++)
        if (strcmp(field[2], type_names[i]) == 0)
            p->type = i;
    p->def = strtol(field[3], NULL, 10);
    if (strstr(field[4], ".."))
        sscanf(field[4], "%ld..%ld", &p->min, &p->max);
    while ((option = strtok_r(NULL, " \t\r\n", &save)) != NULL) {
        char *value = strchr(option, '=');
        if (!value)
            continue;
        *value++ = '\0';
        if (strcmp(option, "unit") == 0) snprintf(p->unit, sizeof p->unit, "%s", value);
        else if (strcmp(option, "dec") == 0) p->decimals = atoi(value);
        else if (strcmp(option, "signed") == 0) p->is_signed = atoi(value);
        else if (strcmp(option, "safety") == 0) p->safety = atoi(value);
        else if (strcmp(option, "storage") == 0) p->storage = atoi(value);
        else if (strcmp(option, "zone") == 0) p->zone = atoi(value);
        else if (strcmp(option, "hidden") == 0) p->hidden = atoi(value);
        else if (strcmp(option, "values") == 0) parse_values(p, value);
    }
    if (!strstr(field[4], "..") && p->nvalues > 0) {
        p->min = p->max = p->codes[0];
        for (i = 1; i < p->nvalues; i++) {
            if (p->codes[i] < p->min) p->min = p->codes[i];
            if (p->codes[i] > p->max) p->max = p->codes[i];
        }
    }
    p->value = p->def;
    return 1;
}

/* The file the path names, read line by line; a Windows path is read with '/' elsewhere. */
pam_t *engine_create(const char *path)
{
    char name[4096], line[4096];
    FILE *file;
    pam_t *pam;
    size_t length = 0;
    if (!path)
        return NULL;
    snprintf(name, sizeof name, "%s", path);
#if !defined(_WIN32)
    for (char *c = name; *c; c++)
        if (*c == '\\') *c = '/';
#endif
    if (!(file = fopen(name, "r")))
        return NULL;
    pam = calloc(1, sizeof *pam);
    pam->consistency = 1;
    while (fgets(line, sizeof line, file)) {
        param_t p;
        if (!parse_line(line, &p))
            continue;
        pam->params = realloc(pam->params, (pam->count + 1) * sizeof(param_t));
        pam->params[pam->count++] = p;
        length += strlen(p.mnemo) + 1;
    }
    fclose(file);
    if (pam->count == 0) {
        free(pam);
        return NULL;
    }
    pam->all_mnemos = calloc(length + 1, 1);
    for (int i = 0; i < pam->count; i++) {
        if (i) strcat(pam->all_mnemos, "|");
        strcat(pam->all_mnemos, pam->params[i].mnemo);
    }
    return pam;
}

static void free_groups(group_t *groups, int n)
{
    for (int i = 0; i < n; i++)
        free(groups[i].addresses);
    free(groups);
}

void engine_destroy(pam_t *pam)
{
    if (!pam)
        return;
    for (int i = 0; i < pam->count; i++) {
        for (int j = 0; j < pam->params[i].nvalues; j++)
            free(pam->params[i].labels[j]);
        free(pam->params[i].labels);
        free(pam->params[i].codes);
        free(pam->params[i].codes16);
        free(pam->params[i].codes32);
    }
    free_groups(pam->families, pam->nfamilies);
    free_groups(pam->functions, pam->nfunctions);
    free_groups(pam->blocks, pam->nblocks);
    free(pam->params);
    free(pam->all_mnemos);
    free(pam);
}

param_t *engine_find(pam_t *pam, const char *mnemo)
{
    for (int i = 0; pam && mnemo && i < pam->count; i++)
        if (strcmp(pam->params[i].mnemo, mnemo) == 0)
            return &pam->params[i];
    return NULL;
}

param_t *engine_at(pam_t *pam, unsigned short address)
{
    for (int i = 0; pam && i < pam->count; i++)
        if (pam->params[i].address == address)
            return &pam->params[i];
    return NULL;
}

static int is_code(const param_t *p, long value)
{
    for (int i = 0; i < p->nvalues; i++)
        if (p->codes[i] == value)
            return 1;
    return 0;
}

int engine_accepts(const param_t *p, long value)
{
    if (p->type == T_LIST || p->type == T_MULTLIST)
        return is_code(p, value);
    return (value >= p->min && value <= p->max) || (p->type == T_MIXED && is_code(p, value));
}

static void note_modified(pam_t *pam, const char *mnemo)
{
    size_t used = strlen(pam->modified);
    char entry[20];
    snprintf(entry, sizeof entry, "|%s|", mnemo);
    /* A parameter is listed once, however often it was written. */
    if (used + strlen(entry) >= sizeof pam->modified)
        return;
    char listed[sizeof pam->modified + 2];
    snprintf(listed, sizeof listed, "|%s|", pam->modified);
    if (strstr(listed, entry))
        return;
    if (used) strcat(pam->modified, "|");
    strcat(pam->modified, mnemo);
}

/* A value out of the parameter's range or list is refused. While consistency is enabled the
 * modified list tells of this write alone; while it is disabled it gathers every write since. */
int engine_write(pam_t *pam, param_t *p, long value)
{
    if (!pam || !p || !pam->loaded || !engine_accepts(p, value))
        return 0;
    if (pam->consistency)
        pam->modified[0] = '\0';
    if (p->value != value) {
        p->value = value;
        note_modified(pam, p->mnemo);
    }
    return 1;
}

int engine_factory_settings(pam_t *pam)
{
    if (!pam || !pam->loaded)
        return 0;
    pam->modified[0] = '\0';
    for (int i = 0; i < pam->count; i++) {
        if (pam->params[i].value != pam->params[i].def) {
            pam->params[i].value = pam->params[i].def;
            note_modified(pam, pam->params[i].mnemo);
        }
    }
    return 1;
}

/* Both libraries' calls: while consistency is disabled, the modified list gathers every write. */
static int set_consistency(pam_t *pam, int enabled)
{
    if (!pam || !pam->loaded)
        return 0;
    if (!enabled && pam->consistency)
        pam->modified[0] = '\0';
    pam->consistency = enabled;
    return 1;
}

EXPORT int disable_consistency(void *pam) { return set_consistency((pam_t *)pam, 0); }

EXPORT int enable_consistency(void *pam) { return set_consistency((pam_t *)pam, 1); }

const char *engine_label(const param_t *p, long code)
{
    for (int i = 0; p && i < p->nvalues; i++)
        if (p->codes[i] == code)
            return p->labels[i];
    return NULL;
}

/* The ATV71 dictionary, one group a line: "family ID MNEMONIC...", "function ID NAME MNEMONIC..."
 * or "block ID MNEMONIC..." (a block's parameters stand at consecutive addresses). A mnemonic that
 * the description does not hold refuses the whole text. */
int engine_load_dictionary(pam_t *pam, const char *text, int size)
{
    char *copy, *line, *save = NULL;
    int ok = 1;
    if (!pam || !text || size < 0)
        return 0;
    copy = strndup(text, (size_t)size);
    for (line = strtok_r(copy, "\r\n", &save); line && ok; line = strtok_r(NULL, "\r\n", &save)) {
        char *word_save = NULL, *kind = strtok_r(line, " \t", &word_save), *word;
        group_t group = { 0 };
        int is_function, kind_index;
        if (!kind || (strcmp(kind, "family") && strcmp(kind, "function") && strcmp(kind, "block")))
            continue;
        is_function = strcmp(kind, "function") == 0;
        kind_index = is_function ? 1 : strcmp(kind, "block") == 0 ? 2 : 0;
        if (!(word = strtok_r(NULL, " \t", &word_save)))
            continue;
        group.id = atoi(word);
        if (is_function && (word = strtok_r(NULL, " \t", &word_save)))
            snprintf(group.name, sizeof group.name, "%s", word);
        while ((word = strtok_r(NULL, " \t", &word_save)) != NULL) {
            param_t *p = engine_find(pam, word);
            if (!p) {
                ok = 0;
                break;
            }
            group.addresses = realloc(group.addresses, (group.n + 1) * sizeof(unsigned short));
            group.addresses[group.n++] = p->address;
        }
        group_t **groups = kind_index == 1 ? &pam->functions : kind_index == 2 ? &pam->blocks : &pam->families;
        int *n = kind_index == 1 ? &pam->nfunctions : kind_index == 2 ? &pam->nblocks : &pam->nfamilies;
        *groups = realloc(*groups, (*n + 1) * sizeof(group_t));
        (*groups)[(*n)++] = group;
    }
    free(copy);
    pam->loaded = ok;
    return ok;
}
