/* Stand-in for the native MozCompressor.dll that Mozlz4Compressor imports, built on liblz4.
 * Layout: "mozLz40\0", the 4-byte little-endian length of the original, then the LZ4 block.
 * Each call allocates the output, returns its size, and returns a negative value on failure. */
#include <stdlib.h>
#include <string.h>
#include <lz4.h>

static const char magic[8] = "mozLz40";

int compress(const char *input, int length, char **output)
{
    int bound = LZ4_compressBound(length);
    char *buffer;
    int size;

    *output = NULL;
    if (input == NULL || length <= 0 || bound <= 0 || (buffer = malloc(12 + bound)) == NULL)
        return -1;
    memcpy(buffer, magic, 8);
    for (int i = 0; i < 4; i++)
        buffer[8 + i] = (char)((unsigned)length >> (8 * i));
    size = LZ4_compress_default(input, buffer + 12, length, bound);
    if (size <= 0) {
        free(buffer);
        return -2;
    }
    *output = buffer;
    return 12 + size;
}

int decompress(const char *input, int length, char **output)
{
    unsigned original = 0;
    char *buffer;

    *output = NULL;
    if (input == NULL || length < 12 || memcmp(input, magic, 8) != 0)
        return -1;
    for (int i = 0; i < 4; i++)
        original |= (unsigned)(unsigned char)input[8 + i] << (8 * i);
    if (original == 0 || original > 0x7fffffff || (buffer = malloc(original)) == NULL)
        return -1;
    if (LZ4_decompress_safe(input + 12, buffer, length - 12, (int)original) != (int)original) {
        free(buffer);
        return -2;
    }
    *output = buffer;
    return (int)original;
}
