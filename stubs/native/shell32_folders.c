/*
 * Stand-in for the Windows shell folder and icon calls that Zalvazo declares (shell32
 * SHGetFolderPathW and ExtractIcon, user32 DestroyIcon). Shell folders are the user's folders on
 * this machine, under $HOME; Windows icons cannot be read here, so ExtractIcon finds none.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define E_FAIL ((int32_t)0x80004005)

/* CSIDL values and the folder under $HOME each one names ("" is $HOME itself). */
static const struct { int id; const char *sub; } folders[] = {
	{ 0x0000, "Desktop" },                    /* CSIDL_DESKTOP */
	{ 0x0002, ".local/share/applications" },  /* CSIDL_PROGRAMS */
	{ 0x0005, "" },                           /* CSIDL_PERSONAL (My Documents) */
	{ 0x000b, ".local/share/applications" },  /* CSIDL_STARTMENU */
	{ 0x000d, "Music" },                      /* CSIDL_MYMUSIC */
	{ 0x000e, "Videos" },                     /* CSIDL_MYVIDEO */
	{ 0x0010, "Desktop" },                    /* CSIDL_DESKTOPDIRECTORY */
	{ 0x001a, ".config" },                    /* CSIDL_APPDATA */
	{ 0x001c, ".local/share" },               /* CSIDL_LOCAL_APPDATA */
	{ 0x0027, "Pictures" },                   /* CSIDL_MYPICTURES */
};

/* Writes the folder into path (MAX_PATH characters, as the caller's buffer); Mono marshals the
 * string as UTF-8 here. */
int32_t SHGetFolderPathW(void *hwnd, int32_t folder, void *token, uint32_t flags, char *path)
{
	const char *home = getenv("HOME");
	size_t i;

	folder &= 0xff;	/* CSIDL_FLAG_* bits */
	if (path == NULL || home == NULL)
		return E_FAIL;
	for (i = 0; i < sizeof folders / sizeof folders[0]; i++) {
		if (folders[i].id != folder)
			continue;
		if (folders[i].sub[0] == '\0')
			snprintf(path, 260, "%s", home);
		else
			snprintf(path, 260, "%s/%s", home, folders[i].sub);
		return S_OK;
	}
	path[0] = '\0';
	return E_FAIL;
}

/* No icon handle can be made here: 0 is the "no icon" answer. */
void *ExtractIcon(void *instance, const char *file, int32_t index)
{
	return NULL;
}

int32_t DestroyIcon(void *icon)
{
	return icon != NULL;
}
