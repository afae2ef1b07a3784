/*
 * A one-way multi-binding converter that returns the product of its double inputs as a double.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace SolviTra
{
    public class MultiplyConverter: IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, //TLP:IGNORE
            object parameter, CultureInfo culture) //TLP:IGNORE
        {
            // simply multiply all double input values  //TLP:IGNORE
            double ret=1;
            // Values that are not boxed doubles are skipped rather than counted as zero, and this
            // includes boxed ints. For example, {2.0, "x", 3.0} gives 6.0, and an empty array
            // gives 1.0.
            for (int x = 0; x < values.Length; x++) //TLP:IGNORE
                if (values[x] is double) //TLP:IGNORE
                    ret *= (double)values[x]; //TLP:IGNORE
            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, //TLP:IGNORE
            object parameter, CultureInfo culture) //TLP:IGNORE
        {
            // A binding that tries to write back through this converter reaches this throw.
            throw (new Exception("Not implemented")); //TLP:IGNORE
        }
    }
}
