/*
 * ApiType lists single API kinds as one bit each, while ApiTypes is a flags set where most kinds
 * also carry Debug bit 1, e.g. Mobile 5 = 4|1.
 */
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using garsaro.shared.Tools;
using System;
using System.Collections.Concurrent;

namespace garsaro.shared.System
{
    [Flags]
    public enum ApiTypes {
        None=0,
        Debug=1,
        Frontend=3,
        Mobile=5,
        AdminNoDebug = 8,
        Admin=9,
        External = 17,
        TempAccess=33,
        Test = 65,

        /// <summary>
        /// Internal 15 covers the Debug, Frontend, Mobile and Admin bits, and All 31 adds External
        /// 16 but leaves out TempAccess 32 and Test 64.
        /// </summary>
        Internal = 15,
        All = 31
    }

    public enum ApiType
    {
        None=0,
        Debug=1,
        Frontend=2,
        Mobile=4,
        Admin=8,
        External = 16,
        TempAccess=32,
        Test = 64
    }


}
