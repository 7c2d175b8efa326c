/*
 * Maps an int binding value to a Visibility by comparing it with an integer converter parameter.
 * Convert first calls SetValue to reset the True and False states, and a negative parameter then
 * calls InvertValue and its absolute value is used for the comparison. GetValue picks the state:
 * it tests equality in the base class, greater-than in the More classes and less-than in the Less
 * classes. The Collapsed classes override SetValue and InvertValue so that Collapsed stands in for
 * Hidden, and the comparison subclasses inherit whichever pair their base supplies.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace ChartingPlugin.Converters
{
    #region IntToVisibility

    public class IntToVisibilityConverter : IValueConverter
    {
        #region IValueConvertor


        public object Convert ( object value
                              , Type targetType
                              , object parameter
                              , CultureInfo culture
                              )
        {
            // Only boxed Int32 values are accepted; any other type, null included, throws
            // ArgumentException.
            if ( value is Int32 )
            {
                // The states are reset on every call because a previous call with a negative
                // parameter may have left them inverted on this shared instance.
                SetValue ( );
                // A missing or unparsable parameter leaves par at 0, since TryParse writes 0 on
                // failure, so the value is compared with 0.
                int par = 0;
                if ( null != parameter && 
                     Int32.TryParse ( parameter.ToString ( ), out par ) )
                {
                    // A negative parameter flips the result while keeping the magnitude. For
                    // example, value 3 with parameter "-3" inverts the states, compares 3 with 3
                    // and returns Hidden.
                    if ( 0 > par )
                    {
                        InvertValue ( );
                    }
                    par = Math.Abs ( par );
                }
                return GetValue ( (int)value, par );
            }
            else
                throw new ArgumentException ( );
        }


        public object ConvertBack ( object value
                                  , Type targetType
                                  , object parameter
                                  , CultureInfo culture
                                  )
        {
            // Only one-way binding is supported; converting back always throws.
            throw new ArgumentException ( );
        }


        #endregion


        protected virtual Visibility GetValue ( int val, int par )
        {
            return val == par ? True : False;
        }


        protected virtual void SetValue ( )
        {
            False = Visibility.Hidden;
            True = Visibility.Visible;
        }


        protected virtual void InvertValue ( )
        {
            False = Visibility.Visible;
            True = Visibility.Hidden;
        }


        /// <summary>
        /// Per-instance result states that SetValue and InvertValue write before each comparison
        /// and that GetValue reads.
        /// </summary>
        protected Visibility False { get; set; }
        protected Visibility True { get; set; }
    }


    public class IntToCollapsedConverter : IntToVisibilityConverter
    {
        protected override void SetValue ( )
        {
            False = Visibility.Collapsed;
            True = Visibility.Visible;
        }


        protected override void InvertValue ( )
        {
            False = Visibility.Visible;
            True = Visibility.Collapsed;
        }
    }


    public class IntMoreToVisibilityConverter : IntToVisibilityConverter
    {
        protected override Visibility GetValue ( int val, int par )
        {
            return val > par ? True : False;
        }
    }


    /// <summary>
    /// Derives from the Collapsed base so that a false comparison yields Collapsed rather than
    /// Hidden.
    /// </summary>
    public class IntMoreToCollapsedConverter : IntToCollapsedConverter
    {
        protected override Visibility GetValue ( int val, int par )
        {
            return val > par ? True : False;
        }
    }


    public class IntLessToVisibilityConverter : IntToVisibilityConverter
    {
        protected override Visibility GetValue ( int val, int par )
        {
            return val < par ? True : False;
        }
    }


    public class IntLessToCollapsedConverter : IntToCollapsedConverter
    {
        protected override Visibility GetValue ( int val, int par )
        {
            return val < par ? True : False;
        }
    }


    #endregion
}
