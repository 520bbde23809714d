/*
 * Exposes currency services of a wrapped native object: converting amounts between currencies at a
 * date, exchange rates, the user and environment currencies, reading and building amount strings,
 * and per-currency display patterns and symbols. Each method forwards one native call and unwraps
 * NorvedexId arguments to their Value; in most calls ?. sends null for a null id. String results
 * pass through ?.ToString(), so a null stays null. Double, DateTime and Int16 results are cast,
 * and the cast throws on a value that does not convert.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;

namespace Norvedex.Macro.API
{
    public class NorvedexCurrency : NorvedexWrapperObject
    {
        public void Synchronize()
        {
            NativeObject.Synchronize();
        }

        /// <summary>
        /// A native null here cannot become a default value, unlike the string-returning methods;
        /// the double cast throws.
        /// </summary>
        public double GetInternalAmount(double amount, NorvedexId currencyFrom, NorvedexId currencyTo, DateTime date)
        {
            return (double)NativeObject.GetInternalAmount(amount, currencyFrom?.Value, currencyTo?.Value, date);
        }

        public string GetExternalAmount(double amount, NorvedexId currencyFrom, NorvedexId currencyTo, DateTime date)
        {
            return NativeObject.GetExternalAmount(amount, currencyFrom?.Value, currencyTo?.Value, date)?.ToString();
        }

        public NorvedexId GetUserCurrencyId()
        {
            return NorvedexId.Create(NativeObject.GetUserCurrencyId());
        }

        public string GetUserCurrencyCode()
        {
            return NativeObject.GetUserCurrencyCode()?.ToString();
        }

        public void SetUserCurrency(NorvedexId currencyId)
        {
            NativeObject.SetUserCurrency(currencyId?.Value);
        }

        public NorvedexId GetEnvironmentCurrencyId()
        {
            return NorvedexId.Create(NativeObject.GetEnvironmentCurrencyId());
        }

        public string GetEnvironmentCurrencyCode()
        {
            return NativeObject.GetEnvironmentCurrencyCode()?.ToString();
        }

        public double GetExchangeRate(NorvedexId currencyFrom, NorvedexId currencyTo, DateTime date)
        {
            return (double)NativeObject.GetExchangeRate(currencyFrom?.Value, currencyTo.Value, date);
        }

        /// <summary>
        /// GetAmount, GetCurrencyId, GetCurrencyCode and GetDate each ask the native object for one
        /// typed value from the same amountAscii string.
        /// </summary>
        public double GetAmount(String amountAscii)
        {
            return (double)NativeObject.GetAmount(amountAscii);
        }

        public NorvedexId GetCurrencyId(String amountAscii)
        {
            return NorvedexId.Create(NativeObject.GetCurrencyId(amountAscii));
        }

        public string GetCurrencyCode(String amountAscii)
        {
            return NativeObject.GetCurrencyCode(amountAscii)?.ToString();
        }

        public DateTime GetDate(String amountAscii)
        {
            return (DateTime)NativeObject.GetDate(amountAscii);
        }

        /// <summary>
        /// Builds a string from an amount, a currency id and a date; a null currencyId is passed on
        /// as null.
        /// </summary>
        public string BuildCurrency(double amount, NorvedexId currencyId, DateTime date)
        {
            return NativeObject.BuildCurrency(amount, currencyId?.Value, date)?.ToString();
        }

        public string GetFormattedCurrency(String amountAscii)
        {
            return NativeObject.GetFormatedCurrency(amountAscii)?.ToString();
        }

        /// <summary>
        /// The positive and negative pattern values are cast to Int16, so a native value that
        /// cannot be converted makes the call throw.
        /// </summary>
        public Int16 GetCurrencyPositivePattern(NorvedexId currencyId)
        {
            return (Int16)NativeObject.GetCurrencyPositivePattern(currencyId?.Value);
        }

        public Int16 GetCurrencyNegativePattern(NorvedexId currencyId)
        {
            return (Int16)NativeObject.GetCurrencyNegativePattern(currencyId?.Value);
        }

        public string GetCurrencySymbol(NorvedexId currencyId)
        {
            return NativeObject.GetCurrencySymbol(currencyId?.Value)?.ToString();
        }
    }
}
