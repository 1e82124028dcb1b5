using System;


namespace ns
{
    public class StringLogicalComparer
    {
        /// <summary>
        /// Compares two strings in a logical way.
        /// Logical comparison treats sequences of digits as numbers. Sequences are treated as
        /// streams of digits, separators have no meaning. "10" is larger than "2" because ten is
        /// larger than two.
        /// Logical comparison also ignores zeros: "1" is equal to "01". A sequence of zeros is 
        /// ignored when comparing two numbers, but ordering is done a amount of zeros that where 
        /// ignored, for example "001"&lt;"01"&lt;"1".
        /// Sequences without digits (like words) are treated as normal strings, i.e. the are compared
        /// characterwise.
        /// </summary>
        /// <param name="s1">First string</param>
        /// <param name="s2">Second string</param>
        /// <returns>A negative value, 0 or a positive value depending if the first string comes logically before, equal to, or after the second.</returns> 
        public static int Compare(string s1, string s2)
        {
            // check for special cases
            if (s1 == null && s2 == null) return 0;
            else if (s1 == null) return -1;
            else if (s2 == null) return 1;
            else if (s1.Equals(string.Empty) && s2.Equals(string.Empty)) return 0;
            else if (s1.Equals(string.Empty)) return -1;
            else if (s2.Equals(string.Empty)) return 1;

            // special case: strings starting with a letter or digit come after all others
            bool leftIsLetter = char.IsLetterOrDigit(s1, 0);
            bool rightIsLetter = char.IsLetterOrDigit(s2, 0);

            if (leftIsLetter && !rightIsLetter) return 1;
            else if (!leftIsLetter && rightIsLetter) return -1;

            int posL = 0;   // the position in the left str
            int posR = 0;   // the position in the right str

            // set the type of comparation (number or letter)
            bool compareNumbers;
            int result = 0;
            while (true)
            {
                // A run of digits is compared as one number only when both sides have a digit
                // here.
                compareNumbers = char.IsDigit(s1, posL) && char.IsDigit(s2, posR);

                if (!char.IsDigit(s1, posL) && !char.IsDigit(s2, posR))
                {
                    bool leftIsAlpha = char.IsLetter(s1, posL);
                    bool rightIsAlpha = char.IsLetter(s2, posR);

                    // Letter against non-letter: the letter sorts after.
                    if (!(leftIsAlpha && rightIsAlpha ||
                          !leftIsAlpha && !rightIsAlpha))
                    {
                        if (leftIsAlpha && !rightIsAlpha) return 1;
                        else return -1;
                    }
                    else
                    {
                        // Letters compare case-insensitively, other characters by their code
                        // value.
                        if (leftIsAlpha && rightIsAlpha)
                            result = (char.ToLower(s1[posL]).CompareTo(char.ToLower(s2[posR])));
                        else result = (s1[posL].CompareTo(s2[posR]));

                        if (result != 0)
                            return result;
                    }
                }
                else if (compareNumbers)
                {
                    // CompareNum moves posL and posR to the last digit of each number, so the
                    // increments below step past the numbers.
                    result = CompareNum(s1, ref posL, s2, ref posR);
                    if (result != 0)
                        return result;
                }
                else if (char.IsDigit(s1, posL))
                {
                    // Digit against non-digit: the digit sorts first.
                    return -1;
                }
                else
                    return 1;


                posL++;
                posR++;

                // When one string is a prefix of the other, the shorter one sorts first.
                if (posL >= s1.Length && posR >= s2.Length)
                {
                    return 0;
                }
                else if (posL >= s1.Length)
                {
                    return -1;
                }
                else if (posR >= s2.Length)
                {
                    return 1;
                }
            }
        }

        private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
        {
            // setup
            int nzStart1 = i1, nzStart2 = i2;  // nz = non zero - points to the position behind the first non-zero position (read: first position that is a non-zero digit)
            int end1 = i1, end2 = i2;  // ends of numbers

            ScanNumEnd(s1, i1, ref end1, ref nzStart1);
            ScanNumEnd(s2, i2, ref end2, ref nzStart2);

            int start1 = i1; i1 = end1 - 1;
            int start2 = i2; i2 = end2 - 1;

            int nzLength1 = end1 - nzStart1;
            int nzLength2 = end2 - nzStart2;

            // compare number length
            if (nzLength1 < nzLength2)
                return -1;
            else if (nzLength1 > nzLength2)
                return 1;
            else
            {
                // Equal counts of significant digits means a digit-by-digit comparison matches a
                // numeric one. Nothing is parsed, so long digit runs cannot overflow.
                for (int j1 = nzStart1, j2 = nzStart2; j1 <= i1; j1++, j2++)
                {
                    int result = s1[j1].CompareTo(s2[j2]);
                    if (result != 0)
                        return result;
                }

                // compare the lengths of any leading zeros, the longer has the smaller value
                int lz1 = nzStart1 - start1;
                int lz2 = nzStart2 - start2;
                if (lz1 > lz2) return -1;
                else if (lz1 < lz2) return 1;

                // both numbers are euqal
                return 0;
            }
        }

        private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
        {
            end = start;
            nzStart = start;

            bool countZeros = true;
            // The caller only calls this on a digit. end is exclusive, one past the last digit.
            while (char.IsDigit(s, end))
            {
                // Only leading zeros move nzStart. For "000", nzStart reaches end, so the
                // significant length is 0.
                if (countZeros && s[end].Equals('0'))
                {
                    nzStart++;
                }
                else
                    countZeros = false;

                end++;

                // Needed because char.IsDigit(s, end) throws once end equals s.Length.
                if (end >= s.Length) break;
            }
        }
    }
}
