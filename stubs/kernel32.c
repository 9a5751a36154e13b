/* Stand-in for kernel32.dll's resource calls on Linux (built as libkernel32.so), as AppODMSPatch
 * makes them: LoadLibraryEx reads a PE file as data, FindResource looks a type and a name up in its
 * resource directory (.rsrc), LoadResource and LockResource give the resource's bytes, FreeResource
 * and FreeLibrary let them go. A type or name is "#<number>" or a name, compared without case. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    unsigned char *data;
    size_t size;
    uint32_t rsrc; /* file offset of the resource directory */
} module;

static uint32_t u32(const module *m, size_t off)
{
    const unsigned char *p = m->data + off;
    return off + 4 > m->size ? 0 : p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24;
}

static uint16_t u16(const module *m, size_t off)
{
    return off + 2 > m->size ? 0 : (uint16_t)(m->data[off] | m->data[off + 1] << 8);
}

/* The file offset of a relative virtual address, through the section table; 0 when none holds it. */
static uint32_t rva_to_offset(const module *m, uint32_t rva)
{
    uint32_t pe = u32(m, 0x3c);
    uint16_t sections = u16(m, pe + 6);
    size_t table = pe + 24 + u16(m, pe + 20);
    for (uint16_t i = 0; i < sections; i++) {
        size_t s = table + 40u * i;
        uint32_t va = u32(m, s + 12), raw_size = u32(m, s + 16), raw = u32(m, s + 20);
        uint32_t size = u32(m, s + 8) > raw_size ? u32(m, s + 8) : raw_size;
        if (rva >= va && rva < va + size)
            return raw + (rva - va);
    }
    return 0;
}

void *LoadLibraryEx(const char *file, void *reserved, int flags)
{
    module *m = calloc(1, sizeof *m);
    FILE *f = fopen(file, "rb");
    long size;
    (void)reserved;
    (void)flags;
    if (m == NULL || f == NULL || fseek(f, 0, SEEK_END) != 0 || (size = ftell(f)) <= 0x40)
        goto fail;
    rewind(f);
    if ((m->data = malloc((size_t)size)) == NULL || fread(m->data, 1, (size_t)size, f) != (size_t)size)
        goto fail;
    m->size = (size_t)size;
    uint32_t pe = u32(m, 0x3c), opt = pe + 24;
    if (memcmp(m->data, "MZ", 2) != 0 || u32(m, pe) != 0x4550)
        goto fail;
    /* the resource table is data directory 2; they start at 96 (PE32) or 112 (PE32+) */
    size_t dirs = opt + (u16(m, opt) == 0x20b ? 112 : 96);
    m->rsrc = rva_to_offset(m, u32(m, dirs + 2 * 8));
    fclose(f);
    return m;
fail:
    if (f != NULL)
        fclose(f);
    if (m != NULL)
        free(m->data);
    free(m);
    return NULL;
}

/* Whether the directory entry's name (an id, or a counted UTF-16 string) is the one asked for. */
static int entry_is(const module *m, uint32_t name, const char *wanted)
{
    if (wanted[0] == '#')
        return !(name & 0x80000000u) && name == (uint32_t)strtoul(wanted + 1, NULL, 10);
    if (!(name & 0x80000000u))
        return 0;
    size_t s = m->rsrc + (name & 0x7fffffffu);
    uint16_t length = u16(m, s);
    if (length != strlen(wanted))
        return 0;
    for (uint16_t i = 0; i < length; i++)
        if (toupper(u16(m, s + 2 + 2u * i)) != toupper((unsigned char)wanted[i]))
            return 0;
    return 1;
}

/* The offset of the entry of a directory whose name is wanted (NULL: its first entry), or 0. */
static uint32_t find_entry(const module *m, uint32_t dir, const char *wanted)
{
    uint32_t count = u16(m, dir + 12) + u16(m, dir + 14);
    for (uint32_t i = 0; i < count; i++) {
        uint32_t entry = dir + 16 + 8 * i;
        if (wanted == NULL || entry_is(m, u32(m, entry), wanted))
            return entry;
    }
    return 0;
}

/* Type, then name, then the first language: the handle is the offset of the resource's data entry. */
void *FindResource(void *hmodule, const char *name, const char *type)
{
    const module *m = hmodule;
    const char *path[] = {type, name, NULL};
    uint32_t dir = m == NULL || name == NULL || type == NULL ? 0 : m->rsrc;
    for (int level = 0; dir != 0 && level < 3; level++) {
        uint32_t entry = find_entry(m, dir, path[level]);
        uint32_t target = entry == 0 ? 0 : u32(m, entry + 4);
        if (entry == 0 || (level < 2) != ((target & 0x80000000u) != 0))
            return NULL;
        dir = m->rsrc + (target & 0x7fffffffu);
    }
    return dir == 0 ? NULL : (void *)(uintptr_t)dir;
}

void *LoadResource(void *hmodule, void *hresinfo)
{
    const module *m = hmodule;
    uint32_t entry = (uint32_t)(uintptr_t)hresinfo;
    if (m == NULL || entry == 0)
        return NULL;
    uint32_t off = rva_to_offset(m, u32(m, entry)), size = u32(m, entry + 4);
    return off == 0 || off + size > m->size ? NULL : m->data + off;
}

void *LockResource(void *hresdata)
{
    return hresdata;
}

int FreeResource(void *hresdata)
{
    (void)hresdata;
    return 0;
}

int FreeLibrary(void *hmodule)
{
    module *m = hmodule;
    if (m == NULL)
        return 0;
    free(m->data);
    free(m);
    return 1;
}
