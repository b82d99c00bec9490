using System;
using System.Globalization;
using Data.Registry;

namespace Win.Misc
{
    /// <summary>
    /// The format "fsu" writes a size in bytes as "1.50 KB"; other formats are the argument's own.
    /// </summary>
    public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (format == "fsu")
                return RegistryHelper.ConvertSizeToString(Convert.ToInt64(arg));

            IFormattable formattable = arg as IFormattable;
            return formattable != null ? formattable.ToString(format, CultureInfo.CurrentCulture) : Convert.ToString(arg);
        }
    }
}
