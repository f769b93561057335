// Stand-in for Windows' COM runtime (api-ms-win-core-com-l1-1-0.dll), which Linux lacks: the MTA usage count
// that the Windows SDK projection takes before any WinRT call. There is no COM here, so taking it fails
// (E_NOTIMPL) and the WinRT call throws, as the callers expect; giving back the cookie that was never
// taken succeeds, so that the projection's finalizer does not end the process.
#include <cstdint>

extern "C" int32_t CoIncrementMTAUsage(void** cookie)
{
    *cookie = nullptr;
    return static_cast<int32_t>(0x80004001);
}

extern "C" int32_t CoDecrementMTAUsage(void* cookie)
{
    return cookie == nullptr ? 0 : static_cast<int32_t>(0x80070057);
}
