/*
 * Stand-in for the native iaxclient library, and for the IAX2 server and sound
 * device behind it: only the iaxc_* functions that IaxClientManagedControl calls.
 * It keeps the lines, the selected line, the caller id, the silence threshold, the
 * audio output and the processing thread's state, and writes one line for each
 * call to standard output, or appends it to the file named by IAXCLIENT_LOG.
 * Build: gcc -shared -fPIC -o stubs/libiaxclient.so stubs/iaxclient.c
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static int *lines; /* per line: 0 free, 1 in a call */
static int nlines;
static int selected = -1;
static char *cid_name, *cid_number;
static double silence_threshold;
static int audio_output, thread_running;

static void report(const char *fmt, ...)
{
	const char *path = getenv("IAXCLIENT_LOG");
	FILE *f = path ? fopen(path, "a") : stdout;
	va_list ap;
	if (!f)
		return;
	va_start(ap, fmt);
	vfprintf(f, fmt, ap);
	va_end(ap);
	fputc('\n', f);
	if (f == stdout)
		fflush(f);
	else
		fclose(f);
}

static int in_range(int line)
{
	return line >= 0 && line < nlines;
}

int iaxc_initialize(int audType, int nCalls)
{
	if (nCalls < 1)
		return -1;
	free(lines);
	lines = calloc(nCalls, sizeof *lines);
	nlines = nCalls;
	selected = -1;
	report("initialized audio %d with %d lines", audType, nCalls);
	return 0;
}

void iaxc_set_formats(int preferred, int allowed)
{
	report("formats %d of %d", preferred, allowed);
}

void iaxc_set_min_outgoing_framesize(int f)
{
	report("min outgoing frame size %d", f);
}

int iaxc_start_processing_thread(void)
{
	thread_running = 1;
	report("processing thread started");
	return 0;
}

int iaxc_stop_processing_thread(void)
{
	thread_running = 0;
	report("processing thread stopped");
	return 0;
}

void iaxc_shutdown(void)
{
	free(lines);
	lines = NULL;
	nlines = 0;
	selected = -1;
	report(thread_running ? "shut down with thread running" : "shut down");
}

void iaxc_millisleep(int ms)
{
	usleep(ms * 1000);
	report("slept %d ms", ms);
}

void iaxc_answer_call(int line)
{
	if (!in_range(line))
		return;
	lines[line] = 1;
	report("line %d answered as \"%s\" <%s>", line, cid_name ? cid_name : "", cid_number ? cid_number : "");
}

int iaxc_select_call(int line)
{
	if (line != -1 && !in_range(line))
		return -1;
	selected = line;
	if (line < 0)
		report("no line selected");
	else
		report("line %d selected", line);
	return 0;
}

int iaxc_selected_call(void)
{
	report("selected line %d", selected);
	return selected;
}

static void free_selected(const char *what)
{
	if (selected < 0)
		return;
	lines[selected] = 0;
	report("line %d %s", selected, what);
	selected = -1;
}

void iaxc_reject_call(void)
{
	free_selected("rejected");
}

void iaxc_dump_call(void)
{
	free_selected("dumped");
}

void iaxc_dump_all_calls(void)
{
	int i;
	for (i = 0; i < nlines; i++)
		lines[i] = 0;
	selected = -1;
	report("all calls dumped");
}

void iaxc_set_callerid(const char *name, const char *number)
{
	free(cid_name);
	free(cid_number);
	cid_name = strdup(name);
	cid_number = strdup(number);
	report("caller id \"%s\" <%s>", cid_name, cid_number);
}

void iaxc_set_silence_threshold(double threshold)
{
	silence_threshold = threshold;
	report("silence threshold %g", silence_threshold);
}

void iaxc_set_audio_output(int mode)
{
	audio_output = mode;
	report("audio output %d", mode);
}
