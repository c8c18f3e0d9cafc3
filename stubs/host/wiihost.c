/* Stand-in for the engine's native side (the real engine is not rebuilt): embeds Mono and registers its internal calls. */
/*
 * wiihost <program.exe> [args...]
 *
 * Runs a managed program the way the `mono` command does, after registering the
 * internal calls of UnityEngine.WiiMoviePlayer against a stand-in movie device.
 * The stand-in device decodes nothing: Prepare remembers a path relative to the
 * game's data folder, Play starts it, IsPlaying is true from Play until Stop when
 * the data folder holds the file; a file it doesn't hold ends at once.
 *
 * Data folder: $WII_DATA if set (and non-empty); else the `data` directory of the
 * first of the current directory and its ancestors that has one.
 */
#define _XOPEN_SOURCE 700
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#include <mono/jit/jit.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/environment.h>
#include <mono/metadata/loader.h>
#include <mono/metadata/mono-config.h>
#include <mono/utils/mono-publib.h>

/* ---- stand-in movie device ------------------------------------------------ */

static char movie_path[PATH_MAX]; /* as given to Prepare, relative to data/ */
static int movie_prepared;        /* Prepare was called */
static int movie_playing;         /* true from Play (of an existing file) until Stop */

static int is_dir(const char *p)
{
	struct stat st;
	return stat(p, &st) == 0 && S_ISDIR(st.st_mode);
}

static int is_file(const char *p)
{
	struct stat st;
	return stat(p, &st) == 0 && S_ISREG(st.st_mode);
}

/* Finds the data folder (see the rule above); returns 0 when there is none. */
static int data_dir(char *out, size_t size)
{
	const char *env = getenv("WII_DATA");
	char dir[PATH_MAX];

	if (env && *env) {
		snprintf(out, size, "%s", env);
		return 1;
	}
	if (!getcwd(dir, sizeof dir))
		return 0;
	for (;;) { /* dir, then its parents up to "/" */
		snprintf(out, size, "%s/data", strcmp(dir, "/") ? dir : "");
		if (is_dir(out))
			return 1;
		if (strcmp(dir, "/") == 0)
			return 0;
		char *slash = strrchr(dir, '/');
		slash[slash == dir ? 1 : 0] = '\0';
	}
}

/* Whether the data folder holds `rel` (an absolute path is taken as is). */
static int data_has(const char *rel)
{
	char dir[PATH_MAX + 8], full[2 * PATH_MAX + 16];

	if (rel[0] == '/')
		return is_file(rel);
	if (!data_dir(dir, sizeof dir))
		return 0;
	snprintf(full, sizeof full, "%s/%s", dir, rel);
	return is_file(full);
}

static void movie_prepare(MonoString *file, MonoBoolean loop, int audio_track)
{
	char *s = file ? mono_string_to_utf8(file) : NULL;
	snprintf(movie_path, sizeof movie_path, "%s", s ? s : "");
	if (s)
		mono_free(s);
	movie_prepared = 1;
	movie_playing = 0;
	printf("WiiMoviePlayer: Prepare %s (loop %d, audio track %d)\n", movie_path, loop ? 1 : 0, audio_track);
	fflush(stdout);
}

static void movie_play(int x, int y, int w, int h)
{
	const char *state;

	if (!movie_prepared) {
		movie_playing = 0;
		state = "nothing prepared, ended";
	} else if (data_has(movie_path)) {
		movie_playing = 1;
		state = "playing";
	} else {
		movie_playing = 0;
		state = "missing, ended";
	}
	printf("WiiMoviePlayer: Play %s at %d,%d %dx%d (%s)\n", movie_path, x, y, w, h, state);
	fflush(stdout);
}

static void movie_stop(void)
{
	movie_playing = 0;
	printf("WiiMoviePlayer: Stop %s\n", movie_path);
	fflush(stdout);
}

static MonoBoolean movie_is_playing(void)
{
	return movie_playing ? 1 : 0;
}

/* ---- host ------------------------------------------------------------------ */

int main(int argc, char *argv[])
{
	char exe[PATH_MAX], base[PATH_MAX], config[PATH_MAX + 8];

	if (argc < 2) {
		fprintf(stderr, "usage: %s <program.exe> [args...]\n", argv[0]);
		return 2;
	}
	if (!realpath(argv[1], exe)) {
		fprintf(stderr, "wiihost: cannot open %s\n", argv[1]);
		return 2;
	}

	mono_config_parse(NULL); /* system /etc/mono/config (dllmaps) */
	MonoDomain *domain = mono_jit_init(exe);

	/* Application base = the exe's folder; config file = <exe>.config, as `mono` does. */
	snprintf(base, sizeof base, "%s", exe);
	*strrchr(base, '/') = '\0';
	if (!*base)
		strcpy(base, "/");
	snprintf(config, sizeof config, "%s.config", exe);
	mono_domain_set_config(domain, base, config);

	mono_add_internal_call("UnityEngine.WiiMoviePlayer::Prepare", (const void *)movie_prepare);
	mono_add_internal_call("UnityEngine.WiiMoviePlayer::Play", (const void *)movie_play);
	mono_add_internal_call("UnityEngine.WiiMoviePlayer::Stop", (const void *)movie_stop);
	mono_add_internal_call("UnityEngine.WiiMoviePlayer::IsPlaying", (const void *)movie_is_playing);

	MonoAssembly *assembly = mono_domain_assembly_open(domain, exe);
	if (!assembly) {
		fprintf(stderr, "wiihost: cannot load assembly %s\n", exe);
		mono_jit_cleanup(domain);
		return 2;
	}

	/* argv shifted: the program's argv[0] is its own path, then its own args. */
	argv[1] = exe;
	int ret = mono_jit_exec(domain, assembly, argc - 1, argv + 1);

	/* Mono stores an int Main's return in the exit code; a void Main leaves
	   Environment.ExitCode there. So the exit code is the answer in both cases. */
	int code = mono_environment_exitcode_get();
	if (code == 0)
		code = ret;

	mono_jit_cleanup(domain);
	return code;
}
