/*
 * Stand-in for the native relative-positioning (kinematic PPK) engine, RelPOSDLLF.dll and
 * RelPOSDLLB.dll, that PostProcess.ARTK calls (both mapped to this library in
 * src/PostProcess.dll.config). It solves nothing itself: it hands the work to rtklib's rnx2rtkp.
 *
 * PPKProcess keeps, from the forward pass (soflag 0), the base and rover epoch strings and the
 * GPS/GLONASS/BeiDou ephemeris strings built by ARTK.ConstructString, writing the epochs as
 * RINEX 3 observation files in a scratch folder beside the result. The backward pass
 * (soflag 1) repeats the same epochs and is not kept again; the per-epoch ref outputs are left
 * as they are. CombinePPK writes the kept ephemerides as a RINEX 3 navigation file, runs
 * rnx2rtkp (kinematic, combined forward/backward, ECEF output, the base position and the
 * elevation mask and systems passed to PPKProcess) and writes <rover>_ppk_fb.txt beside
 * <rover>_gpgga.txt in the layout dataFormat.ReadPosFile reads. Returns 1 on success, 0 on
 * failure. Paths come with Windows '\' separators, turned here into '/'.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <time.h>
#include <locale.h>
#include <spawn.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/stat.h>
#include <sys/wait.h>

extern char **environ;

#define MAXPATH 4096
#define MAXREC  256

/* files of the scratch folder */
static const char *scratch[] = { "rover.obs", "base.obs", "nav.rnx", "rnx2rtkp.conf", "out.pos" };

/* state of one run: from the first forward epoch to CombinePPK */
static char tmpdir[MAXPATH];
static FILE *obsfp[2];                /* 0 rover, 1 base */
static double lastt[2];               /* last epoch written, GPS seconds */
static double basepos[3], elmask;
static int navsys;
static char **ephs;                   /* kept ephemeris records, system letter first */
static int neph, nmax;

/* the strings come with '.' decimals, whatever locale the host process set */
static locale_t cloc;
static locale_t clocale(void)
{
    if (!cloc) cloc = newlocale(LC_ALL_MASK, "C", (locale_t)0);
    return uselocale(cloc);
}

static void tmpfile_path(char *path, const char *name)
{
    snprintf(path, MAXPATH, "%s/%s", tmpdir, name);
}

/* <dir>\<mov>_gpgga.txt -> <dir>/<mov>_ppk_fb.txt and the scratch folder <dir>/<mov>_ppk_fb.tmp */
static int paths(const char *filepath, char *out, char *tmp)
{
    char stem[MAXPATH], *p, *dot;
    size_t n;

    if (!filepath || !*filepath || strlen(filepath) >= MAXPATH - 64) return 0;
    strcpy(stem, filepath);
    for (p = stem; *p; p++) if (*p == '\\') *p = '/';
    p = strrchr(stem, '/');
    if ((dot = strrchr(p ? p : stem, '.'))) *dot = '\0';
    n = strlen(stem);
    if (n >= 6 && !strcmp(stem + n - 6, "_gpgga")) stem[n - 6] = '\0';
    if (out) snprintf(out, MAXPATH, "%s_ppk_fb.txt", stem);
    if (tmp) snprintf(tmp, MAXPATH, "%s_ppk_fb.tmp", stem);
    return 1;
}

/* GPS week and seconds to calendar (no leap seconds: BDT and UTC epochs map the same way) */
static void cal(int week, double sow, int *ep, double *sec)
{
    double s = floor(sow);
    time_t t = (time_t)315964800 + (time_t)week * 604800 + (time_t)s;
    struct tm tm;

    gmtime_r(&t, &tm);
    ep[0] = tm.tm_year + 1900; ep[1] = tm.tm_mon + 1; ep[2] = tm.tm_mday;
    ep[3] = tm.tm_hour; ep[4] = tm.tm_min;
    *sec = tm.tm_sec + (sow - s);
}

static void hline(FILE *fp, const char *text, const char *label)
{
    fprintf(fp, "%-60.60s%-20s\n", text, label);
}

/* record fields: sys,C1,C2,L1,L2,D1,D2,S1,S2,lock1,lock2,PRN; written C1 L1 D1 S1 C2 L2 D2 S2 */
static const int obsidx[8] = { 0, 2, 4, 6, 1, 3, 5, 7 };
static const char *obstypes[] = {
    "G    8 C1C L1C D1C S1C C2W L2W D2W S2W",
    "R    8 C1C L1C D1C S1C C2P L2P D2P S2P",
    "C    8 C2I L2I D2I S2I C7I L7I D7I S7I"
};

