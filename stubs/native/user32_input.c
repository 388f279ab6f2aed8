/*
 * Stand-in for the Windows keyboard and mouse input calls (user32 GetKeyNameTextW, the
 * low-level hooks SetWindowsHookEx/CallNextHookEx/UnhookWindowsHookEx, keybd_event and
 * mouse_event, kernel32 LoadLibrary) and for the TorvavoInput_* polling layer that AldeRia
 * declares. No keyboard or mouse of the desktop reaches it: input is sent to it through
 * keybd_event and mouse_event, which pass it to the installed low-level hooks as Windows does
 * and keep the key, button and wheel state that TorvavoInput_* reports.
 */
#include <stdint.h>
#include <string.h>
#include <time.h>

#define WH_KEYBOARD_LL 13
#define WH_MOUSE_LL 14
#define MAX_HOOKS 64

typedef intptr_t (*HOOKPROC)(int code, uintptr_t wparam, intptr_t lparam);

typedef struct { uint32_t vk, scan, flags, time; uintptr_t extra; } KBDLLHOOKSTRUCT;
typedef struct { int32_t x, y; uint32_t data, flags, time; uintptr_t extra; } MSLLHOOKSTRUCT;

static struct { int type; HOOKPROC proc; } hooks[MAX_HOOKS];
static uint8_t keys[256];
static uint8_t buttons[8];
static int32_t mouse_x, mouse_y, mouse_z;

static uint32_t now_ms(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (uint32_t)(ts.tv_sec * 1000 + ts.tv_nsec / 1000000);
}

/* Hook handles are the slot index plus one; the newest hook is called first. */
static intptr_t call_from(int slot, int type, int code, uintptr_t wparam, intptr_t lparam)
{
	for (int i = slot; i >= 0; i--)
		if (hooks[i].proc && hooks[i].type == type)
			return hooks[i].proc(code, wparam, lparam);
	return 0;
}

void *SetWindowsHookEx(int type, HOOKPROC proc, void *module, int thread)
{
	/* Keep the order of installation: take the slot after the highest in use. */
	int top = MAX_HOOKS - 1;
	while (top >= 0 && !hooks[top].proc)
		top--;
	if (top + 1 >= MAX_HOOKS)
		return 0;
	hooks[top + 1].type = type;
	hooks[top + 1].proc = proc;
	return (void *)(intptr_t)(top + 2);
}

int UnhookWindowsHookEx(void *hook)
{
	intptr_t slot = (intptr_t)hook - 1;
	if (slot < 0 || slot >= MAX_HOOKS || !hooks[slot].proc)
		return 0;
	hooks[slot].proc = 0;
	return 1;
}

intptr_t CallNextHookEx(void *hook, int code, uintptr_t wparam, intptr_t lparam)
{
	intptr_t slot = (intptr_t)hook - 1;
	if (slot < 0 || slot >= MAX_HOOKS)
		return 0;
	return call_from((int)slot - 1, hooks[slot].type, code, wparam, lparam);
}

void *LoadLibrary(const uint16_t *name)
{
	return (void *)1;
}

/* keybd_event flags: 1 extended key, 2 key up. The hook gets LLKHF_EXTENDED, LLKHF_INJECTED, LLKHF_UP. */
void keybd_event(uint8_t vk, uint8_t scan, uint32_t flags, uintptr_t extra)
{
	KBDLLHOOKSTRUCT k = { vk, scan, 0x10, now_ms(), extra };
	int up = (flags & 2) != 0;
	if (flags & 1)
		k.flags |= 0x01;
	if (up)
		k.flags |= 0x80;
	keys[(scan & 0x7F) | ((flags & 1) ? 0x80 : 0)] = up ? 0 : 0x80;
	call_from(MAX_HOOKS - 1, WH_KEYBOARD_LL, 0, up ? 0x101 : 0x100, (intptr_t)&k);
}

static void mouse_hook(uint32_t msg, uint32_t data, uintptr_t extra)
{
	MSLLHOOKSTRUCT m = { mouse_x, mouse_y, data, 0x01, now_ms(), extra };
	call_from(MAX_HOOKS - 1, WH_MOUSE_LL, 0, msg, (intptr_t)&m);
}

/* mouse_event flags as in Windows; dx/dy are relative unless MOUSEEVENTF_ABSOLUTE (0x8000). */
void mouse_event(uint32_t flags, int32_t dx, int32_t dy, int32_t data, uintptr_t extra)
{
	static const struct { uint32_t flag, msg; int button, down; } btn[] = {
		{ 0x02, 0x201, 0, 1 }, { 0x04, 0x202, 0, 0 }, { 0x08, 0x204, 1, 1 }, { 0x10, 0x205, 1, 0 },
		{ 0x20, 0x207, 2, 1 }, { 0x40, 0x208, 2, 0 }, { 0x80, 0x20B, 3, 1 }, { 0x100, 0x20C, 3, 0 },
	};
	if (flags & 0x01) {
		if (flags & 0x8000) { mouse_x = dx; mouse_y = dy; }
		else { mouse_x += dx; mouse_y += dy; }
		mouse_hook(0x200, 0, extra);
	}
	for (unsigned i = 0; i < sizeof btn / sizeof btn[0]; i++)
		if (flags & btn[i].flag) {
			int b = btn[i].button;
			/* X buttons: data 1 is XBUTTON1 (button 4), 2 is XBUTTON2 (button 5). */
			if (b == 3 && data == 2)
				b = 4;
			buttons[b] = btn[i].down ? 0x80 : 0;
			mouse_hook(btn[i].msg, b >= 3 ? (uint32_t)data << 16 : 0, extra);
		}
	if (flags & 0x800) {
		mouse_z += data;
		mouse_hook(0x20A, (uint32_t)data << 16, extra);
	}
}

