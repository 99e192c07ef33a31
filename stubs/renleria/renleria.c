// Stand-in for the SDK's native library renleria (not rebuilt): RC4, MD5, request signature, logging, HTTP result store.
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* ---- helpers ---- */

static char *dup_str(const char *s)
{
	size_t n = strlen(s);
	char *r = malloc(n + 1);
	if (r)
		memcpy(r, s, n + 1);
	return r;
}

static const char HEX_UPPER[] = "0123456789ABCDEF";

/* ---- MD5 (RFC 1321) ---- */

typedef struct {
	uint32_t state[4];
	uint64_t length;
	unsigned char buffer[64];
	size_t used;
} md5_ctx;

static const uint32_t MD5_K[64] = {
	0xd76aa478, 0xe8c7b756, 0x242070db, 0xc1bdceee, 0xf57c0faf, 0x4787c62a, 0xa8304613, 0xfd469501,
	0x698098d8, 0x8b44f7af, 0xffff5bb1, 0x895cd7be, 0x6b901122, 0xfd987193, 0xa679438e, 0x49b40821,
	0xf61e2562, 0xc040b340, 0x265e5a51, 0xe9b6c7aa, 0xd62f105d, 0x02441453, 0xd8a1e681, 0xe7d3fbc8,
	0x21e1cde6, 0xc33707d6, 0xf4d50d87, 0x455a14ed, 0xa9e3e905, 0xfcefa3f8, 0x676f02d9, 0x8d2a4c8a,
	0xfffa3942, 0x8771f681, 0x6d9d6122, 0xfde5380c, 0xa4beea44, 0x4bdecfa9, 0xf6bb4b60, 0xbebfbc70,
	0x289b7ec6, 0xeaa127fa, 0xd4ef3085, 0x04881d05, 0xd9d4d039, 0xe6db99e5, 0x1fa27cf8, 0xc4ac5665,
	0xf4292244, 0x432aff97, 0xab9423a7, 0xfc93a039, 0x655b59c3, 0x8f0ccc92, 0xffeff47d, 0x85845dd1,
	0x6fa87e4f, 0xfe2ce6e0, 0xa3014314, 0x4e0811a1, 0xf7537e82, 0xbd3af235, 0x2ad7d2bb, 0xeb86d391
};
static const int MD5_R[64] = {
	7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22,
	5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20,
	4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23,
	6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21
};

static void md5_block(md5_ctx *c, const unsigned char *p)
{
	uint32_t w[16], a = c->state[0], b = c->state[1], cc = c->state[2], d = c->state[3];
	for (int i = 0; i < 16; i++)
		w[i] = (uint32_t)p[i * 4] | (uint32_t)p[i * 4 + 1] << 8 | (uint32_t)p[i * 4 + 2] << 16 | (uint32_t)p[i * 4 + 3] << 24;
	for (int i = 0; i < 64; i++) {
		uint32_t f;
		int g;
		if (i < 16) {
			f = (b & cc) | (~b & d);
			g = i;
		} else if (i < 32) {
			f = (d & b) | (~d & cc);
			g = (5 * i + 1) % 16;
		} else if (i < 48) {
			f = b ^ cc ^ d;
			g = (3 * i + 5) % 16;
		} else {
			f = cc ^ (b | ~d);
			g = (7 * i) % 16;
		}
		uint32_t t = d;
		d = cc;
		cc = b;
		uint32_t x = a + f + MD5_K[i] + w[g];
		b = b + ((x << MD5_R[i]) | (x >> (32 - MD5_R[i])));
		a = t;
	}
	c->state[0] += a;
	c->state[1] += b;
	c->state[2] += cc;
	c->state[3] += d;
}

static void md5_init(md5_ctx *c)
{
	c->state[0] = 0x67452301;
	c->state[1] = 0xefcdab89;
	c->state[2] = 0x98badcfe;
	c->state[3] = 0x10325476;
	c->length = 0;
	c->used = 0;
}

