using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace PixelStarships
{
    public static class ExpressionHelper
    {
        /// <summary>
        /// Evaluates a requirement such as "purchaseRewardPoints>500": a value of the user or, if
        /// the user has none of that name, of the ship, compared with a number. Null or empty is
        /// always met; an unknown value never is.
        /// </summary>
        public static bool EvaluateExpression(PSShip ship, PSUser user, string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return true;
            }
            Match match = Regex.Match(expression, @"^\s*(\w+)\s*(>=|<=|==|!=|>|<|=)\s*(-?[\d.]+)\s*$");
            if (!match.Success)
            {
                return false;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            string name = match.Groups[1].Value;
            object owner = user;
            PropertyInfo property = typeof(PSUser).GetProperty(name, flags);
            if (property == null)
            {
                owner = ship;
                property = ship?.GetType().GetProperty(name, flags);
            }
            if (property == null || owner == null)
            {
                return false;
            }
            double value = Convert.ToDouble(property.GetValue(owner), CultureInfo.InvariantCulture);
            double limit = double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
            switch (match.Groups[2].Value)
            {
                case ">=": return value >= limit;
                case "<=": return value <= limit;
                case ">": return value > limit;
                case "<": return value < limit;
                case "!=": return value != limit;
                default: return value == limit;
            }
        }
    }
}
