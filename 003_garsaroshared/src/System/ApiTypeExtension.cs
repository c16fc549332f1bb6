/*
 * Bridges the single ApiType value and the ApiTypes flag set: a value is cast straight into the
 * set, a set is tested for a value by bit mask, and ApiTypeList yields the seven values in a fixed
 * order.
 */
using garsaro.shared;
using garsaro.shared.Transport;
using System.Collections.Generic;

namespace garsaro.shared.System
{
    public static class ApiTypeExtension
    {
        public static ApiTypes AsApiTypes(this ApiType api)
        {
            return (ApiTypes)api;
        }

        public static bool SupportsApi(this ApiTypes api, ApiType t)
        {
            // True only when every bit of t is also set in api, so a set holding Debug and Mobile
            // supports Mobile but not Admin.
            return ((int)api & (int)t) == (int)t;
        }

        public static IEnumerable<ApiType> ApiTypeList()
        {
            yield return ApiType.Debug;
            yield return ApiType.Frontend;
            yield return ApiType.Mobile;
            yield return ApiType.Admin;
            yield return ApiType.External;
            yield return ApiType.TempAccess;
            yield return ApiType.Test;
        }
    }
}
