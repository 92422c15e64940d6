// Stand-in for the native QuaneRiaAPI library, which routes data within one process only (see
// QuaneRiaAPI.h): the licence check. There is no licence server here, so the check always refuses;
// the managed caller (QuaneRia.OTS.Licensing.EnterSimpleLicensing) discards the answer, as written.
#include "QuaneRiaAPI.h"

MH_API i32 MH_CheckSimpleLicense(uint64_t, S)
{
    return 0;
}
