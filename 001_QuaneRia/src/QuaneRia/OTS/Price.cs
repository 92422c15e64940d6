/*
 * Holds a price value together with a PricingFormat that controls how it prints. Standard prints a
 * fixed number of decimals, and any other format prints a whole part and a fraction over
 * Denominator. Prices built from native data copy their format fields in, and the NativePrice
 * property writes the current format back before returning the value. Comparison uses only the
 * numeric value.
 */
using System;

namespace QuaneRia.OTS
{
    class Price : IComparable, IComparable<Price>
    {
        #region PricingFormat
        public class PricingFormat
        {
            /// <summary>
            /// Defaults are Standard format, 8 for both digit counts and denominator 1, and these
            /// also apply to Price() and Price(double).
            /// </summary>
            PriceFormat format_ = PriceFormat.Standard;
            ushort min_ = 8;
            ushort max_ = 8;
            ushort denominator_ = 1;

            internal PricingFormat(NativePrice price)
            {
                min_ = price.min_digits;
                max_ = price.max_digits;
                denominator_ = price.denominator;
                format_ = (PriceFormat)price.format;
            }

            public PricingFormat()
            {
            }

            public virtual PriceFormat Format
            {
                get { return format_; }
                set { format_ = value; }
            }

            public virtual ushort Min
            {
                get { return min_; }
                set { min_ = value; }
            }

            public virtual ushort Max
            {
                get { return max_; }
                set { max_ = value; }
            }

            public virtual ushort Denominator
            {
                get { return denominator_; }
                set { denominator_ = value; }
            }
        }
        #endregion

        #region Implementation
        NativePrice price_;
        PricingFormat format_ = new PricingFormat();

        internal Price(NativePrice price)
        {
            price_ = price;
            // Replaces the default format with the native price's min, max and denominator, plus
            // its format cast to PriceFormat.
            format_ = new PricingFormat(price);
        }

        public Price()
        {
        }

        public Price(double value)
        {
            price_ = new NativePrice();
            price_.value = value;
        }
       
        public override string ToString()
        {
            switch (Format.Format)
            {
                case PriceFormat.Standard:
                {
                    // Only Max is used: with Max 8 the format string is N8, so 1.5 prints as
                    // 1.50000000.
                    string format = "N" + Format.Max;
                    return Value.ToString(format, QuaneRia.OTS.Value.InvariantNumericCulture);
                }
                default:
                {
                    // Scales to units of the denominator. Value 2.75 with Denominator 4 gives val
                    // 11, whole part Truncate(11/4) = 2 and remainder 11 % 4 = 3, so the output is
                    // 2 3/4.
                    double val = Value * Format.Denominator;
                    string result = string.Format("{0} {1}/{2}", Math.Truncate(val / Format.Denominator), val % Format.Denominator, Format.Denominator);
                    return result;
                }
            }
        }

        internal NativePrice NativePrice
        {
            get
            {
                // Changes made through Format are copied into price_ here, so the returned value
                // reflects them.
                price_.min_digits = format_.Min;
                price_.max_digits = format_.Max;
                price_.format = (int)format_.Format;
                price_.denominator = format_.Denominator;
                return price_;
            }
        }
        #endregion

        #region IPrice Members

        public virtual double Value
        {
            get { return price_.value; }
            set { price_.value = value; }
        }

        public virtual PricingFormat Format
        {
            get { return format_; }
        }

        #endregion

        #region IComparable
        /// <summary>
        /// Implements the IComparable interface.
        /// </summary>
        /// <param name="obj">The object to compare against.</param>
        /// <returns>0 if the objects are equal, lower that 0 if this
        /// instance is lower that the supplied value or greater that 0
        /// if this instance is higher that the supplied value.</returns>
        public int CompareTo(Object obj)
        {
            // A non-Price or null argument becomes null and therefore compares as greater (1).
            return CompareTo(obj as Price);
        }
        #endregion

        #region IComparable<Price> Members

        public int CompareTo(Price other)
        {
            if (other == null)
                return 1;

            // Format is ignored, so two prices with the same value but different formats compare
            // equal.
            return price_.value.CompareTo(other.price_.value);
        }

        #endregion
    }
}
