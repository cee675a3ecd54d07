/*
 * Converts a loosely typed value, such as a database field, to a target type and reports success
 * instead of throwing.
 */
using System;

namespace PellaZo.Common
{
    /// <summary>
    /// 值类型转换帮助类
    /// </summary>
    public class ValueTypeHelper
    {
        /// <summary>
        /// 尝试将值转换为指定类型。null、DBNull 或无法转换的值返回假，result 不变。
        /// </summary>
        public static bool TryConvertTo( object value , Type type , ref object result )
        {
            // A null or DBNull value fails before any conversion, and result keeps whatever the
            // caller put in it.
            if( value == null || DBNull.Value.Equals( value ) )
            {
                return false;
            }
            // Nullable types are unwrapped, so int? is converted as int, because
            // Convert.ChangeType cannot target Nullable<T> itself.
            Type target = Nullable.GetUnderlyingType( type ) ?? type;
            try
            {
                if( target.IsInstanceOfType( value ) )
                {
                    result = value;
                }
                else if( target.IsEnum )
                {
                    // Strings are matched to enum names ignoring case; numbers go through
                    // Enum.ToObject, which accepts a value even if no member defines it.
                    result = value is string ? Enum.Parse( target , (string)value , true ) : Enum.ToObject( target , value );
                }
                else if( target == typeof( Guid ) )
                {
                    // Guids are parsed from the value's string form, so both a Guid string and an
                    // object whose ToString is a Guid work.
                    result = new Guid( Convert.ToString( value ) );
                }
                else
                {
                    // For example, "42" to int gives 42, while "abc" throws FormatException, which
                    // the filter below turns into false.
                    result = Convert.ChangeType( value , target );
                }
                return true;
            }
            catch( Exception ex ) when( ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException )
            {
                // Only these four exception types give false; any other exception reaches the
                // caller.
                return false;
            }
        }
    }
}