static void md5_update(md5_ctx *c, const void *data, size_t n)
{
	const unsigned char *p = data;
	c->length += n;
	while (n > 0) {
		size_t take = 64 - c->used;
		if (take > n)
			take = n;
		memcpy(c->buffer + c->used, p, take);
		c->used += take;
		p += take;
		n -= take;
		if (c->used == 64) {
			md5_block(c, c->buffer);
			c->used = 0;
		}
	}
}

static void md5_final(md5_ctx *c, unsigned char out[16])
{
	uint64_t bits = c->length * 8;
	unsigned char pad = 0x80, zero = 0, len[8];
	md5_update(c, &pad, 1);
	while (c->used != 56)
		md5_update(c, &zero, 1);
	for (int i = 0; i < 8; i++)
		len[i] = (unsigned char)(bits >> (8 * i));
	md5_update(c, len, 8);
	for (int i = 0; i < 4; i++)
		for (int j = 0; j < 4; j++)
			out[i * 4 + j] = (unsigned char)(c->state[i] >> (8 * j));
}

char *_renleria_md5_string(const char *str)
{
	static const char hex_lower[] = "0123456789abcdef";
	unsigned char digest[16];
	md5_ctx c;
	md5_init(&c);
	if (str)
		md5_update(&c, str, strlen(str));
	md5_final(&c, digest);
	char *r = malloc(33);
	if (!r)
		return NULL;
	for (int i = 0; i < 16; i++) {
		r[i * 2] = hex_lower[digest[i] >> 4];
		r[i * 2 + 1] = hex_lower[digest[i] & 15];
	}
	r[32] = 0;
	return r;
}

/* ---- RC4 ---- */

static int rc4(const char *key, unsigned char *data, size_t n)
{
	size_t klen = key ? strlen(key) : 0;
	unsigned char s[256];
	if (klen == 0)
		return 0;
	for (int i = 0; i < 256; i++)
		s[i] = (unsigned char)i;
	for (int i = 0, j = 0; i < 256; i++) {
		j = (j + s[i] + (unsigned char)key[i % klen]) & 255;
		unsigned char t = s[i];
		s[i] = s[j];
		s[j] = t;
	}
	for (size_t k = 0, i = 0, j = 0; k < n; k++) {
		i = (i + 1) & 255;
		j = (j + s[i]) & 255;
		unsigned char t = s[i];
		s[i] = s[j];
		s[j] = t;
		data[k] ^= s[(s[i] + s[j]) & 255];
	}
	return 1;
}

/* Text in, upper-case hex of the cipher bytes out. */
char *_renleria_arc4_encrypt(const char *key, const char *text)
{
	if (!text)
		return NULL;
	size_t n = strlen(text);
	unsigned char *buf = malloc(n + 1);
	char *r = malloc(n * 2 + 1);
	if (!buf || !r || (memcpy(buf, text, n), !rc4(key, buf, n))) {
		free(buf);
		free(r);
		return NULL;
	}
	for (size_t i = 0; i < n; i++) {
		r[i * 2] = HEX_UPPER[buf[i] >> 4];
		r[i * 2 + 1] = HEX_UPPER[buf[i] & 15];
	}
	r[n * 2] = 0;
	free(buf);
	return r;
}

static int hex_value(char ch)
{
	if (ch >= '0' && ch <= '9')
		return ch - '0';
	if (ch >= 'A' && ch <= 'F')
		return ch - 'A' + 10;
	if (ch >= 'a' && ch <= 'f')
		return ch - 'a' + 10;
	return -1;
}

/* Hex in (either case), text out; NULL on a malformed hex string. */
char *_renleria_arc4_decrypt(const char *key, const char *hex)
{
	if (!hex)
		return NULL;
	size_t len = strlen(hex);
	if (len % 2)
		return NULL;
	size_t n = len / 2;
	char *r = malloc(n + 1);
	if (!r)
		return NULL;
	for (size_t i = 0; i < n; i++) {
		int hi = hex_value(hex[i * 2]), lo = hex_value(hex[i * 2 + 1]);
		if (hi < 0 || lo < 0) {
			free(r);
			return NULL;
		}
		r[i] = (char)(hi << 4 | lo);
	}
	if (!rc4(key, (unsigned char *)r, n)) {
		free(r);
		return NULL;
	}
	r[n] = 0;
	return r;
}

