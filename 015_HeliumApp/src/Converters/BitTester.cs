namespace Helium.App.Converters
{
    /// <summary>
    /// Helper class to test bits of a number
    /// </summary>
    public static class BitTester
    {
        #region public static bool IsBitSet
        /// <summary>
        /// Returns true if the bit in position of the byte is set
        /// to true, false otherwise.
        /// For example calling BitTester.IsBitSet(b, 7); 
        /// would return true if the highest bit is set to true.
        /// </summary>
        /// <param name="b"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static bool IsBitSet(byte b, int pos)
        {
            // Shift binds tighter than &, so this is (b >> pos) & 1. For b = 0x80, pos 7 gives 1;
            // pos 8 or more always gives false.
            return (b >> pos & 1) != 0;
        }
        #endregion
    }
}