static FILE *openobs(int rcv, int week, double sow)
{
    char path[MAXPATH], text[64];
    int ep[5], i;
    double sec;
    FILE *fp;

    tmpfile_path(path, rcv ? "base.obs" : "rover.obs");
    if (!(fp = fopen(path, "w"))) return NULL;
    hline(fp, "     3.03           OBSERVATION DATA    M", "RINEX VERSION / TYPE");
    hline(fp, rcv ? "BASE" : "ROVER", "MARKER NAME");
    for (i = 0; i < 3; i++) hline(fp, obstypes[i], "SYS / # / OBS TYPES");
    cal(week, sow, ep, &sec);
    snprintf(text, sizeof(text), "%6d%6d%6d%6d%6d%13.7f     GPS", ep[0], ep[1], ep[2], ep[3], ep[4], sec);
    hline(fp, text, "TIME OF FIRST OBS");
    hline(fp, "", "END OF HEADER");
    return fp;
}

/* epoch string: week,second,NN#records joined by '|', each system section closed by '#' */
static void addepoch(int rcv, const char *s)
{
    char sys[MAXREC], *buf, *tok, *save = NULL;
    int prn[MAXREC], week, n = 0, i, j, ep[5];
    double v[MAXREC][10], sow, t, sec;
    const char *p;

    if (!s || sscanf(s, "%d,%lf", &week, &sow) != 2 || week <= 0 || !(p = strchr(s, '#'))) return;
    t = week * 604800.0 + sow;
    if (t <= lastt[rcv] + 1e-3) return; /* a base epoch used again for a later rover epoch */
    if (!(buf = strdup(p + 1))) return;
    for (tok = strtok_r(buf, "|#", &save); tok && n < MAXREC; tok = strtok_r(NULL, "|#", &save)) {
        if (sscanf(tok, "%c,%lf,%lf,%lf,%lf,%lf,%lf,%lf,%lf,%lf,%lf,%d", &sys[n], &v[n][0], &v[n][1],
                   &v[n][2], &v[n][3], &v[n][4], &v[n][5], &v[n][6], &v[n][7], &v[n][8], &v[n][9],
                   &prn[n]) == 12 && strchr("GRC", sys[n]) && prn[n] > 0) n++;
    }
    free(buf);
    if (n == 0) return;
    if (!obsfp[rcv] && !(obsfp[rcv] = openobs(rcv, week, sow))) return;
    cal(week, sow, ep, &sec);
    fprintf(obsfp[rcv], "> %04d %02d %02d %02d %02d%11.7f  0%3d\n", ep[0], ep[1], ep[2], ep[3], ep[4], sec, n);
    for (i = 0; i < n; i++) {
        fprintf(obsfp[rcv], "%c%02d", sys[i], prn[i]);
        for (j = 0; j < 8; j++) {
            double x = v[i][obsidx[j]];
            if (x != 0.0 && fabs(x) < 1e9) fprintf(obsfp[rcv], "%14.3f  ", x);
            else fprintf(obsfp[rcv], "%16s", "");
        }
        fprintf(obsfp[rcv], "\n");
    }
    lastt[rcv] = t;
}

/* ephemeris records joined by '|'; each one is kept once */
static void addephs(char sys, const char *s)
{
    char *buf, *tok, *save = NULL, *rec;
    int i;

    if (!s || !*s || !(buf = strdup(s))) return;
    for (tok = strtok_r(buf, "|", &save); tok; tok = strtok_r(NULL, "|", &save)) {
        for (i = 0; i < neph; i++) if (ephs[i][0] == sys && !strcmp(ephs[i] + 1, tok)) break;
        if (i < neph) continue;
        if (neph == nmax) {
            char **e = realloc(ephs, sizeof(char *) * (nmax ? nmax * 2 : 64));
            if (!e) break;
            ephs = e; nmax = nmax ? nmax * 2 : 64;
        }
        if (!(rec = malloc(strlen(tok) + 2))) break;
        rec[0] = sys; strcpy(rec + 1, tok);
        ephs[neph++] = rec;
    }
    free(buf);
}

static int fields(const char *s, double *v, int max)
{
    int n = 0;
    char *end;

    while (n < max) {
        v[n++] = strtod(s, &end);
        if (end == s) return -1;
        s = end;
        if (*s != ',') break;
        s++;
    }
    return *s ? -1 : n;
}

