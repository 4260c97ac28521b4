/*
 * Builds outgoing text from user templates. FormatData fills brace macros with the barcode,
 * weight, volume, dimensions and current time. FormatBinary turns {0xNN} hex tokens into single
 * characters. Both log the error and return an empty string if the replacement step throws.
 */
using CMGateway.Common;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace YZStaticDWSPlugin
{
    class DataFormat
    {
        #region 内置宏
        //{code} 条码
        //{weight} 重量
        //{volume} 体积
        //{length} 长度
        //{width} 宽度
        //{height} 高度
        //{timestamp} 时间戳（单位：秒）
        //{time1} 年-月-日 时:分:秒
        //{time2} 年/月/日 时:分:秒
        #endregion
        /// <summary>
        /// 格式化自定义数据
        /// </summary>
        public string FormatData(ProtocolStruct.FusionResult fusionResult, string code, string data)
        {
            // A new map per call, so each call gets the current time. It is filled outside the
            // try, so an exception while reading fusionResult reaches the caller instead of
            // yielding "".
            Dictionary<string, string> dataMacroMap = new Dictionary<string, string>();
            dataMacroMap.Clear();
            //自定义参数替换进行宏替换
            dataMacroMap["{code}"] = code;
            dataMacroMap["{weight}"] = fusionResult.WeightInfo.WeightValue.ToString();
            dataMacroMap["{volume}"] = fusionResult.VolumeInfo.VolumeValue.ToString();
            dataMacroMap["{length}"] = fusionResult.VolumeInfo.Length.ToString();
            dataMacroMap["{width}"] = fusionResult.VolumeInfo.Width.ToString();
            dataMacroMap["{height}"] = fusionResult.VolumeInfo.Height.ToString();
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Seconds since the Unix epoch in UTC; Convert.ToInt64 rounds to the nearest second
            // instead of truncating, e.g. 12.6 s gives "13".
            dataMacroMap["{timestamp}"] = Convert.ToInt64(ts.TotalSeconds).ToString();
            // Both time macros use local time and differ only in the date separator, "-" or "/".
            dataMacroMap["{time1}"] = this.FormatDateTime(DateTime.Now,"-");
            dataMacroMap["{time2}"] = this.FormatDateTime(DateTime.Now,"/");

            try
            {
                foreach (KeyValuePair<string, string> item in dataMacroMap)
                {
                    // Each key is used as a regex pattern; .NET reads braces that do not form a
                    // {n} quantifier as literal text, and IgnoreCase lets {CODE} match as well. A
                    // null template throws here and yields "".
                    data = Regex.Replace(data, item.Key, item.Value, RegexOptions.IgnoreCase);
                }
                return data;
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(e);
                return "";
            }
        }
        /// <summary>
        /// 格式化二进制数据
        /// </summary>
        public string FormatBinary(string data)
        {
            try
            {
                Regex regex = new Regex(@"{0x[0-9,a-f]{2}}", RegexOptions.IgnoreCase);
                MatchCollection matchCollection = regex.Matches(data);
                for (int i = 0; i < matchCollection.Count; i++)
                {
                    // Skips "{0x" and keeps the two hex digits: {0x41} gives "41", which parses
                    // base 16 to 65 and becomes "A".
                    string value = matchCollection[i].Value.Substring(3, 2);
                    string asc = char.ConvertFromUtf32(Convert.ToInt32(value, 16));
                    // Matches are collected before any replacement, and each pass replaces every
                    // occurrence of that token text, so a repeated token is simply not found again
                    // on later passes.
                    data = Regex.Replace(data, matchCollection[i].Value, asc, RegexOptions.IgnoreCase);
                }
                return data;
            }
            catch (Exception e)
            {
                SingleInstance<logger>.GetInstance().log("CMGatewayYZPlugin").Error(e);
                return "";
            }
        }

        private string FormatDateTime(DateTime dt, string separate)
        {
            // The year is not padded; month, day, 24-hour hour, minute and second are padded to
            // two digits, e.g. month 3 becomes "03".
            string dts = string.Format("{0}" + separate + "{1}" + separate + "{2} {3}:{4}:{5}", dt.Year, dt.Month.ToString().PadLeft(2, '0'), dt.Day.ToString().PadLeft(2, '0'), dt.Hour.ToString().PadLeft(2, '0'), dt.Minute.ToString().PadLeft(2, '0'), dt.Second.ToString().PadLeft(2, '0'));
            return dts;
        }
    }
}