/* Key names of a US keyboard, by scan code; extended keys (bit 24 of lParam) have their own. */
static const char *names[0x80] = {
	[0x01] = "Esc", [0x02] = "1", [0x03] = "2", [0x04] = "3", [0x05] = "4", [0x06] = "5",
	[0x07] = "6", [0x08] = "7", [0x09] = "8", [0x0A] = "9", [0x0B] = "0", [0x0C] = "-",
	[0x0D] = "=", [0x0E] = "Backspace", [0x0F] = "Tab", [0x10] = "Q", [0x11] = "W",
	[0x12] = "E", [0x13] = "R", [0x14] = "T", [0x15] = "Y", [0x16] = "U", [0x17] = "I",
	[0x18] = "O", [0x19] = "P", [0x1A] = "[", [0x1B] = "]", [0x1C] = "Enter", [0x1D] = "Ctrl",
	[0x1E] = "A", [0x1F] = "S", [0x20] = "D", [0x21] = "F", [0x22] = "G", [0x23] = "H",
	[0x24] = "J", [0x25] = "K", [0x26] = "L", [0x27] = ";", [0x28] = "'", [0x29] = "`",
	[0x2A] = "Shift", [0x2B] = "\\", [0x2C] = "Z", [0x2D] = "X", [0x2E] = "C", [0x2F] = "V",
	[0x30] = "B", [0x31] = "N", [0x32] = "M", [0x33] = ",", [0x34] = ".", [0x35] = "/",
	[0x36] = "Right Shift", [0x37] = "Num *", [0x38] = "Alt", [0x39] = "Space",
	[0x3A] = "Caps Lock", [0x3B] = "F1", [0x3C] = "F2", [0x3D] = "F3", [0x3E] = "F4",
	[0x3F] = "F5", [0x40] = "F6", [0x41] = "F7", [0x42] = "F8", [0x43] = "F9", [0x44] = "F10",
	[0x45] = "Pause", [0x46] = "Scroll Lock", [0x47] = "Num 7", [0x48] = "Num 8",
	[0x49] = "Num 9", [0x4A] = "Num -", [0x4B] = "Num 4", [0x4C] = "Num 5", [0x4D] = "Num 6",
	[0x4E] = "Num +", [0x4F] = "Num 1", [0x50] = "Num 2", [0x51] = "Num 3", [0x52] = "Num 0",
	[0x53] = "Num Del", [0x54] = "Sys Req", [0x56] = "\\", [0x57] = "F11", [0x58] = "F12",
	[0x59] = "F13", [0x64] = "F14", [0x65] = "F15", [0x66] = "F16", [0x67] = "F17",
	[0x68] = "F18", [0x69] = "F19", [0x6A] = "F20", [0x6B] = "F21", [0x6C] = "F22",
	[0x6D] = "F23", [0x6E] = "F24",
};
static const char *extended[0x80] = {
	[0x1C] = "Num Enter", [0x1D] = "Right Ctrl", [0x35] = "Num /", [0x36] = "Right Shift",
	[0x37] = "Prnt Scrn", [0x38] = "Right Alt", [0x45] = "Num Lock", [0x46] = "Break",
	[0x47] = "Home", [0x48] = "Up", [0x49] = "Page Up", [0x4B] = "Left", [0x4D] = "Right",
	[0x4F] = "End", [0x50] = "Down", [0x51] = "Page Down", [0x52] = "Insert",
	[0x53] = "Delete", [0x5B] = "Left Windows", [0x5C] = "Right Windows",
	[0x5D] = "Application", [0x5E] = "Power",
};

int GetKeyNameTextW(int32_t lparam, uint16_t *buffer, int size)
{
	int scan = (lparam >> 16) & 0x7F;
	const char *name = (lparam & (1 << 24)) ? extended[scan] : names[scan];
	int n = 0;
	if (!name || size <= 0)
		return 0;
	while (name[n] && n < size - 1) {
		buffer[n] = (uint8_t)name[n];
		n++;
	}
	buffer[n] = 0;
	return n;
}

/* TorvavoInput_*: the polled state of the keys (by scan code, bit 7 extended) and mouse. */
int TorvavoInput_Initialize(void *window) { return 0; }
int TorvavoInput_ReacquireKeyboard(void) { return 0; }
int TorvavoInput_Deinitialize(void) { return 0; }

int TorvavoInput_GetKeyboardState(uint8_t *state)
{
	memcpy(state, keys, sizeof keys);
	return 0;
}

int TorvavoInput_GetMouseState(int32_t *x, int32_t *y, int32_t *z, uint8_t *state)
{
	*x = mouse_x;
	*y = mouse_y;
	*z = mouse_z;
	memcpy(state, buttons, sizeof buttons);
	return 0;
}
