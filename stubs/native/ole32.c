/*
 * Stand-in for the Windows host's ole32.dll, so that the COM listing runs under Mono on Linux.
 * GetRunningObjectTable and CreateBindCtx hand out COM objects (vtables) whose called methods
 * work: the table's EnumRunning and GetObject, the enumerator's Next, Skip, Reset and Clone, and
 * the moniker's GetDisplayName. The table's entries are the display names read, one a line, from
 * the file named by the environment variable ROT_ENTRIES; with no variable or no file the table
 * is empty. GetObject gives a plain IUnknown object for an entry.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
#define S_OK 0
#define S_FALSE 1
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)

typedef struct
{
    uint32_t Data1;
    uint16_t Data2, Data3;
    uint8_t Data4[8];
} GUID;

/* the display names, shared by the table and every object handed out from it */
typedef struct
{
    int refs;
    int count;
    char **names;
} Entries;

typedef struct
{
    void **vtbl;
    int refs;
    const uint32_t *iids; /* Data1 of the OLE interfaces it answers to beside IUnknown, 0-terminated */
    Entries *entries;
    int index;            /* the moniker's or object's entry, the enumerator's position */
} Object;

/* every interface here is {xxxxxxxx-0000-0000-C000-000000000046} */
static const uint8_t OLE_IID_TAIL[8] = { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };
static const uint32_t IIDS_UNKNOWN[] = { 0 };
static const uint32_t IIDS_ROT[] = { 0x10, 0 };
static const uint32_t IIDS_ENUM[] = { 0x102, 0 };
static const uint32_t IIDS_MONIKER[] = { 0x0F, 0x109, 0x10C, 0 };
static const uint32_t IIDS_BINDCTX[] = { 0x0E, 0 };

static void Entries_Release(Entries *entries)
{
    int i;
    if (entries == NULL || --entries->refs > 0)
        return;
    for (i = 0; i < entries->count; i++)
        free(entries->names[i]);
    free(entries->names);
    free(entries);
}

static Entries *Entries_Read(void)
{
    Entries *entries = calloc(1, sizeof(Entries));
    const char *path = getenv("ROT_ENTRIES");
    FILE *file = (path != NULL) ? fopen(path, "r") : NULL;
    char line[1024];

    entries->refs = 1;
    while (file != NULL && fgets(line, sizeof(line), file) != NULL)
    {
        line[strcspn(line, "\r\n")] = '\0';
        if (line[0] == '\0')
            continue;
        entries->names = realloc(entries->names, (entries->count + 1) * sizeof(char *));
        entries->names[entries->count++] = strdup(line);
    }
    if (file != NULL)
        fclose(file);
    return entries;
}

static Object *Object_New(void **vtbl, const uint32_t *iids, Entries *entries, int index)
{
    Object *object = calloc(1, sizeof(Object));
    object->vtbl = vtbl;
    object->refs = 1;
    object->iids = iids;
    object->entries = entries;
    object->index = index;
    if (entries != NULL)
        entries->refs++;
    return object;
}

static HRESULT QueryInterface(Object *self, const GUID *riid, void **ppv)
{
    const uint32_t *iid;
    if (ppv == NULL)
        return E_POINTER;
    *ppv = NULL;
    if (riid->Data2 != 0 || riid->Data3 != 0 || memcmp(riid->Data4, OLE_IID_TAIL, 8) != 0)
        return E_NOINTERFACE;
    for (iid = self->iids; riid->Data1 != 0 && *iid != riid->Data1; iid++)
    {
        if (*iid == 0)
            return E_NOINTERFACE;
    }
    self->refs++;
    *ppv = self;
    return S_OK;
}

static uint32_t AddRef(Object *self)
{
    return ++self->refs;
}

static uint32_t Release(Object *self)
{
    int refs = --self->refs;
    if (refs == 0)
    {
        Entries_Release(self->entries);
        free(self);
    }
    return refs;
}

static HRESULT NotImplemented(Object *self)
{
    return E_NOTIMPL;
}

/* IEnumMoniker */
static void *EnumVtbl[7];
static void *MonikerVtbl[23];

