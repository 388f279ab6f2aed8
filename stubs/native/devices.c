/*
 * Stand-in for the Windows device API, the driver and the hardware of the simulated devices:
 * setupapi (enumeration), kernel32 (CreateFile, DeviceIoControl, ReadFile, WriteFile,
 * CloseHandle on device links) and hid.dll (attributes, report descriptors, input reports,
 * feature reports). It is built into libwinstub.so and reached through Zalvazo.Devices.dll.config.
 *
 * A device is a file "<name>.dev" in the devices folder: $ZALVAZO_DEVICES, else the folder
 * "devices" beside this library (out/devices). Adding the file plugs the device in, removing it
 * unplugs it. The file holds "key=value" lines:
 *   vid, pid          hex ids; the link is \\?\USB#VID_vvvv&PID_pppp#<NAME>#{interface guid}
 *   interfaces        the interface class guids the device exposes, e.g. {4d1e55b2-...}
 *   name              product string
 *   alias, balias, driver, profile, cplmode, battery      the Toronto driver's values
 *   dpiN.x, dpiN.y, dpimode, precision.x, precision.y    the mouse's DPI values (N = mode 1-4)
 *   default.<key>     factory value of <key> (Reset); commit copies <key> to saved.<key>
 *   buttons           number of buttons; button N has usage firstbutton + N - 1 on page buttonpage
 *   buttonpage, firstbutton   hex, 9 and 1 unless given
 *   values            the axes: usage:min:max ... (usage page 1, usage in hex, e.g. 30:0:255)
 *   button.N, value.UU    the current input state, read by ReadFile as HID input reports
 *   feature.RR        the last feature report RR sent (hex bytes), e.g. a BIP's lens colours
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_FUNCTION 1
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_OPERATION_ABORTED 995
#define ERROR_DEVICE_NOT_CONNECTED 1167
#define HIDP_STATUS_SUCCESS 0x00110000
#define HIDP_STATUS_USAGE_NOT_FOUND ((int)0xC0110004)
#define HIDP_STATUS_BUFFER_TOO_SMALL ((int)0xC0110007)
#define MAXVALUES 32

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;

/* ---- the device files ---- */

typedef struct { char key[64]; char val[512]; } entry; /* key "" keeps a comment line as is */
typedef struct { int n; entry e[160]; } devfile;

static void devdir(char *out, size_t size)
{
	const char *env = getenv("ZALVAZO_DEVICES");
	Dl_info info;
	if (env && *env) {
		snprintf(out, size, "%s", env);
	} else if (dladdr((void *)devdir, &info) && info.dli_fname && strrchr(info.dli_fname, '/')) {
		snprintf(out, size, "%.*s/devices", (int)(strrchr(info.dli_fname, '/') - info.dli_fname), info.dli_fname);
	} else {
		snprintf(out, size, "devices");
	}
}

static int load(const char *path, devfile *d)
{
	char line[600];
	FILE *f = fopen(path, "r");
	d->n = 0;
	if (!f)
		return 0;
	while (fgets(line, sizeof line, f) && d->n < 160) {
		entry *e = &d->e[d->n++];
		char *eq = strchr(line, '=');
		line[strcspn(line, "\r\n")] = 0;
		if (line[0] == '#' || !eq) {
			e->key[0] = 0;
			snprintf(e->val, sizeof e->val, "%s", line);
		} else {
			*eq = 0;
			snprintf(e->key, sizeof e->key, "%s", line);
			snprintf(e->val, sizeof e->val, "%s", eq + 1);
		}
	}
	fclose(f);
	return 1;
}

static void save(const char *path, devfile *d)
{
	char tmp[4200];
	const char *slash = strrchr(path, '/');
	FILE *f;
	int i;
	snprintf(tmp, sizeof tmp, "%.*s/.%s.tmp", (int)(slash - path), path, slash + 1);
	if (!(f = fopen(tmp, "w")))
		return;
	for (i = 0; i < d->n; i++) {
		if (d->e[i].key[0])
			fprintf(f, "%s=%s\n", d->e[i].key, d->e[i].val);
		else
			fprintf(f, "%s\n", d->e[i].val);
	}
	fclose(f);
	rename(tmp, path);
}

