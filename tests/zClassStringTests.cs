/*
 * Tests the string extensions of zClassString, and zClassCommon.zSwap, with fixed inputs and
 * expected outputs. Each fact covers one group: cutting and clamping substrings, replacing and
 * counting with optional case folding, and stripping repeats at the ends. Others cover small
 * condition expressions, e-mail and IPv4 checks, numeric and date parsing, hexadecimal conversion,
 * EAN-13 check digits and reading a string in chunks.
 */
using System;
using Xunit;

// le estensioni di zClassString
public class zClassStringTests
{
    [Fact]
    public void zLeftRightMid_CutAndClampToTheText()
    {
        Assert.Equal("He", "Hello".zLeft(2));
        Assert.Equal("llo", "Hello".zRight(3));
        Assert.Equal("ell", "Hello".zMid(1, 3));
        Assert.Equal("lo", "Hello".zMid(3));
        // Lengths past the end are clamped, so zLeft(10) returns the whole text. A start past the
        // end, or a negative length, gives an empty string.
        Assert.Equal("Hello", "Hello".zLeft(10));
        Assert.Equal("", "Hello".zMid(10));
        Assert.Equal("", "Hello".zMid(2, -1));
    }

    [Fact]
    public void zReplace_ByCaseOnceOrUntilNoneIsLeft()
    {
        // Matching is case-sensitive unless the third argument is true.
        Assert.Equal("aXb-c", "aXbxc".zReplace("x", "-"));
        Assert.Equal("a-b-c", "aXbxc".zReplace("x", "-", true));
        // zReplace makes one pass, so "aaaa" gives "aa". zReplaceAll repeats until no match is
        // left, so it reaches "a".
        Assert.Equal("aa", "aaaa".zReplace("aa", "a"));
        Assert.Equal("a", "aaaa".zReplaceAll("aa", "a"));
        Assert.Equal("xx", "AaAa".zReplaceAll("aa", "x", true));
    }

    [Fact]
    public void zRemoveLeftRight_StripsEveryRepeat()
    {
        Assert.Equal("a/b", "//a/b//".zRemoveLeftRight("/"));
        Assert.Equal("a/b//", "//a/b//".zRemoveLeftRight("/", zClassString.zRemoveLeftRightOptions.Left));
        // With the last argument true, " - a - " reduces to "a", losing both the spaces and the
        // dashes.
        Assert.Equal("a", " - a - ".zRemoveLeftRight("-", zClassString.zRemoveLeftRightOptions.LeftAndRight, true));
    }

    [Fact]
    public void zWordCountAndStringCount()
    {
        // Punctuation is not counted, so the sentence gives five words.
        Assert.Equal(5, "Hello, world! How are you?".zWordCount());
        // "aaa" holds "aa" twice because matches may overlap.
        Assert.Equal(2, "aaa".zStringCount("aa"));
        Assert.Equal(0, "aAa".zStringCount("AA"));
        Assert.Equal(2, "aAa".zStringCount("AA", true));
    }

    [Fact]
    public void zCalc_JoinsConditionsWithAndOrOr()
    {
        // {=} and {!} compare without regard to case, and text with no operator is false.
        Assert.True("A{=}a".zCalcSimple());
        Assert.True("a{!}b".zCalcSimple());
        Assert.False("a".zCalcSimple());
        // {&} joins conditions with and: A{=}a is true and b{!}c is true, so the whole is true.
        Assert.True("A{=}a{&}b{!}c".zCalc());
        Assert.False("a{=}b{&}c{=}c".zCalc());
        // {%} joins with or: a{=}b is false but c{=}c is true, so the whole is true.
        Assert.True("a{=}b{%}c{=}c".zCalc());
        Assert.False("a{=}b{%}c{!}c".zCalc());
    }

    [Fact]
    public void zCheckEMailAndIP4()
    {
        Assert.True("user.name@example.com".zCheckEMail());
        // Surrounding spaces are trimmed by default. Passing false checks the text as it is, so
        // the check fails.
        Assert.True("  user@example.com ".zCheckEMail());
        Assert.False("  user@example.com ".zCheckEMail(false));
        Assert.False("user@@example.com".zCheckEMail());
        Assert.False("user@example".zCheckEMail());
        Assert.False(".user@example.com".zCheckEMail());
        Assert.False("us er@example.com".zCheckEMail());
        // Each of the four parts must be 0 to 255, and none may be empty.
        Assert.True("10.0.0.255".zCheckIP4Valid());
        Assert.False("10.0.0.256".zCheckIP4Valid());
        Assert.False("10.0.0".zCheckIP4Valid());
        Assert.False("10.0..1".zCheckIP4Valid());
    }

    [Fact]
    public void zReplaceCtrl_RemovesControlCharacters()
    {
        // Tab, carriage return, line feed and the null character are removed with nothing put in
        // their place, while the ordinary space stays.
        Assert.Equal("abc d", "a\tb\r\nc d\0".zReplaceCtrl());
    }

