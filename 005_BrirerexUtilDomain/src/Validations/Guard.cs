/*
 * Guard provides static precondition checks that throw BrirerexException. They cover a null or
 * empty string, a string that is too short or too long, a number outside its bounds, and a null
 * object. The string checks build their message from a generic text, or from a format that names
 * the parameter when paramName is given. An explicit errorMessage overrides both. The length
 * checks run the null-or-empty check first, and ForRange checks the minimum before the maximum.
 */
using Brirerex.Util.Domain.Exceptions;

namespace Brirerex.Util.Domain.Validations
{
    public class Guard
    {
        /// <summary>
        /// In the format constants, {0} is the parameter name and, in the length formats, {1} is
        /// the limit.
        /// </summary>
        public const string NullOrEmptyDefaultErrorMessage = "O valor informado não pode ser nulo ou vazio.";
        public const string NullOrEmptyDefaultErrorMessageFormat = "O valor do parâmetro {0} não pode ser nulo ou vazio.";

        public const string MinStringLengthDefaultErrorMessage = "O comprimento do valor informado é menor que o permitido.";
        public const string MinStringLengthDefaultErrorMessageFormat = "O comprimento do parâmetro {0} é menor do que {1} caracteres.";

        public const string MaxStringLengthDefaultErrorMessage = "O comprimento do valor informado é maior que o permitido.";
        public const string MaxStringLengthDefaultErrorMessageFormat = "O comprimento do parâmetro {0} é maior do que {1} caracteres.";

        public static void ForNullOrEmpty(
            string value,
            string paramName = null,
            string errorMessage = null)
        {
            if (string.IsNullOrEmpty(value))
            {
                var msg = NullOrEmptyDefaultErrorMessage;
                if (paramName != null)
                {
                    msg = string.Format(NullOrEmptyDefaultErrorMessageFormat, paramName);
                }
                // errorMessage takes priority over both default texts. paramName only chooses
                // which default text is used.
                throw new BrirerexException(errorMessage ?? msg);
            }
        }

        public static void ForMinStringLength(
            string value,
            int minLength,
            string paramName = null,
            string errorMessage = null)
        {
            // This runs first so that value.Length below never sees null. As a result, an empty
            // string is rejected even when minLength is 0.
            ForNullOrEmpty(value, paramName, errorMessage);

            // For example, with minLength 5, value "abc" and paramName "nome", 5 > 3 throws "O
            // comprimento do parâmetro nome é menor do que 5 caracteres." A length equal to
            // minLength passes.
            if (minLength > value.Length)
            {
                var msg = MinStringLengthDefaultErrorMessage;
                if (paramName != null)
                {
                    msg = string.Format(MinStringLengthDefaultErrorMessageFormat, paramName, minLength);
                }
                throw new BrirerexException(errorMessage ?? msg);
            }
        }

        public static void ForMaxStringLength(
            string value,
            int maxLength,
            string paramName = null,
            string errorMessage = null)
        {
            // Empty strings are rejected here as well, even though an empty string is within any
            // non-negative maximum.
            ForNullOrEmpty(value, paramName, errorMessage);

            // The bound is inclusive. With maxLength 3, "abc" passes and "abcd" throws.
            if (value.Length > maxLength)
            {
                var msg = MaxStringLengthDefaultErrorMessage;
                if (paramName != null)
                {
                    msg = string.Format(MaxStringLengthDefaultErrorMessageFormat, paramName, maxLength);
                }
                throw new BrirerexException(errorMessage ?? msg);
            }
        }

        public static void ForMinValue(
            int value,
            int minValue,
            string paramName = null)
        {
            // The bound is inclusive, so a value equal to minValue passes.
            if (value < minValue)
            {
                throw new BrirerexException($"O valor informado precisa ser maior ou igual a {minValue}");
            }
        }

        public static void ForMinValue(
            decimal value,
            decimal minValue,
            string paramName = null)
        {
            if (value < minValue)
            {
                // The decimal bound is formatted into the message using the current culture.
                throw new BrirerexException($"O valor informado precisa ser maior ou igual a {minValue}");
            }
        }

        public static void ForMaxValue(
            int value,
            int maxValue)
        {
            if (value > maxValue)
            {
                throw new BrirerexException($"O valor informado precisa ser menor ou igual a {maxValue}");
            }
        }

        public static void ForMaxValue(
            decimal value,
            decimal maxValue)
        {
            if (value > maxValue)
            {
                throw new BrirerexException($"O valor informado precisa ser menor ou igual a {maxValue}");
            }
        }

        public static void ForRange(
            decimal value,
            decimal minValue,
            decimal maxValue)
        {
            // The minimum is checked first, so a value below both bounds reports the minimum
            // message. If minValue exceeds maxValue, every value fails one of the two checks.
            ForMinValue(value, minValue);
            ForMaxValue(value, maxValue);
        }

        public static void ForRange(
            int value,
            int minValue,
            int maxValue)
        {
            ForMinValue(value, minValue);
            ForMaxValue(value, maxValue);
        }

        public static void ForNull(
            object value,
            string errorMessage)
        {
            // The message is passed through as given, with no default text. A null errorMessage
            // leaves the exception with the framework's default message.
            if (value == null)
            {
                throw new BrirerexException(errorMessage);
            }
        }
    }
}
