// Stand-in for Windows' shlwapi.dll, which Linux lacks: StrCmpLogicalW, the text order of Windows Explorer.
// Runs of digits compare by their value ("a2" before "a10"), other characters without case.
// .NET hands the strings over as UTF-16.
#include <cwctype>

static bool IsDigit(char16_t c) { return c >= u'0' && c <= u'9'; }

extern "C" int StrCmpLogicalW(const char16_t* a, const char16_t* b)
{
    while (*a && *b)
    {
        if (IsDigit(*a) && IsDigit(*b))
        {
            while (*a == u'0') ++a;
            while (*b == u'0') ++b;
            const char16_t* endA = a;
            const char16_t* endB = b;
            while (IsDigit(*endA)) ++endA;
            while (IsDigit(*endB)) ++endB;
            if (endA - a != endB - b) return endA - a < endB - b ? -1 : 1;
            for (; a < endA; ++a, ++b)
            {
                if (*a != *b) return *a < *b ? -1 : 1;
            }
            continue;
        }
        wint_t ca = std::towlower(*a), cb = std::towlower(*b);
        if (ca != cb) return ca < cb ? -1 : 1;
        ++a;
        ++b;
    }
    return *a ? 1 : (*b ? -1 : 0);
}
