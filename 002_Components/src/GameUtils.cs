/*
 * Provides static helpers shared across the client: typed reads of Photon parameter dictionaries,
 * money text with a color by size, and duration text. The three money colors are parsed from hex
 * once, when the class is first used.
 */
using System;
using System.Collections.Generic;
using Hope.Common;
using UnityEngine;

public static class GameUtils
{
    public static Color 百万颜色;

    public static Color 千万颜色;

    public static Color 亿级颜色;


    /// <summary>
    /// Runs once, before any member of the class is used, so FormatMoney always sees the parsed
    /// colors.
    /// </summary>
    static GameUtils()
    {
        ColorUtility.TryParseHtmlString("#0dcce8", out 百万颜色);
        ColorUtility.TryParseHtmlString("#e87e0d", out 千万颜色);
        ColorUtility.TryParseHtmlString("#e8e50d", out 亿级颜色);
    }

    /// <summary>
    /// v is set to default first, so it holds a defined value on every path that returns false.
    /// </summary>
    public static bool TryReadDic<T1>(this Dictionary<byte, object> dic, byte key, out T1 v)
    {
        v = default(T1);
        try
        {
            object v1;
            if (dic.TryGetValue(key, out v1))
            {
                // A value of the wrong type makes the cast throw, and so does a null value when T1
                // is a value type; both are caught, logged and returned as false with v left at
                // default.
                v = (T1) v1;
                return true;
            }
        }
        catch (Exception ex)
        {
            // A missing key returns false without logging; only a failed cast, or a null
            // dictionary, reaches this log.
            Debug.LogFormat("读取Dic失败. key={0},ValueType={1},{2}", key, v, ex.Message);
        }

        return false;
    }

    /// <summary>
    /// The same read on an event's parameters, by byte key or by ParameterCode.
    /// </summary>
    public static bool TryReadDic<T1>(this ExitGames.Client.Photon.EventData eventData, byte key, out T1 v)
    {
        return eventData.Parameters.TryReadDic(key, out v);
    }

    /// <summary>
    /// The ParameterCode is cast to its byte value and used as the key.
    /// </summary>
    public static bool TryReadDic<T1>(this ExitGames.Client.Photon.EventData eventData, Hope.Common.Code.ParameterCode key, out T1 v)
    {
        return eventData.Parameters.TryReadDic((byte)key, out v);
    }

    public static bool IsOdd(int num)
    {
        return num % 2 == 1;
    }

    /// <summary>
    /// The text is always the full number with group separators from "N0", so 1234567 gives
    /// "1,234,567" under an English culture. Only the color changes with size.
    /// </summary>
    public static void FormatMoney(long money, out string str, out Color color)
    {
        str = money.ToString("N0");
        color = Color.white;
        // The bands are contiguous: 1,000,000 up to 9,999,999 is the first band, 10,000,000 up to
        // 99,999,999 the second, and from 100,000,000 upward the third. Below one million the
        // color stays white.
        if (money >= 1000000 && money <= 9999999)
        {
            color = 百万颜色;
        }

        if (money >= 10000000 && money <= 99999999)
        {
            color = 千万颜色;
        }

        if (money >= 100000000 && money <= 999999999999)
        {
            color = 亿级颜色;
        }
    }


    /// <summary>
    /// Zero or negative input returns "00:00:00"; hh shows only the hours within a day.
    /// </summary>
    public static string SecondFormat(int second)
    {
        if (second <= 0) return "00:00:00";

        TimeSpan timeSpan = TimeSpan.FromSeconds(second);
        string str = "";
        // A day count is prefixed only from 86400 seconds up, so 90061 gives "1天01:01:01" and 3661
        // gives "01:01:01".
        if (second >= 86400)
            str += timeSpan.ToString("%d") + "天";
        str += timeSpan.ToString("hh\\:mm\\:ss");
        return str;
    }
}