static const char *get(devfile *d, const char *key)
{
	int i;
	for (i = 0; i < d->n; i++)
		if (d->e[i].key[0] && strcasecmp(d->e[i].key, key) == 0)
			return d->e[i].val;
	return NULL;
}

static void set(devfile *d, const char *key, const char *val)
{
	int i;
	for (i = 0; i < d->n; i++)
		if (d->e[i].key[0] && strcasecmp(d->e[i].key, key) == 0)
			break;
	if (i == d->n) {
		if (d->n == 160)
			return;
		d->n++;
		snprintf(d->e[i].key, sizeof d->e[i].key, "%s", key);
	}
	snprintf(d->e[i].val, sizeof d->e[i].val, "%s", val);
}

static int isdevice(const char *name)
{
	size_t len = strlen(name);
	return name[0] != '.' && len > 4 && strcasecmp(name + len - 4, ".dev") == 0;
}

/* Finds the file of a device instance name (the file name without ".dev", any case). */
static int findfile(const char *instance, char *path, size_t size)
{
	char dir[4096];
	struct dirent *de;
	DIR *d;
	int found = 0;
	devdir(dir, sizeof dir);
	if (!(d = opendir(dir)))
		return 0;
	while (!found && (de = readdir(d))) {
		if (isdevice(de->d_name) && strlen(de->d_name) - 4 == strlen(instance) &&
			strncasecmp(de->d_name, instance, strlen(instance)) == 0) {
			snprintf(path, size, "%s/%s", dir, de->d_name);
			found = 1;
		}
	}
	closedir(d);
	return found;
}

static void guidtext(const GUID *g, char *out)
{
	sprintf(out, "%08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x", g->d1, g->d2, g->d3,
			g->d4[0], g->d4[1], g->d4[2], g->d4[3], g->d4[4], g->d4[5], g->d4[6], g->d4[7]);
}

static int parseguid(const char *s, GUID *g)
{
	unsigned int d[11];
	if (s && *s == '{')
		s++;
	if (!s || sscanf(s, "%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x", &d[0], &d[1], &d[2], &d[3], &d[4],
					 &d[5], &d[6], &d[7], &d[8], &d[9], &d[10]) != 11)
		return 0;
	g->d1 = d[0];
	g->d2 = (uint16_t)d[1];
	g->d3 = (uint16_t)d[2];
	for (int i = 0; i < 8; i++)
		g->d4[i] = (uint8_t)d[3 + i];
	return 1;
}

static int towide(const char *s, uint16_t *out, size_t chars)
{
	size_t i, len = strlen(s);
	if (len + 1 > chars)
		return 0;
	for (i = 0; i <= len; i++)
		out[i] = (unsigned char)s[i];
	return 1;
}

static void fromwide(const uint16_t *s, char *out, size_t size, size_t maxchars)
{
	size_t i;
	for (i = 0; i + 1 < size && i < maxchars && s[i]; i++)
		out[i] = (char)s[i];
	out[i] = 0;
}

/* ---- setupapi: the device list of one interface class ---- */

typedef struct { GUID guid; int n; char instance[64][300]; } devset;

static int byname(const void *a, const void *b)
{
	return strcmp((const char *)a, (const char *)b);
}

void *SetupDiGetClassDevsW(const GUID *guid, void *enumerator, void *hwnd, int flags)
{
	char dir[4096], path[4400], text[40];
	struct dirent *de;
	devset *set = calloc(1, sizeof(devset));
	devfile *d = malloc(sizeof(devfile));
	DIR *dp;
	set->guid = *guid;
	guidtext(guid, text);
	devdir(dir, sizeof dir);
	pthread_mutex_lock(&g_lock);
	if ((dp = opendir(dir))) {
		while (set->n < 64 && (de = readdir(dp))) {
			const char *ifs;
			if (!isdevice(de->d_name))
				continue;
			snprintf(path, sizeof path, "%s/%s", dir, de->d_name);
			if (!load(path, d) || !(ifs = get(d, "interfaces")) || !strcasestr(ifs, text))
				continue;
			snprintf(set->instance[set->n++], 300, "USB\\VID_%04lX&PID_%04lX\\%.*s",
					 strtoul(get(d, "vid") ? get(d, "vid") : "0", NULL, 16),
					 strtoul(get(d, "pid") ? get(d, "pid") : "0", NULL, 16),
					 (int)strlen(de->d_name) - 4, de->d_name);
		}
		closedir(dp);
	}
	pthread_mutex_unlock(&g_lock);
	free(d);
	qsort(set->instance, set->n, 300, byname);
	return set;
}

