/*
 * Part of the native stand-ins (see MisazoFingerCode3.c, MisazoForeignFormat.c): hands a text
 * to the caller with the grow protocol their wrappers use: a missing or too small buffer gives
 * ERROR_TEMPLATE_SIZE and the size needed.
 */
#ifndef STUB_PUTSTRING_H
#define STUB_PUTSTRING_H
#include <string.h>

static inline int putString(const char *value, char *out, size_t *size)
{
    size_t need = strlen(value) + 1;
    if (!size) return ERROR_INVALID_PARAMETER;
    if (!out || *size < need) {
        *size = need;
        return ERROR_TEMPLATE_SIZE;
    }
    memcpy(out, value, need);
    return SUCCESS;
}

#endif
