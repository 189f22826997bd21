using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;
using Obnevio.Mobile.Core.Model.DataAccessLayer;
using System;
using System.Text.RegularExpressions;

namespace Obnevio.Mobile.Core.Model.BusinessLayer.Managers
{
    public static class StringExtension
    {
        /// <summary>
        /// Boolean function that tests if a string is an account id
        /// </summary>
        /// <returns> whether a string is a valid account id </returns>
        public static bool IsValidAccountId(this string str)
        {
            // Account ids are exactly eight or nine digits; for example "12345678" matches, while
            // "1234567" and "12345678a" do not. A null str throws.
            Regex regex = new Regex("^\\d{8,9}$");

            var match = regex.Match(str);

            return match.Success;
        }
    }
}
