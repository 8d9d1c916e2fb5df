/*
 * Orders strings the way people read them: a run of digits is compared by its numeric value, so
 * "track2" comes before "track10", while letters compare case-insensitively and other characters
 * by their character code. Compare walks both strings one position at a time. When both sides hold
 * a digit, it hands off to CompareNum, which uses ScanNumEnd to find the run's end and its leading
 * zeros. CompareNum then moves both cursors to the last digit, so the loop's shared increment
 * steps past the whole number.
 */
using System;

namespace Helium.Api.Logic.V4.Comparers;

public class StringLogicalComparer
{
    public static int Compare(string? s1, string? s2)
    {
        // Null sorts before any string, and empty sorts before any non-empty one; two nulls or two
        // empties are equal.
        if (s1 is null && s2 is null)
        {
            return 0;
        }

        if (s1 is null)
        {
            return -1;
        }

        if (s2 is null)
        {
            return 1;
        }

        if (s1.Equals(string.Empty) && s2.Equals(string.Empty))
        {
            return 0;
        }

        if (s1.Equals(string.Empty))
        {
            return -1;
        }

        if (s2.Equals(string.Empty))
        {
            return 1;
        }

        // A string beginning with a letter or digit sorts after one beginning with anything else,
        // such as punctuation; when both or neither do, the character loop decides.
        var isDigit1 = char.IsLetterOrDigit(s1, 0);
        var isDigit2 = char.IsLetterOrDigit(s2, 0);

        if (isDigit1 && (!isDigit2))
        {
            return 1;
        }

        if ((!isDigit1) & isDigit2)
        {
            return -1;
        }

        var position1 = 0;  //Position within string 1
        var position2 = 0;  //Position within string 2
        var result = 0; // Resulting comparison: -1, 0 or +1

        do
        {
            bool isNumber1 = char.IsDigit(s1, position1);
            bool isNumber2 = char.IsDigit(s2, position2);

            // Neither side is a digit here: two letters compare case-insensitively, two
            // non-letters compare by raw character code, and a non-letter sorts before a letter.
            if (!isNumber1 && !isNumber2)
            {
                var isLetter1 = char.IsLetter(s1, position1);
                var isLetter2 = char.IsLetter(s2, position2);

                if ((isLetter1 & isLetter2) || (!isLetter1 && !isLetter2))
                {
                    if (isLetter1 & isLetter2)
                    {
                        result = char.ToLower(s1[position1]).CompareTo(char.ToLower(s2[position2]));
                    }
                    else
                    {
                        result = s1[position1].CompareTo(s2[position2]);
                    }
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else if (!isLetter1 & isLetter2)
                {
                    return -1;
                }
                else if (isLetter1 && !isLetter2)
                {
                    return 1;
                }
            }
            else if (isNumber1 && isNumber2)
            {
                result = CompareNum(s1, ref position1, s2, ref position2);
                // A zero result means the numbers had equal value and equal run length, so
                // scanning resumes just after both runs.
                if (result != 0)
                {
                    return result;
                }
            }
            else if (isNumber1)
            {
                return -1;
            }
            else if (isNumber2)
            {
                return 1;
            }

            position1++;
            position2++;

            // When one string runs out first, it is a prefix of the other and sorts first; s2
            // running out ends the loop and falls through to return 1.
            if ((position1 >= s1.Length) && (position2 >= s2.Length))
            {
                return 0;
            }

            if (position1 >= s1.Length)
            {
                return -1;
            }
        } while (position2 < s2.Length);

        return 1;
    }

    /// <summary>
    /// Compares the digit runs at i1 and i2 by value: the run with more significant digits is
    /// larger ("10" beats "9"), equal lengths are compared digit by digit, and equal values are
    /// split by total run length, with more leading zeros first, so "007" against "7" gives -1.
    /// </summary>
    private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
    {
        var nzStart1 = i1;
        var nzStart2 = i2;
        var end1 = i1;
        var end2 = i2;

        ScanNumEnd(s1, i1, ref end1, ref nzStart1);
        ScanNumEnd(s2, i2, ref end2, ref nzStart2);

        var start1 = i1;
        i1 = end1 - 1;
        var start2 = i2;

        i2 = end2 - 1;

        var nzLength1 = end1 - nzStart1;
        var nzLength2 = end2 - nzStart2;

        if (nzLength1 < nzLength2)
        {
            return -1;
        }

        if (nzLength1 > nzLength2)
        {
            return 1;
        }

        int z;
        // nzStart2 serves as the cursor into s2 and steps along with z.
        for (z = nzStart1; z <= i1; ++z)
        {
            if (s1[z] != s2[nzStart2])
            {
                return s1[z].CompareTo(s2[nzStart2]);
            }
            nzStart2++;
        }

        int length1 = end1 - start1;
        int length2 = end2 - start2;

        if (length1 == length2)
        {
            return 0;
        }

        if (length1 > length2)
        {
            return -1;
        }

        return 1;
    }

    /// <summary>
    /// Advances end past each consecutive digit from start, stopping at the first non-digit or at
    /// the string's end, and moves nzStart past leading zeros only; for "0050x" from 0 it yields
    /// end 4 and nzStart 2.
    /// </summary>
    private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
    {
        nzStart = start;
        end = start;
        bool countZeros = true;

        while (char.IsDigit(s, end))
        {
            if (countZeros && s[end].Equals('0'))
            {
                nzStart++;
            }
            else
            {
                countZeros = false;
            }

            end++;

            if (end >= s.Length)
            {
                break;
            }
        }
    }
}
