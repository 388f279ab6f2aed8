/*
 * Stand-in for user32 RegisterDeviceNotification and UnregisterDeviceNotification, as
 * Zalvazo.Devices' DeviceList calls them. Only managed code can post to Mono's windows, so both
 * calls are handed, through Mono's embedding API, to the managed watcher
 * Zalvazo.Devices.DeviceNotification (stubs/Devices/DeviceNotification.cs).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stddef.h>
#include <stdint.h>

/* DEV_BROADCAST_DEVICEINTERFACE up to its class Guid */
typedef struct { int32_t size, devicetype, reserved; unsigned char classguid[16]; } DeviceFilter;

/* Calls the static method of DeviceNotification and returns its unboxed result. */
static void *call(const char *method, int count, void **args)
{
	void *(*image_loaded)(const char *) = dlsym(RTLD_DEFAULT, "mono_image_loaded");
	void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
	void *(*method_from_name)(void *, const char *, int) = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
	void *(*invoke)(void *, void *, void **, void **) = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
	void *(*unbox)(void *) = dlsym(RTLD_DEFAULT, "mono_object_unbox");
	void *klass = class_from_name(image_loaded("Zalvazo.Devices"), "Zalvazo.Devices", "DeviceNotification");

	return unbox(invoke(method_from_name(klass, method, count), NULL, args, NULL));
}

void *RegisterDeviceNotification(void *recipient, DeviceFilter *filter, int32_t flags)
{
	void *args[] = { &recipient, filter->classguid };

	return *(void **)call("Register", 2, args);
}

int32_t UnregisterDeviceNotification(void *handle)
{
	void *args[] = { &handle };

	return *(unsigned char *)call("Unregister", 1, args);
}
