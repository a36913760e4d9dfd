/*
 * Static helpers for count display text and for parsing vectors from JSON.
 */
using Knight.Core.WindJson;
using UnityEngine;

namespace Game
{
    public static class LogicUtilTool
    {
        /// <summary>
        /// Counts of 10000 or more use 万 and counts of 100000000 or more use 亿, with two decimals:
        /// 123456 gives 12.35万, while 9999 stays 9999.
        /// </summary>
        public static string ToCountString(int nCount)
        {
            if (nCount >= 100000000)
            {
                return string.Format("{0:f2}亿", (nCount / 100000000.0f));
            }
            else if (nCount >= 10000)
            {
                return string.Format("{0:f2}万", (nCount / 10000.0f));
            }

            return nCount.ToString();
        }

        /// <summary>
        /// Expects a JSON array of at least three numbers, so "[1,2.5,3]" gives (1, 2.5, 3).
        /// </summary>
        public static Vector3 GetV3ByString(string rVec3Str)
        {
            var rJsonV3 = JsonParser.Parse(rVec3Str);
            Vector3 rPos = new Vector3(rJsonV3[0].AsFloat, rJsonV3[1].AsFloat, rJsonV3[2].AsFloat);
            return rPos;
        }
    }
}
