namespace Helium.Api.Logic.Comparers;

public class StringLogicalComparer
{
    /// <summary>
    /// Orders strings with digit runs compared by value: null before empty before anything else,
    /// and a string starting with a letter or digit after one starting with neither.
    /// </summary>
    public static int Compare(string s1, string s2)
    {
        //special cases
        if (s1 == null && s2 == null)
        {
            return 0;
        }

        if (s1 == null)
        {
            return -1;
        }

        if (s2 == null)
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

        var isLetterOrDigit1 = char.IsLetterOrDigit(s1, 0);
        var isLetterOrDigit2 = char.IsLetterOrDigit(s2, 0);

        if (isLetterOrDigit1 && !isLetterOrDigit2)
        {
            return 1;
        }

        if (!isLetterOrDigit1 & isLetterOrDigit2)
        {
            return -1;
        }

        //both strings are non-empty, and no special cases

        var i1 = 0; //the current index in s1
        var i2 = 0; //the current index in s2
        var result = 0; //the result of a letter-by-letter comparison

        // Each pass compares one character, or one whole digit run via CompareNum, which moves the
        // indexes to the run's last digit.
        do
        {
            var isDigit1 = char.IsDigit(s1, i1);
            var isDigit2 = char.IsDigit(s2, i2);

            //if both i1 and i2 are at the start of a digit in their respective strings
            if (isDigit1 && isDigit2)
            {
                result = CompareNum(s1, ref i1, s2, ref i2);
                if (result != 0)
                {
                    return result;
                }
            }
            else if (!isDigit1 && !isDigit2)
            {
                //both are not a digit

                var letter1 = char.IsLetter(s1, i1);
                var letter2 = char.IsLetter(s2, i2);
                // Two letters compare ignoring case; two non-letters compare by char code.
                if (letter1 & letter2 || !letter1 && !letter2)
                {
                    //either both are letters or both are not letters
                    //so, a simple comparison will suffice   
                    if (letter1 & letter2)
                    {
                        result = char.ToLower(s1[i1]).CompareTo(char.ToLower(s2[i2]));
                    }
                    else
                    {
                        result = s1[i1].CompareTo(s2[i2]);
                    }

                    if (result != 0)
                    {
                        return result;
                    }
                }
                else if (!letter1 & letter2)
                {
                    //a non-letter is before letters
                    return -1;
                }
                else if (letter1 && !letter2)
                {
                    //a non-letter is before letters
                    return 1;
                }
            }
            else
            {
                //one needs to prcede the other, as one is a digit and the other is 
                //not

                if (isDigit1)
                {
                    return -1;
                }

                if (isDigit2)
                {
                    return 1;
                }
            }

            //increment i1 and i2
            i1++;
            i2++;

            //if i1 and i2 are both at the end of their strings, then they are equal
            if (i1 >= s1.Length && i2 >= s2.Length)
            {
                return 0;
            }

            //if i1 is at the end of its string, then it is less because i2 is not at the end
            //of its string

            if (i1 >= s1.Length)
            {
                return -1;
            }

            //if i2 is at the end of its string, then it is less because i1 is not at the end
            //of its string
            if (i2 >= s2.Length)
            {
                return 1;
            }
        } while (true);
    }

    /// <summary>
    /// Compares the digit runs at i1 and i2 by value, leaving each index on the last digit of its
    /// run.
    /// </summary>
    private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
    {
        var nzStart1 = i1;      // nz prefix = "non zero prefix"
        var nzStart2 = i2;      // if there are 2 sequences: 0001 & 01, then this allows us to consider them equal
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

        // Without leading zeros, the number with more digits is larger, e.g. "120" against "95"
        // gives 3 > 2.
        if (nzLength1 < nzLength2)
        {
            return -1;
        }

        if (nzLength1 > nzLength2)
        {
            return 1;
        }
        //if we reach here, both non zero prefixed numbers are the same length

        for (int j1 = nzStart1, j2 = nzStart2; j1 <= i1; j1++, j2++)
        {
            var result = s1[j1].CompareTo(s2[j2]);
            if (result != 0)
            {
                return result;
            }
        }
        //if we reach here, then the nzPrefixes are the same and the numbers are qual

        //the only difference is the length of the prefix!
        var prefixLength1 = end1 - start1;
        var prefixLength2 = end2 - start2;

        //longer lengths are smaller
        if(prefixLength1 == prefixLength2)
        {
            return 0;
        }

        if (prefixLength1 > prefixLength2)
        {
            return -1;
        }

        return 1;

    }

    /// <summary>
    /// Sets end just past the digit run and nzStart to its first non-zero digit; for "0012" from 0
    /// that is end 4, nzStart 2.
    /// </summary>
    private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
    {

        nzStart = start;
        end = start;
        var countedNz = true;

        while (char.IsDigit(s, end))
        {
            if (countedNz && s[end].Equals('0'))
            {
                nzStart++;
            }
            else
            {
                countedNz = false;
            }

            end++;

            if (end >= s.Length)
            {
                break;
            }
        }
    }
}