/* In place on the caller's buffer (never reallocated); returns the new length, 0 on failure. */
int _renleria_arc4_byte_encrypt(const char *key, void **data, int data_len)
{
	if (!data || !*data || data_len <= 0)
		return 0;
	return rc4(key, *data, (size_t)data_len) ? data_len : 0;
}

int _renleria_arc4_byte_decrypt(const char *key, void **data, int data_len)
{
	return _renleria_arc4_byte_encrypt(key, data, data_len);
}

/* ---- request signature ----
 * salt (first 2 chars of the given salt or full hash) + 11 chars of crypt(3)'s alphabet drawn from
 * md5(salt + items sorted by strcmp, each followed by '\n'). */

static int cmp_str(const void *a, const void *b)
{
	return strcmp(*(const char *const *)a, *(const char *const *)b);
}

char *_renleria_crypt(const char *salt, const char **items, int num_items)
{
	static const char alphabet[] = "./0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
	char s[3] = {'.', '.', 0};
	for (int i = 0; i < 2 && salt && salt[i]; i++)
		s[i] = salt[i];
	if (num_items < 0)
		num_items = 0;
	const char **sorted = malloc(sizeof(char *) * (size_t)(num_items + 1));
	char *r = malloc(14);
	if (!sorted || !r) {
		free(sorted);
		free(r);
		return NULL;
	}
	for (int i = 0; i < num_items; i++)
		sorted[i] = (items && items[i]) ? items[i] : "";
	qsort(sorted, (size_t)num_items, sizeof(char *), cmp_str);
	md5_ctx c;
	unsigned char digest[16];
	md5_init(&c);
	md5_update(&c, s, 2);
	for (int i = 0; i < num_items; i++) {
		md5_update(&c, sorted[i], strlen(sorted[i]));
		md5_update(&c, "\n", 1);
	}
	md5_final(&c, digest);
	free(sorted);
	r[0] = s[0];
	r[1] = s[1];
	/* 11 chars x 6 bits = 66 bits taken from the 128-bit digest */
	for (int i = 0; i < 11; i++) {
		int bit = i * 6, v = 0;
		for (int b = 0; b < 6; b++, bit++)
			v = v << 1 | ((digest[bit / 8] >> (7 - bit % 8)) & 1);
		r[2 + i] = alphabet[v];
	}
	r[13] = 0;
	return r;
}

/* ---- logging to stderr (levels as the SDK's GCLogging.Levels: 0 off .. 4 trace) ---- */

static volatile short s_log_level = 1;

void _renleria_set_log_level(short level)
{
	s_log_level = level;
}

short _renleria_get_log_level(void)
{
	return s_log_level;
}

static void log_at(short level, const char *tag, const char *message)
{
	if (s_log_level < level)
		return;
	fprintf(stderr, "[renleria %s] %s\n", tag, message ? message : "");
	fflush(stderr);
}

void _renleria_log_general(const char *m) { log_at(1, "general", m); }
void _renleria_log_critical(const char *m) { log_at(1, "critical", m); }
void _renleria_log_error(const char *m) { log_at(2, "error", m); }
void _renleria_log_warning(const char *m) { log_at(2, "warning", m); }
void _renleria_log_debug(const char *m) { log_at(3, "debug", m); }
void _renleria_log_trace(const char *m) { log_at(4, "trace", m); }

/* ---- HTTP result store, keyed by call id (set from the Java side's worker thread) ---- */

typedef struct http_entry {
	int call_id;
	int status;
	char *data;
	char *headers;
	char *error;
	struct http_entry *next;
} http_entry;

