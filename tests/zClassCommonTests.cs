/*
 * Tests zClassCommon's decimal separator, which follows the current culture, and its waiting
 * helpers, each timed with a Stopwatch.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Xunit;

// zClassCommon
public class zClassCommonTests
{
    [Fact]
    public void zDecimalSeparator_IsTheCurrentCultureOne()
    {
        CultureInfo oCulture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("it-IT");
        Assert.Equal(",", zClassCommon.zDecimalSeparator());
        // The culture is put back so that later tests keep the process default.
        CultureInfo.CurrentCulture = oCulture;
    }

    [Fact]
    public void zDoEventsAndTimeWait_WaitAtLeastTheTimeAsked()
    {
        Stopwatch oWatch = Stopwatch.StartNew();
        zClassCommon.zDoEvents(20, true);
        // Each limit sits one millisecond below the time asked, to allow for timer rounding.
        // zDoEventsN(3, 10) asks for three waits of 10 ms, so the limit is 29, and zTimeWait(0.05)
        // takes seconds, so the limit is 49.
        Assert.True(oWatch.ElapsedMilliseconds >= 19);

        oWatch.Restart();
        zClassCommon.zDoEventsN(3, 10);
        Assert.True(oWatch.ElapsedMilliseconds >= 29);

        oWatch.Restart();
        zClassCommon.zDoEventsThreadN(2, 10);
        Assert.True(oWatch.ElapsedMilliseconds >= 19);

        oWatch.Restart();
        zClassCommon.zTimeWait(0.05);
        Assert.True(oWatch.ElapsedMilliseconds >= 49);
    }
}