    [Fact]
    public void zIsNumeric_ByTypeSignsNotationAndSeparator()
    {
        Assert.True("123".zIsNumeric(zClassString.zNumberTypes.Int16));
        // 40000 is above Int16's maximum of 32767 but fits in Int32.
        Assert.False("40000".zIsNumeric(zClassString.zNumberTypes.Int16));
        Assert.True("40000".zIsNumeric(zClassString.zNumberTypes.Int32));
        Assert.False("1.5".zIsNumeric(zClassString.zNumberTypes.Int32));
        Assert.True("1.5".zIsNumeric(zClassString.zNumberTypes.Decimal));
        // By default only the dot is accepted as the decimal separator, and the fifth argument set
        // to false refuses "1.5".
        Assert.False("1,5".zIsNumeric(zClassString.zNumberTypes.Decimal));
        Assert.False("1.5".zIsNumeric(zClassString.zNumberTypes.Decimal, false, false, false, false));
        // The second argument allows +, the third allows - and the fourth allows an exponent, and
        // all three are refused by default.
        Assert.False("-1".zIsNumeric(zClassString.zNumberTypes.Int32));
        Assert.True("-1".zIsNumeric(zClassString.zNumberTypes.Int32, false, true));
        Assert.False("+1".zIsNumeric(zClassString.zNumberTypes.Int32));
        Assert.True("+1".zIsNumeric(zClassString.zNumberTypes.Int32, true));
        Assert.False("1E3".zIsNumeric(zClassString.zNumberTypes.Decimal));
        Assert.True("1E3".zIsNumeric(zClassString.zNumberTypes.Decimal, false, false, true));
        Assert.False("".zIsNumeric(zClassString.zNumberTypes.Int32));
        // 2024 is a leap year and 2023 is not.
        Assert.True("2024-02-29".zIsDate());
        Assert.False("2023-02-29".zIsDate());
    }

    [Fact]
    public void zVal_ReadsNumbersWithEitherSeparator()
    {
        Assert.Equal((short)12, " 12 ".zValShort());
        // Out-of-range or unreadable text gives 0. zVal accepts a comma as the decimal separator,
        // so "1,5" gives 1.5, while zValInt refuses "4,2".
        Assert.Equal(0, "70000".zValShort());
        Assert.Equal(42, "42".zValInt());
        Assert.Equal(0, "4,2".zValInt());
        Assert.Equal(1.5, "1,5".zVal());
        Assert.Equal(0, "abc".zVal());
    }

    [Fact]
    public void zHexadecimal_EncodesAndDecodes()
    {
        // Each character becomes two upper-case hex digits: A is 41, the newline is 0A and z is
        // 7A.
        Assert.Equal("410A7A", "A\nz".zHexadecimal(zClassString.zHexadecimalOptions.Encode));
        Assert.Equal("A\nz", "410A7A".zHexadecimal(zClassString.zHexadecimalOptions.Decode));
    }

    [Fact]
    public void zSwap_ExchangesValues()
    {
        string sValue = "old";
        // zSwap returns the old value of the ref argument and stores the receiver in it.
        Assert.Equal("old", "new".zSwap(ref sValue));
        Assert.Equal("new", sValue);

        int i1 = 1, i2 = 2;
        zClassCommon.zSwap(ref i1, ref i2);
        Assert.Equal(2, i1);
        Assert.Equal(1, i2);
    }

    [Fact]
    public void zEAN13AddCheck_AddsOrRecomputesTheDigit()
    {
        // Trace for 400638133393: the digits in odd positions, 4+0+3+1+3+9, make 20. The digits in
        // even positions, 0+6+8+3+3+3, make 23, and 23 times 3 is 69. The total is 89, the next
        // multiple of ten is 90, so the check digit is 1. An existing thirteenth digit is
        // recomputed, and too few digits or a letter gives an empty string.
        Assert.Equal("4006381333931", "400638133393".zEAN13AddCheck());
        Assert.Equal("4006381333931", "4006381333939".zEAN13AddCheck());
        Assert.Equal("5901234123457", "590123412345".zEAN13AddCheck());
        Assert.Equal("", "12345".zEAN13AddCheck());
        Assert.Equal("", "40063813339A".zEAN13AddCheck());
    }

    [Fact]
    public void zGetChunk_ReadsUntilTheEnd()
    {
        int iPos = 0;
        // Each call returns up to the given length from iPos and advances iPos. When the text is
        // used up iPos becomes -1, and a length of 0 also sets it to -1.
        Assert.Equal("abc", "abcdefg".zGetChunk(3, ref iPos));
        Assert.Equal(3, iPos);
        Assert.Equal("def", "abcdefg".zGetChunk(3, ref iPos));
        Assert.Equal("g", "abcdefg".zGetChunk(3, ref iPos));
        Assert.Equal(-1, iPos);

        iPos = 0;
        Assert.Equal("", "abc".zGetChunk(0, ref iPos));
        Assert.Equal(-1, iPos);
    }
}
