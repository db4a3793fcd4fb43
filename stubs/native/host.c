/* Stand-in for the host phone app's native libraries (VisageTrackerUnityPlugin, VisageWrapper): the
 * face tracker and the app behind HomeNative. It exports the HomeNative functions that the game calls.
 * A call from the game to the host prints one line "native: <name> <args>" on stdout and keeps it for
 * host_calls(). A getter answers what host_set(name, value) last set for that name: out parameters and
 * arrays take the value's numbers (separated by spaces) in parameter order, an int getter the number,
 * a string getter the value; empty or zero when nothing was set. Built into libVisageTrackerUnityPlugin.so;
 * libVisageWrapper.so only links to it, so both share this state. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

struct entry { char *name, *value; struct entry *next; };
static struct entry *values;
static char *calls;
static size_t calls_len;
static const char *cur;

/* ---- host side ---- */

void host_set(const char *name, const char *value)
{
    struct entry *e;
    for (e = values; e && strcmp(e->name, name); e = e->next)
        ;
    if (!e) {
        e = calloc(1, sizeof *e);
        e->name = strdup(name);
        e->next = values;
        values = e;
    }
    free(e->value);
    e->value = strdup(value ? value : "");
}

/* The kept call lines, newline separated, as a malloc'd string (bind it as string: the marshaller frees it). */
char *host_calls(void)
{
    char *r = calls ? calls : strdup("");
    calls = NULL;
    calls_len = 0;
    return r;
}

/* ---- helpers ---- */

static void call(const char *fmt, ...)
{
    char line[4096];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(line, sizeof line, fmt, ap);
    va_end(ap);
    printf("native: %s\n", line);
    fflush(stdout);
    size_t n = strlen(line) + 10;
    calls = realloc(calls, calls_len + n);
    calls_len += sprintf(calls + calls_len, "%snative: %s", calls_len ? "\n" : "", line);
}

static const char *S(const char *s) { return s ? s : ""; }
static const char *B(int b) { return b ? "true" : "false"; }

/* Starts reading the numbers set for name; true when a non-empty value is set. */
static int begin(const char *name)
{
    struct entry *e;
    for (e = values; e && strcmp(e->name, name); e = e->next)
        ;
    cur = e ? e->value : NULL;
    return cur && *cur;
}

static int take(double *d)
{
    char *end;
    if (!cur)
        return 0;
    *d = strtod(cur, &end);
    if (end == cur) {
        cur = NULL;
        return 0;
    }
    cur = end;
    return 1;
}

static double next(void) { double d = 0; take(&d); return d; }
static int num(const char *name) { begin(name); return (int)next(); }
static char *str(const char *name) { begin(name); return strdup(S(cur)); }

/* ---- calls: game to host ---- */

void _unitySaveToAlbum(const char *s) { call("_unitySaveToAlbum %s", S(s)); }
void _capureScrrenShotFinish(void) { call("_capureScrrenShotFinish"); }
void _checkAndDownloadMyJsonEndWithStatus(int i) { call("_checkAndDownloadMyJsonEndWithStatus %d", i); }
void _downloadMyJsonResProgress(float f) { call("_downloadMyJsonResProgress %g", f); }
void _downloadMyJsonResEnd(int b) { call("_downloadMyJsonResEnd %s", B(b)); }
void _checkAndDownloadOtherEndWithStatus(int i) { call("_checkAndDownloadOtherEndWithStatus %d", i); }
void _downloadOtherResProgress(float f) { call("_downloadOtherResProgress %g", f); }
void _downloadOtherResEnd(int b) { call("_downloadOtherResEnd %s", B(b)); }
void _unityFeatureInvariant(void) { call("_unityFeatureInvariant"); }
void _setUpComplete(const char *s) { call("_setUpComplete %s", S(s)); }
void _margeGifFromNativeError(const char *s) { call("_margeGifFromNativeError %s", S(s)); }
void _margeGifFromNativeReceived(const char *s) { call("_margeGifFromNativeReceived %s", S(s)); }
void _margeDoubleGifFromNativeReceived(const char *s) { call("_margeDoubleGifFromNativeReceived %s", S(s)); }
void _unityReloadData(const char *s) { call("_unityReloadData %s", S(s)); }
void _unityDownloadProcess(const char *s) { call("_unityDownloadProcess %s", S(s)); }
void _unityDownloadDataStatus(const char *s) { call("_unityDownloadDataStatus %s", S(s)); }
void _LoadLensAssetBundleOver(const char *s) { call("_LoadLensAssetBundleOver %s", S(s)); }
void _wantToBack(void) { call("_wantToBack"); }
void _startRecordingVideo(void) { call("_startRecordingVideo"); }
void _endRecordingVideo(void) { call("_endRecordingVideo"); }
void _passStartPositonToSlmTracker(float x, float y, float z) { call("_passStartPositonToSlmTracker %g %g %g", x, y, z); }
void _didGetSlamTouchPoint(int b, float x, float y) { call("_didGetSlamTouchPoint %s %g %g", B(b), x, y); }
void _didGetSlamLongPressPoint(int b, float x, float y) { call("_didGetSlamLongPressPoint %s %g %g", B(b), x, y); }
void _didGetSlamScaleStart(int b, float v) { call("_didGetSlamScaleStart %s %g", B(b), v); }
void _didGetSlamScale(int b, float v) { call("_didGetSlamScale %s %g", B(b), v); }
void _didGetSlamScaleEnd(int b, float v) { call("_didGetSlamScaleEnd %s %g", B(b), v); }
void _didGetSlamRotateStart(int b, float v) { call("_didGetSlamRotateStart %s %g", B(b), v); }
void _didGetSlamRotate(int b, float v) { call("_didGetSlamRotate %s %g", B(b), v); }
void _didGetSlamRotateEnd(int b, float v) { call("_didGetSlamRotateEnd %s %g", B(b), v); }