static void orbit(FILE *fp, int n, double a, double b, double c, double d)
{
    double x[4] = { a, b, c, d };
    int i;

    fprintf(fp, "    ");
    for (i = 0; i < n; i++) fprintf(fp, "%19.12E", x[i]);
    fprintf(fp, "\n");
}

static void navepoch(FILE *fp, char sys, int prn, int week, double sow, double a, double b, double c)
{
    int ep[5];
    double sec;

    cal(week, sow, ep, &sec);
    fprintf(fp, "%c%02d %04d %02d %02d %02d %02d %02.0f%19.12E%19.12E%19.12E\n", sys, prn, ep[0], ep[1],
            ep[2], ep[3], ep[4], sec, a, b, c);
}

/*
 * Field order of ARTK.oneGPSSatEphemerisString (33), oneCompassSatOberservationString(CMPNav)
 * (33) and oneGlonassSatGLONavString (21). The BeiDou weeks come on the GPS count (+1356).
 */
static int writenav(const char *path)
{
    FILE *fp;
    double v[40];
    int i, n, w;

    if (!(fp = fopen(path, "w"))) return 0;
    hline(fp, "     3.03           N: GNSS NAV DATA    M: MIXED", "RINEX VERSION / TYPE");
    hline(fp, "", "END OF HEADER");
    for (i = 0; i < neph; i++) {
        n = fields(ephs[i] + 1, v, 40);
        if (ephs[i][0] == 'G' && n == 33) {
            navepoch(fp, 'G', (int)v[32], (int)v[28], v[26], v[0], v[1], v[2]);
            orbit(fp, 4, v[22], v[6], v[9], v[14]);
            orbit(fp, 4, v[7], v[10], v[8], v[18]);
            orbit(fp, 4, v[27], v[3], v[15], v[4]);
            orbit(fp, 4, v[11], v[5], v[20], v[16]);
            orbit(fp, 4, v[12], v[23], v[29], v[24]);
            orbit(fp, 4, v[17], v[25], v[19], v[13]);
            orbit(fp, 2, v[31], v[21], 0, 0);
        }
        else if (ephs[i][0] == 'C' && n == 33) {
            w = (int)v[29] < 1356 ? (int)v[29] + 1356 : (int)v[29];
            navepoch(fp, 'C', (int)v[32], w, v[27], v[0], v[1], v[2]);
            orbit(fp, 4, v[23], v[6], v[9], v[14]);
            orbit(fp, 4, v[7], v[10], v[8], v[18]);
            orbit(fp, 4, v[28], v[3], v[15], v[4]);
            orbit(fp, 4, v[11], v[5], v[22], v[16]);
            orbit(fp, 4, v[12], 0, (int)v[30] >= 1356 ? v[30] - 1356 : v[30], 0);
            orbit(fp, 4, v[17], v[26], v[19], v[20]);
            orbit(fp, 2, v[21], v[13], 0, 0);
        }
        else if (ephs[i][0] == 'R' && n == 21) {
            navepoch(fp, 'R', (int)v[3], (int)v[4], v[5], v[9], v[1], v[11]);
            orbit(fp, 4, v[15], v[12], v[16], v[7]);
            orbit(fp, 4, v[17], v[13], v[18], v[0]);
            orbit(fp, 4, v[19], v[14], v[20], v[6]);
        }
    }
    return fclose(fp) == 0;
}

