/*
 * Stand-in for the Windows host's kernel32.dll, so that Yaulw runs under Mono on Linux.
 * GetLongPathName: Linux paths have no short form, so a path that exists is its own long name;
 * a path that doesn't exist gives 0.
 */
#include <string.h>
#include <sys/stat.h>

int GetLongPathName(const char *path, char *longPath, int longPathLength)
{
    struct stat st;
    int length;

    if (path == NULL || stat(path, &st) != 0)
        return 0;

    length = (int)strlen(path);
    if (longPath == NULL || longPathLength <= length)
        return length + 1;
    memcpy(longPath, path, length + 1);
    return length;
}