/* ---- getters: host answers ---- */

char *_getCurrentRecordVideoPath(void) { return str("_getCurrentRecordVideoPath"); }
char *_checkAndDownloadGIFImageWithURL(const char *url) { return str("_checkAndDownloadGIFImageWithURL"); }
char *_getCurrentGifBundlePath(void) { return str("_getCurrentGifBundlePath"); }
char *_getCurrentRenderGifSaveFolder(void) { return str("_getCurrentRenderGifSaveFolder"); }
char *_getCurrentGifFrameRate(void) { return str("_getCurrentGifFrameRate"); }
char *_getCurrentGifFrameWidth(void) { return str("_getCurrentGifFrameWidth"); }
char *_getCurrentGifFrameHeight(void) { return str("_getCurrentGifFrameHeight"); }
char *_getCurrentInitSenceName(void) { return str("_getCurrentInitSenceName"); }
char *_getCurrentAssetBundlePath(void) { return str("_getCurrentAssetBundlePath"); }
char *_getMyUserName(void) { return str("_getMyUserName"); }
char *_getCurrentUserInfoFolder(void) { return str("_getCurrentUserInfoFolder"); }
char *_getCurrentFeatureSaveBundleFolder(void) { return str("_getCurrentFeatureSaveBundleFolder"); }

int _getFaceCount(void) { return num("_getFaceCount"); }
int _getDeviceDirection(void) { return num("_getDeviceDirection"); }
void _getMouthOpen(int *v) { *v = num("_getMouthOpen"); }
void _getEyeBrow(int *v) { *v = num("_getEyeBrow"); }
void _getIfFaceIn(int *v) { *v = num("_getIfFaceIn"); }

/* True when a point is set. */
int _getMouth3DPoint(float *x, float *y, float *z)
{
    int set = begin("_getMouth3DPoint");
    *x = next(); *y = next(); *z = next();
    return set;
}

/* One number per face, as many as are set. */
void _getMultipleFaceIfFaceIn(int *faceIn)
{
    double d;
    begin("_getMultipleFaceIfFaceIn");
    for (int i = 0; take(&d); i++)
        faceIn[i] = (int)d;
}

/* Six numbers per face (tx ty tz rx ry rz); face i takes the i-th six. */
void _get3DData(float *tx, float *ty, float *tz, float *rx, float *ry, float *rz, int faceIndex)
{
    begin("_get3DData");
    for (int i = 0; i < faceIndex * 6; i++)
        next();
    *tx = next(); *ty = next(); *tz = next();
    *rx = next(); *ry = next(); *rz = next();
}

/* Vertex count, 3 numbers per vertex, triangle count, 3 indices per triangle, 2 texture
 * coordinates per vertex (one face; faceIndex is not used). */
void _getFaceModel(int *vertexNumber, float *vertices, int *triangleNumber, int *triangles, float *texCoords, int faceIndex)
{
    begin("_getFaceModel");
    *vertexNumber = (int)next();
    for (int i = 0; i < *vertexNumber * 3; i++)
        vertices[i] = next();
    *triangleNumber = (int)next();
    for (int i = 0; i < *triangleNumber * 3; i++)
        triangles[i] = (int)next();
    for (int i = 0; i < *vertexNumber * 2; i++)
        texCoords[i] = next();
}

static void floats(const char *name, int n, ...)
{
    va_list ap;
    begin(name);
    va_start(ap, n);
    while (n--)
        *va_arg(ap, float *) = next();
    va_end(ap);
}

void _getCameraFocus(float *f) { floats("_getCameraFocus", 1, f); }
void _getSlmARPlaneRotation(float *x, float *y, float *z, float *w) { floats("_getSlmARPlaneRotation", 4, x, y, z, w); }
void _getSlmARModlePosition(float *x, float *y, float *z) { floats("_getSlmARModlePosition", 3, x, y, z); }
void _getSlamTouchPoint(float *x, float *y) { floats("_getSlamTouchPoint", 2, x, y); }
void _getSlamStartLongPressPoint(float *x, float *y) { floats("_getSlamStartLongPressPoint", 2, x, y); }
void _getSlamLongPressPoint(float *x, float *y) { floats("_getSlamLongPressPoint", 2, x, y); }
void _getSlamStartScale(float *x1, float *y1, float *x2, float *y2, float *v) { floats("_getSlamStartScale", 5, x1, y1, x2, y2, v); }
void _getSlamCurrentScale(float *v) { floats("_getSlamCurrentScale", 1, v); }
void _getSlamStartRotate(float *x1, float *y1, float *x2, float *y2, float *v) { floats("_getSlamStartRotate", 5, x1, y1, x2, y2, v); }
void _getSlamRotate(float *v) { floats("_getSlamRotate", 1, v); }
