/*
 * Converts between Celsius and Fahrenheit, e.g. 100 gives 212; the casts keep 5/9 from being
 * integer division, which would give zero.
 */
namespace AddressableStrings.Utils {
    public static class ConvertTemp {

        public static double ToFahrenheit(double c) {
            return ((1.8 * c) + 32);
        }
        public static double ToCelsius(double f) {
            return ((double)5 / (double)9) * (f - 32);
        }
    }
}