static int runrtk(void)
{
    char conf[MAXPATH], out[MAXPATH], rov[MAXPATH], base[MAXPATH], nav[MAXPATH];
    char ele[32], x[32], y[32], z[32];
    char *argv[] = { "rnx2rtkp", "-k", conf, "-p", "2", "-c", "-e", "-t", "-f", "2", "-m", ele,
                     "-r", x, y, z, "-o", out, rov, base, nav, NULL };
    posix_spawn_file_actions_t fa;
    pid_t pid;
    int st = 0, ok;
    FILE *fp;

    tmpfile_path(conf, "rnx2rtkp.conf");
    tmpfile_path(out, "out.pos");
    tmpfile_path(rov, "rover.obs");
    tmpfile_path(base, "base.obs");
    tmpfile_path(nav, "nav.rnx");
    /* sys is rtklib's own navsys mask (1 GPS, 4 GLONASS, 32 BeiDou) */
    if (!(fp = fopen(conf, "w"))) return 0;
    fprintf(fp, "pos1-navsys = %d\n", navsys);
    fclose(fp);
    snprintf(ele, sizeof(ele), "%.2f", elmask);
    snprintf(x, sizeof(x), "%.4f", basepos[0]);
    snprintf(y, sizeof(y), "%.4f", basepos[1]);
    snprintf(z, sizeof(z), "%.4f", basepos[2]);
    posix_spawn_file_actions_init(&fa);
    posix_spawn_file_actions_addopen(&fa, 1, "/dev/null", O_WRONLY, 0);
    posix_spawn_file_actions_addopen(&fa, 2, "/dev/null", O_WRONLY, 0);
    ok = posix_spawnp(&pid, "rnx2rtkp", &fa, NULL, argv, environ) == 0;
    posix_spawn_file_actions_destroy(&fa);
    /* the host may reap the child itself; then the result file decides */
    if (ok && waitpid(pid, &st, 0) == pid && (!WIFEXITED(st) || WEXITSTATUS(st) != 0)) ok = 0;
    return ok;
}

/* rnx2rtkp's .pos without its blank lines */
static int writeresult(const char *pos, const char *out)
{
    char line[1024];
    FILE *in, *fp;
    int n = 0;

    if (!(in = fopen(pos, "r"))) return 0;
    if (!(fp = fopen(out, "w"))) { fclose(in); return 0; }
    while (fgets(line, sizeof(line), in)) {
        if (line[0] == '\n' || line[0] == '\r') continue;
        fputs(line, fp);
        if (line[0] != '%') n++;
    }
    fclose(in);
    if (fclose(fp) != 0) n = 0;
    if (n == 0) unlink(out);
    return n > 0;
}

static void reset(void)
{
    char path[MAXPATH];
    int i;

    for (i = 0; i < 2; i++) {
        if (obsfp[i]) fclose(obsfp[i]);
        obsfp[i] = NULL;
        lastt[i] = 0.0;
    }
    if (tmpdir[0]) {
        for (i = 0; i < (int)(sizeof(scratch) / sizeof(scratch[0])); i++) {
            tmpfile_path(path, scratch[i]);
            unlink(path);
        }
        rmdir(tmpdir);
        tmpdir[0] = '\0';
    }
    for (i = 0; i < neph; i++) free(ephs[i]);
    free(ephs);
    ephs = NULL;
    neph = nmax = 0;
}

int PPKProcess(const char *IonAB, const char *basestring, const char *roverstring,
               const char *GPSEphmerics, const char *GlonassEphmerics, const char *BDSEphmerics,
               const char *filepath, double X, double Y, double Z, int num, int sys, double ele,
               double snr, double samp, int comType, int ephflag, int soflag,
               int *nsat, int *maxSat, int *stat, double *age, double *pdop,
               double *ECEF_X, double *ECEF_Y, double *ECEF_Z, double *pX, double *pY, double *pZ)
{
    locale_t old;

    if (soflag != 0) return 1;
    if (ephflag == 0) reset(); /* the first forward epoch starts a new run */
    if (!tmpdir[0]) {
        if (!paths(filepath, NULL, tmpdir)) return 0;
        if (mkdir(tmpdir, 0777) != 0 && access(tmpdir, W_OK) != 0) { tmpdir[0] = '\0'; return 0; }
    }
    basepos[0] = X; basepos[1] = Y; basepos[2] = Z;
    navsys = sys;
    elmask = ele;
    old = clocale();
    addepoch(1, basestring);
    addepoch(0, roverstring);
    addephs('G', GPSEphmerics);
    addephs('R', GlonassEphmerics);
    addephs('C', BDSEphmerics);
    uselocale(old);
    return 1;
}

int CombinePPK(int num, const char *filepath)
{
    char out[MAXPATH], nav[MAXPATH], pos[MAXPATH];
    int i, ok = 0;
    locale_t old = clocale();

    for (i = 0; i < 2; i++) {
        if (obsfp[i] && fclose(obsfp[i]) != 0) lastt[i] = 0.0;
        obsfp[i] = NULL;
    }
    if (tmpdir[0] && lastt[0] > 0.0 && lastt[1] > 0.0 && paths(filepath, out, NULL)) {
        tmpfile_path(nav, "nav.rnx");
        tmpfile_path(pos, "out.pos");
        ok = writenav(nav) && runrtk() && writeresult(pos, out);
    }
    uselocale(old);
    reset();
    return ok;
}