typedef struct { uint32_t cbSize; GUID guid; uint32_t flags; uintptr_t reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { uint32_t cbSize; GUID guid; uint32_t devinst; uintptr_t reserved; } SP_DEVINFO_DATA;

int SetupDiEnumDeviceInterfaces(devset *set, void *devinfo, const GUID *guid, uint32_t index,
								SP_DEVICE_INTERFACE_DATA *data)
{
	if (index >= (uint32_t)set->n) {
		errno = ERROR_NO_MORE_ITEMS;
		return 0;
	}
	data->guid = set->guid;
	data->flags = 1;
	data->reserved = index + 1;
	return 1;
}

int SetupDiGetDeviceInterfaceDetailW(devset *set, SP_DEVICE_INTERFACE_DATA *data, void *detail,
									 uint32_t size, uint32_t *required, SP_DEVINFO_DATA *devinfo)
{
	char path[400], text[40];
	int i, index = (int)data->reserved - 1;
	if (devinfo) {
		devinfo->guid = set->guid;
		devinfo->devinst = index;
		devinfo->reserved = index + 1;
	}
	guidtext(&set->guid, text);
	snprintf(path, sizeof path, "\\\\?\\%s#{%s}", set->instance[index], text);
	for (i = 4; path[i]; i++)
		if (path[i] == '\\')
			path[i] = '#';
	if (required)
		*required = 4 + 2 * (strlen(path) + 1);
	if (!detail || size < 4 + 2 * (strlen(path) + 1)) {
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	*(uint32_t *)detail = 8;
	towide(path, (uint16_t *)((char *)detail + 4), strlen(path) + 1);
	return 1;
}

int SetupDiGetDeviceInstanceIdW(devset *set, SP_DEVINFO_DATA *devinfo, uint16_t *out, uint32_t size,
								uint32_t *required)
{
	const char *id = set->instance[devinfo->reserved - 1];
	if (required)
		*required = strlen(id) + 1;
	if (!towide(id, out, size)) {
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	return 1;
}

int SetupDiDestroyDeviceInfoList(devset *set)
{
	free(set);
	return 1;
}

/* ---- kernel32: handles on device links ---- */

typedef struct { int used, closed, busy, haslast, lastlen; char path[4400]; unsigned char last[512]; } handle;
static handle g_handles[256];
#define HANDLEBASE 0x100

static handle *slot(void *h)
{
	intptr_t i = (intptr_t)h - HANDLEBASE;
	return (i >= 0 && i < 256 && g_handles[i].used && !g_handles[i].closed) ? &g_handles[i] : NULL;
}

void *CreateFileW(const uint16_t *name, int access, int share, void *security, int disposition,
				  int flags, void *templ)
{
	char link[600], instance[300], path[4400];
	char *seg[4] = { 0 }, *p;
	int i, n = 0;
	fromwide(name, link, sizeof link, 599);
	if (strncmp(link, "\\\\?\\", 4) != 0 && strncmp(link, "\\\\.\\", 4) != 0) {
		errno = ERROR_FILE_NOT_FOUND;
		return (void *)-1;
	}
	for (p = strtok(link + 4, "#"); p && n < 4; p = strtok(NULL, "#"))
		seg[n++] = p;
	if (n < 3) {
		errno = ERROR_FILE_NOT_FOUND;
		return (void *)-1;
	}
	snprintf(instance, sizeof instance, "%s", seg[2]);
	pthread_mutex_lock(&g_lock);
	if (!findfile(instance, path, sizeof path)) {
		pthread_mutex_unlock(&g_lock);
		errno = ERROR_FILE_NOT_FOUND;
		return (void *)-1;
	}
	for (i = 0; i < 256 && g_handles[i].used; i++)
		;
	if (i == 256) {
		pthread_mutex_unlock(&g_lock);
		errno = ERROR_FILE_NOT_FOUND;
		return (void *)-1;
	}
	memset(&g_handles[i], 0, sizeof(handle));
	g_handles[i].used = 1;
	snprintf(g_handles[i].path, sizeof g_handles[i].path, "%s", path);
	pthread_mutex_unlock(&g_lock);
	return (void *)(intptr_t)(HANDLEBASE + i);
}

int CloseHandle(void *h)
{
	handle *s;
	pthread_mutex_lock(&g_lock);
	if ((s = slot(h))) {
		/* A ReadFile waiting on this handle returns and frees the slot itself. */
		if (s->busy)
			s->closed = 1;
		else
			s->used = 0;
	}
	pthread_mutex_unlock(&g_lock);
	return s != NULL;
}

/* Opens the file of a handle; fails when the device was unplugged. Called with g_lock held. */
static devfile *open_device(void *h, handle **out)
{
	handle *s = slot(h);
	devfile *d = malloc(sizeof(devfile));
	if (!s || !load(s->path, d)) {
		free(d);
		errno = ERROR_DEVICE_NOT_CONNECTED;
		return NULL;
	}
	if (out)
		*out = s;
	return d;
}

static int copyout(const void *data, int len, void *out, int outsize, uint32_t *returned)
{
	if (outsize < len) {
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}
	memcpy(out, data, len);
	if (returned)
		*returned = len;
	return 1;
}

/* The Toronto driver's requests (TorontoDevice) and the mouse's vendor requests (DpiDevice). */
static int request(devfile *d, int *dirty, uint32_t code, unsigned char *in, int insize,
				   unsigned char *out, int outsize, uint32_t *returned)
{
	int fn = (code >> 2) & 0xFFF, i;
	char key[80], text[600];
	const char *v;
	GUID g;
	if ((code >> 16) == 111) {
		switch (fn) {
		case 11: /* product string */
		case 14: /* active profile */
			if (!(v = get(d, fn == 11 ? "name" : "profile")))
				break;
			memset(out, 0, outsize);
			if (!towide(v, (uint16_t *)out, outsize / 2)) {
				errno = ERROR_INSUFFICIENT_BUFFER;
				return 0;
			}
			*returned = outsize;
			return 1;
		case 12: /* alias */
		case 13: /* balias */
			if (!parseguid(get(d, fn == 12 ? "alias" : "balias"), &g))
				break;
			return copyout(&g, 16, out, outsize, returned);
		case 15: /* set the profile */
			fromwide((uint16_t *)in, text, sizeof text, insize / 2);
			set(d, "profile", text);
			*dirty = 1;
			return 1;
		case 16: /* clear the profile */
			set(d, "profile", "");
			*dirty = 1;
			return 1;
		case 17: { /* driver version */
			uint32_t ver[4] = { 0 };
			if (!(v = get(d, "driver")) || sscanf(v, "%u.%u.%u.%u", &ver[0], &ver[1], &ver[2], &ver[3]) < 1)
				break;
			return copyout(ver, 16, out, outsize, returned);
		}
		case 18: /* control panel mode on, off */
		case 19:
			if (!get(d, "alias"))
				break;
			set(d, "cplmode", fn == 18 ? "1" : "0");
			*dirty = 1;
			return 1;
		case 0xBA: { /* battery level */
			int32_t level;
			if (!(v = get(d, "battery")))
				break;
			level = atoi(v);
			return copyout(&level, 4, out, outsize, returned);
		}
		}
	} else if ((code & ~1u) == 0x222BC4 && insize >= 4) {
		int index = in[0] | in[1] << 8, value = in[2] | in[3] << 8;
		static const char *keys[] = { NULL, "dpi%d.x", "dpi%d.y", "dpimode", "precision.x", "precision.y" };
		if (index >= 1 && index <= 5 && outsize >= 2) {
			snprintf(key, sizeof key, keys[index], value);
			if (code & 1) {
				snprintf(text, sizeof text, "%d", out[0] | out[1] << 8);
				set(d, key, text);
				*dirty = 1;
				return 1;
			}
			if (!(v = get(d, key))) {
				errno = ERROR_INVALID_FUNCTION;
				return 0;
			}
			out[0] = atoi(v) & 0xFF;
			out[1] = (atoi(v) >> 8) & 0xFF;
			*returned = 2;
			return 1;
		}
		if ((index == 6 || index == 7) && (code & 1)) { /* commit, reset */
			for (i = 0; i < d->n; i++) {
				if (strncasecmp(d->e[i].key, "default.", 8) != 0)
					continue;
				if (index == 7) {
					set(d, d->e[i].key + 8, d->e[i].val);
				} else if ((v = get(d, d->e[i].key + 8))) {
					snprintf(key, sizeof key, "saved.%s", d->e[i].key + 8);
					snprintf(text, sizeof text, "%s", v);
					set(d, key, text);
				}
			}
			*dirty = 1;
			return 1;
		}
	}
	errno = ERROR_INVALID_FUNCTION;
	return 0;
}

int DeviceIoControl(void *h, uint32_t code, unsigned char *in, int insize, unsigned char *out,
					int outsize, uint32_t *returned, void *overlapped)
{
	handle *s;
	devfile *d;
	int ok = 0, dirty = 0;
	uint32_t dummy;
	pthread_mutex_lock(&g_lock);
	if ((d = open_device(h, &s))) {
		ok = request(d, &dirty, code, in, insize, out, outsize, returned ? returned : &dummy);
		if (dirty)
			save(s->path, d);
		free(d);
	}
	pthread_mutex_unlock(&g_lock);
	return ok;
}

/* ---- the HID side: report descriptor, input reports ---- */

typedef struct { int nbuttons, nvalues, reportlen; uint16_t page, first, usage[MAXVALUES]; int32_t min[MAXVALUES], max[MAXVALUES]; } preparsed;

static void describe(devfile *d, preparsed *p)
{
	const char *v = get(d, "values");
	char *tok, buf[512];
	memset(p, 0, sizeof *p);
	p->nbuttons = get(d, "buttons") ? atoi(get(d, "buttons")) : 0;
	p->page = strtoul(get(d, "buttonpage") ? get(d, "buttonpage") : "9", NULL, 16);
	p->first = strtoul(get(d, "firstbutton") ? get(d, "firstbutton") : "1", NULL, 16);
	snprintf(buf, sizeof buf, "%s", v ? v : "");
	for (tok = strtok(buf, " ,"); tok && p->nvalues < MAXVALUES; tok = strtok(NULL, " ,")) {
		unsigned int usage;
		int min = 0, max = 0;
		if (sscanf(tok, "%x:%d:%d", &usage, &min, &max) >= 1) {
			p->usage[p->nvalues] = usage;
			p->min[p->nvalues] = min;
			p->max[p->nvalues++] = max;
		}
	}
	p->reportlen = 1 + (p->nbuttons + 7) / 8 + 4 * p->nvalues;
}

/* Report: id 0, one bit per button, then each value as a 32-bit integer. */
static int report(devfile *d, unsigned char *r)
{
	preparsed p;
	char key[40];
	int i;
	describe(d, &p);
	memset(r, 0, p.reportlen);
	for (i = 0; i < p.nbuttons; i++) {
		snprintf(key, sizeof key, "button.%d", i + 1);
		if (get(d, key) && atoi(get(d, key)))
			r[1 + i / 8] |= 1 << (i % 8);
	}
	for (i = 0; i < p.nvalues; i++) {
		int32_t v;
		snprintf(key, sizeof key, "value.%x", p.usage[i]);
		v = get(d, key) ? atoi(get(d, key)) : p.min[i];
		memcpy(r + 1 + (p.nbuttons + 7) / 8 + 4 * i, &v, 4);
	}
	return p.reportlen;
}

/* Returns the device's next input report: the first read at once, later ones when the file changes. */
int ReadFile(void *h, unsigned char *buf, int size, uint32_t *read, void *overlapped)
{
	unsigned char r[512];
	handle *s;
	devfile *d;
	int len;
	while (1) {
		pthread_mutex_lock(&g_lock);
		if (!(d = open_device(h, &s))) {
			intptr_t i = (intptr_t)h - HANDLEBASE;
			if (i >= 0 && i < 256 && g_handles[i].used) {
				g_handles[i].busy = 0;
				if (g_handles[i].closed) {
					g_handles[i].used = 0;
					errno = ERROR_OPERATION_ABORTED;
				}
			}
			pthread_mutex_unlock(&g_lock);
			return 0;
		}
		s->busy = 1;
		len = report(d, r);
		free(d);
		if (!s->haslast || len != s->lastlen || memcmp(r, s->last, len) != 0) {
			s->haslast = 1;
			s->lastlen = len;
			memcpy(s->last, r, len);
			s->busy = 0;
			pthread_mutex_unlock(&g_lock);
			memcpy(buf, r, len < size ? len : size);
			if (read)
				*read = len < size ? len : size;
			return 1;
		}
		pthread_mutex_unlock(&g_lock);
		usleep(20000);
	}
}

static int storereport(void *h, const char *kind, const unsigned char *buf, int size)
{
	char key[40], text[600];
	handle *s;
	devfile *d;
	int i, n = 0;
	pthread_mutex_lock(&g_lock);
	if ((d = open_device(h, &s))) {
		snprintf(key, sizeof key, "%s.%02X", kind, buf[0]);
		text[0] = 0;
		for (i = 0; i < size && i < 190; i++)
			n += sprintf(text + n, i ? " %02X" : "%02X", buf[i]);
		set(d, key, text);
		save(s->path, d);
		free(d);
	}
	pthread_mutex_unlock(&g_lock);
	return d != NULL;
}

int WriteFile(void *h, const unsigned char *buf, int size, uint32_t *written, void *overlapped)
{
	if (written)
		*written = size;
	return storereport(h, "output", buf, size);
}

void HidD_GetHidGuid(GUID *guid)
{
	parseguid("4d1e55b2-f16f-11cf-88cb-001111000030", guid);
}

typedef struct { int32_t size; uint16_t vid, pid, version; } HIDD_ATTRIBUTES;

unsigned char HidD_GetAttributes(void *h, HIDD_ATTRIBUTES *a)
{
	devfile *d;
	pthread_mutex_lock(&g_lock);
	if ((d = open_device(h, NULL))) {
		a->vid = strtoul(get(d, "vid") ? get(d, "vid") : "0", NULL, 16);
		a->pid = strtoul(get(d, "pid") ? get(d, "pid") : "0", NULL, 16);
		a->version = 0x100;
		free(d);
	}
	pthread_mutex_unlock(&g_lock);
	return d != NULL;
}

unsigned char HidD_GetPreparsedData(void *h, preparsed **out)
{
	devfile *d;
	pthread_mutex_lock(&g_lock);
	if ((d = open_device(h, NULL))) {
		*out = malloc(sizeof(preparsed));
		describe(d, *out);
		free(d);
	}
	pthread_mutex_unlock(&g_lock);
	return d != NULL;
}

unsigned char HidD_FreePreparsedData(preparsed *p)
{
	free(p);
	return 1;
}

int HidP_GetCaps(preparsed *p, uint16_t *caps)
{
	memset(caps, 0, 64);
	caps[0] = 4;                    /* Usage: joystick */
	caps[1] = 1;                    /* UsagePage: generic desktop */
	caps[2] = p->reportlen;         /* InputReportByteLength */
	caps[4] = 16;                   /* FeatureReportByteLength */
	caps[23] = p->nbuttons ? 1 : 0; /* NumberInputButtonCaps */
	caps[24] = p->nvalues;          /* NumberInputValueCaps */
	caps[25] = p->nbuttons + p->nvalues;
	return HIDP_STATUS_SUCCESS;
}

/* HIDP_BUTTON_CAPS and HIDP_VALUE_CAPS are 72 bytes; the usage union starts at byte 56. */
int HidP_GetSpecificButtonCaps(int type, short page, short link, short usage, unsigned char *caps,
							   short *length, preparsed *p)
{
	if (type != 0 || p->nbuttons == 0) {
		*length = 0;
		return HIDP_STATUS_SUCCESS;
	}
	if (*length < 1)
		return HIDP_STATUS_BUFFER_TOO_SMALL;
	memset(caps, 0, 72);
	*(uint16_t *)caps = p->page;
	caps[12] = 1;                                   /* IsRange */
	caps[15] = 1;                                   /* IsAbsolute */
	*(uint16_t *)(caps + 56) = p->first;                    /* UsageMin */
	*(uint16_t *)(caps + 58) = p->first + p->nbuttons - 1; /* UsageMax */
	*(uint16_t *)(caps + 70) = p->nbuttons - 1;     /* DataIndexMax */
	*length = 1;
	return HIDP_STATUS_SUCCESS;
}

int HidP_GetSpecificValueCaps(int type, short page, short link, short usage, unsigned char *caps,
							  short *length, preparsed *p)
{
	int i;
	if (type != 0) {
		*length = 0;
		return HIDP_STATUS_SUCCESS;
	}
	if (*length < p->nvalues)
		return HIDP_STATUS_BUFFER_TOO_SMALL;
	for (i = 0; i < p->nvalues; i++) {
		unsigned char *c = caps + 72 * i;
		memset(c, 0, 72);
		*(uint16_t *)c = 1;
		c[15] = 1;                                  /* IsAbsolute */
		c[16] = p->usage[i] == 0x39;                /* HasNull: a hat is centred outside its range */
		*(uint16_t *)(c + 18) = 32;                 /* BitSize */
		*(uint16_t *)(c + 20) = 1;                  /* ReportCount */
		*(int32_t *)(c + 40) = p->min[i];
		*(int32_t *)(c + 44) = p->max[i];
		*(int32_t *)(c + 48) = p->min[i];
		*(int32_t *)(c + 52) = p->max[i];
		*(uint16_t *)(c + 56) = p->usage[i];        /* NotRange.Usage */
		*(uint16_t *)(c + 68) = p->nbuttons + i;    /* DataIndex */
	}
	*length = p->nvalues;
	return HIDP_STATUS_SUCCESS;
}

int HidP_MaxUsageListLength(int type, uint16_t page, preparsed *p)
{
	return (page == p->page || page == 0) ? p->nbuttons : 0;
}

int HidP_GetUsages(int type, uint16_t page, short link, uint16_t *list, int32_t *length, preparsed *p,
				   unsigned char *r, int32_t reportlen)
{
	int i, n = 0;
	for (i = 0; page == p->page && i < p->nbuttons && 1 + i / 8 < reportlen; i++) {
		if (!(r[1 + i / 8] & (1 << (i % 8))))
			continue;
		if (n == *length)
			return HIDP_STATUS_BUFFER_TOO_SMALL;
		list[n++] = p->first + i;
	}
	*length = n;
	return HIDP_STATUS_SUCCESS;
}

int HidP_GetUsageValue(int type, uint16_t page, short link, uint16_t usage, int32_t *value, preparsed *p,
					   unsigned char *r, int32_t reportlen)
{
	int i, at;
	for (i = 0; i < p->nvalues; i++) {
		at = 1 + (p->nbuttons + 7) / 8 + 4 * i;
		if (p->usage[i] == usage && at + 4 <= reportlen) {
			memcpy(value, r + at, 4);
			return HIDP_STATUS_SUCCESS;
		}
	}
	return HIDP_STATUS_USAGE_NOT_FOUND;
}

unsigned char HidD_SetFeature(void *h, const unsigned char *buf, int size)
{
	return storereport(h, "feature", buf, size);
}

unsigned char HidD_GetFeature(void *h, unsigned char *buf, int size)
{
	char key[40];
	const char *v;
	devfile *d;
	int i;
	pthread_mutex_lock(&g_lock);
	if ((d = open_device(h, NULL))) {
		snprintf(key, sizeof key, "feature.%02X", buf[0]);
		v = get(d, key);
		for (i = 1; i < size; i++)
			buf[i] = (v && strlen(v) >= 3u * i + 2) ? strtoul(v + 3 * i, NULL, 16) : 0;
		free(d);
	}
	pthread_mutex_unlock(&g_lock);
	return d != NULL;
}
