namespace Draveza.ClassLib
{
    public static class Extensions
    {
        /// <summary>
        /// The trimmed text, or null when nothing but white space is left.
        /// </summary>
        public static string CheckNullable(this string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        public static decimal MinMaxNumber(decimal value, decimal min, decimal max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        /// <summary>
        /// Drops trailing zeros of the scale: 12.500 gives 12.5 and 3.000 gives 3.
        /// </summary>
        public static decimal RemoveZeros(this decimal value)
        {
            return value / 1.000000000000000000000000000000000m;
        }
    }
}
