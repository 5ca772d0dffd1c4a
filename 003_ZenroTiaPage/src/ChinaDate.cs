using System;
using System.Globalization;

/// <summary>
/// The Chinese lunar calendar date, e.g. "甲午年正月初一".
/// </summary>
public static class ChinaDate
{
    static ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();

    public static string GetChinaDate(DateTime d)
    {
        int year = calendar.GetYear(d);
        int month = calendar.GetMonth(d);
        int day = calendar.GetDayOfMonth(d);
        int cycle = calendar.GetSexagenaryYear(d) - 1;
        // in a year with a leap month, months from it on are numbered one higher
        int leap = calendar.GetLeapMonth(year);
        string cLeap = (month == leap) ? "闰" : "";
        if (leap > 0 && month >= leap) { month--; }
        string cDay = (day > 10 && day % 10 == 0)
            ? "二三".Substring(day / 10 - 2, 1) + "十"
            : "初十廿".Substring((day - 1) / 10, 1) + "一二三四五六七八九十".Substring((day - 1) % 10, 1);
        return "甲乙丙丁戊己庚辛壬癸".Substring(cycle % 10, 1) + "子丑寅卯辰巳午未申酉戌亥".Substring(cycle % 12, 1) + "年"
            + cLeap + "正二三四五六七八九十冬腊".Substring(month - 1, 1) + "月" + cDay;
    }
}