static http_entry *s_calls = NULL;
static pthread_mutex_t s_calls_lock = PTHREAD_MUTEX_INITIALIZER;

/* caller holds the lock */
static http_entry *find_entry(int call_id, int create)
{
	for (http_entry *e = s_calls; e; e = e->next)
		if (e->call_id == call_id)
			return e;
	if (!create)
		return NULL;
	http_entry *e = calloc(1, sizeof(http_entry));
	if (!e)
		return NULL;
	e->call_id = call_id;
	e->next = s_calls;
	s_calls = e;
	return e;
}

static size_t json_escaped(char *out, const char *s)
{
	size_t n = 0;
	for (; s && *s; s++) {
		unsigned char ch = (unsigned char)*s;
		if (ch == '"' || ch == '\\') {
			if (out) {
				out[n] = '\\';
				out[n + 1] = (char)ch;
			}
			n += 2;
		} else if (ch < 0x20) {
			if (out)
				sprintf(out + n, "\\u%04x", ch);
			n += 6;
		} else {
			if (out)
				out[n] = (char)ch;
			n++;
		}
	}
	return n;
}

void _renleria_set_http_call_result(int call_id, int status, const char *data, const char *headers_json)
{
	pthread_mutex_lock(&s_calls_lock);
	http_entry *e = find_entry(call_id, 1);
	if (e) {
		free(e->data);
		free(e->headers);
		e->status = status;
		e->data = data ? dup_str(data) : NULL;
		e->headers = headers_json ? dup_str(headers_json) : NULL;
	}
	pthread_mutex_unlock(&s_calls_lock);
}

void _renleria_set_http_call_error(int call_id, const char *code, const char *domain)
{
	static const char head[] = "{\"code\":\"", mid[] = "\",\"domain\":\"", tail[] = "\"}";
	size_t n = sizeof(head) + sizeof(mid) + sizeof(tail) + json_escaped(NULL, code) + json_escaped(NULL, domain);
	char *err = malloc(n);
	if (err) {
		char *p = err;
		p += sprintf(p, "%s", head);
		p += json_escaped(p, code);
		p += sprintf(p, "%s", mid);
		p += json_escaped(p, domain);
		sprintf(p, "%s", tail);
	}
	pthread_mutex_lock(&s_calls_lock);
	http_entry *e = find_entry(call_id, 1);
	if (e) {
		free(e->error);
		e->error = err;
	} else {
		free(err);
	}
	pthread_mutex_unlock(&s_calls_lock);
}

static char *copy_field(int call_id, size_t offset)
{
	char *r = NULL;
	pthread_mutex_lock(&s_calls_lock);
	http_entry *e = find_entry(call_id, 0);
	if (e) {
		char *v = *(char **)((char *)e + offset);
		if (v)
			r = dup_str(v);
	}
	pthread_mutex_unlock(&s_calls_lock);
	return r;
}

char *_renleria_get_http_call_data(int call_id)
{
	return copy_field(call_id, offsetof(http_entry, data));
}

char *_renleria_get_http_call_headers(int call_id)
{
	return copy_field(call_id, offsetof(http_entry, headers));
}

char *_renleria_get_http_call_error(int call_id)
{
	return copy_field(call_id, offsetof(http_entry, error));
}

int _renleria_get_http_call_status(int call_id)
{
	int status = 0;
	pthread_mutex_lock(&s_calls_lock);
	http_entry *e = find_entry(call_id, 0);
	if (e)
		status = e->status;
	pthread_mutex_unlock(&s_calls_lock);
	return status;
}

void _renleria_remove_http_call(int call_id)
{
	pthread_mutex_lock(&s_calls_lock);
	for (http_entry **pp = &s_calls; *pp; pp = &(*pp)->next) {
		http_entry *e = *pp;
		if (e->call_id != call_id)
			continue;
		*pp = e->next;
		free(e->data);
		free(e->headers);
		free(e->error);
		free(e);
		break;
	}
	pthread_mutex_unlock(&s_calls_lock);
}