static HRESULT Enum_Next(Object *self, uint32_t celt, Object **rgelt, uint32_t *pceltFetched)
{
    uint32_t fetched = 0;
    if (rgelt == NULL)
        return E_POINTER;
    while (fetched < celt && self->index < self->entries->count)
        rgelt[fetched++] = Object_New(MonikerVtbl, IIDS_MONIKER, self->entries, self->index++);
    if (pceltFetched != NULL)
        *pceltFetched = fetched;
    return (fetched == celt) ? S_OK : S_FALSE;
}

static HRESULT Enum_Skip(Object *self, uint32_t celt)
{
    int left = self->entries->count - self->index;
    self->index += ((int)celt < left) ? (int)celt : left;
    return ((int)celt <= left) ? S_OK : S_FALSE;
}

static HRESULT Enum_Reset(Object *self)
{
    self->index = 0;
    return S_OK;
}

static HRESULT Enum_Clone(Object *self, Object **ppenum)
{
    if (ppenum == NULL)
        return E_POINTER;
    *ppenum = Object_New(EnumVtbl, IIDS_ENUM, self->entries, self->index);
    return S_OK;
}

static void *EnumVtbl[7] = { QueryInterface, AddRef, Release, Enum_Next, Enum_Skip, Enum_Reset, Enum_Clone };

/* IMoniker: GetDisplayName gives the entry's name as a UTF-16 string that the caller frees */
static HRESULT Moniker_GetDisplayName(Object *self, void *pbc, void *pmkToLeft, uint16_t **ppszDisplayName)
{
    char *in = self->entries->names[self->index], *out;
    size_t inLeft = strlen(in), outLeft = (inLeft + 1) * 4;
    uint16_t *displayName;
    iconv_t cd;

    if (ppszDisplayName == NULL)
        return E_POINTER;
    cd = iconv_open("UTF-16LE", "UTF-8");
    displayName = calloc(1, outLeft + 2);
    out = (char *)displayName;
    iconv(cd, &in, &inLeft, &out, &outLeft);
    iconv_close(cd);
    *ppszDisplayName = displayName;
    return S_OK;
}

/* IRunningObjectTable */
static void *UnknownVtbl[3] = { QueryInterface, AddRef, Release };

static HRESULT Rot_GetObject(Object *self, Object *pmkObjectName, Object **ppunkObject)
{
    if (pmkObjectName == NULL || ppunkObject == NULL)
        return E_POINTER;
    *ppunkObject = Object_New(UnknownVtbl, IIDS_UNKNOWN, NULL, pmkObjectName->index);
    return S_OK;
}

static HRESULT Rot_EnumRunning(Object *self, Object **ppenumMoniker)
{
    if (ppenumMoniker == NULL)
        return E_POINTER;
    *ppenumMoniker = Object_New(EnumVtbl, IIDS_ENUM, self->entries, 0);
    return S_OK;
}

static void *RotVtbl[10] = { QueryInterface, AddRef, Release, NotImplemented, NotImplemented, NotImplemented,
                             Rot_GetObject, NotImplemented, NotImplemented, Rot_EnumRunning };
static void *BindCtxVtbl[13];

static void FillVtbl(void **vtbl, int count)
{
    int i;
    vtbl[0] = QueryInterface;
    vtbl[1] = AddRef;
    vtbl[2] = Release;
    for (i = 3; i < count; i++)
        vtbl[i] = NotImplemented;
}

HRESULT GetRunningObjectTable(uint32_t reserved, Object **pprot)
{
    Entries *entries;
    if (pprot == NULL)
        return E_POINTER;
    if (MonikerVtbl[0] == NULL)
    {
        FillVtbl(MonikerVtbl, 23);
        MonikerVtbl[20] = Moniker_GetDisplayName;
    }
    entries = Entries_Read();
    *pprot = Object_New(RotVtbl, IIDS_ROT, entries, 0);
    Entries_Release(entries);
    return S_OK;
}

HRESULT CreateBindCtx(uint32_t reserved, Object **ppbc)
{
    if (ppbc == NULL)
        return E_POINTER;
    if (BindCtxVtbl[0] == NULL)
        FillVtbl(BindCtxVtbl, 13);
    *ppbc = Object_New(BindCtxVtbl, IIDS_BINDCTX, NULL, 0);
    return S_OK;
}
