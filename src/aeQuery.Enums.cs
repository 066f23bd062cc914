using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PririTia
{
    public partial class aeQuery
    {
        public enum PeriodUnit
        {
            None, Day, WeekSunday, WeekMonday, Month, Quarter, Year,
        }

        public enum DateTruncation
        {
            None, Minute, Hour, Day, WeekSunday, WeekMonday, Month, Quarter, Year,
        }

        public enum RelativeDate
        {
            None, Today, Yesterday, ThisWeekSunday, ThisWeekMonday, ThisMonth, ThisQuarter, ThisYear, LastWeekSunday, LastWeekMonday, LastMonth, LastQuarter, LastYear,
        }

        public enum Ae7qVVv
        {
            AeqG5ky, Ae1jZwX, AeQxwj, Aeqz3jJ, AeqX3yb, AeQ1bB7g, AeQJX4k, Ae3qBYQ, AeQ0j0xB, Aeq0v3q8g, Ae2q1w9z4x, AeqVJK, Ae3qv0j0x, Ae9jzg2q, AeQ0xBg,
        }

        public enum TextComparison
        {
            None, IsEqual, StartsWith, EndsWith, Contains, IsEmpty, IsEqualCaseSensitive, StartsWithCaseSensitive, EndsWithCaseSensitive, ContainsCaseSensitive, IsEmptyCaseSensitive, IsNumeric, IsNumericCaseSensitive, IsNotEqual, DoesNotStartWith, DoesNotEndWith, DoesNotContain, IsNotEmpty, IsNotEqualCaseSensitive, DoesNotStartWithCaseSensitive, DoesNotEndWithCaseSensitive, DoesNotContainCaseSensitive, IsNotEmptyCaseSensitive, Matches, DoesNotMatch, MatchesCaseSensitive, DoesNotMatchCaseSensitive, IsNotNumeric, IsNotNumericCaseSensitive,
        }

        public enum DateComparison
        {
            None, IsEqual, IsNotEqual, IsBefore, IsAfter, IsOnOrBefore, IsOnOrAfter, Ae3yW8g, Ae0q7vJ0q,
        }

        public enum Aggregation
        {
            None, Join, First, FirstNonBlank, FirstNonZero, Last, LastNonBlank, LastNonZero, Longest, Shortest, Sum, Average, CountValues, Count, CountUnique, Median, FirstQuartile, ThirdQuartile, Minimum, Maximum, Earliest, Latest,
        }

        public enum AeyQQ
        {
            AeqG5ky, AeqjKQ, AeQ2z8jX, Aeqj0kZ, AeQZJq, Aew0yB, AeQZJ4z, AeQ9j1xx, AeQ6zqV, AeQJXj,
        }

        public enum NumberComparison
        {
            None, IsEqual, IsNotEqual, IsGreaterThan, IsGreaterThanOrEqual, IsLessThan, IsLessThanOrEqual,
        }

        public async Task<List<string>> RunConnectorCommandAsync(string query, List<string> results, CancellationTokenSource cts)
        {
            if (cts.IsCancellationRequested)
                return results;

            if (results == null)
                results = new List<string>();

            List<string> messages = new List<string>();
            try
            {
                string[] parts = query.Split('.', StringSplitOptions.None);
                string connector = parts[0];
                string connectorName = "aeConnector" + connector;

                if (!Ae5q1bQ1g.AeWW4k(connectorName))
                {
                    AeQ4xxG connectorInfo = Ae5q1bQ1g.AejY5k(connectorName);
                    if (connectorInfo != null && !string.IsNullOrEmpty(connectorInfo.License))
                    {
                        messages.Add(aeCore.g[90] + connector);
                        return messages;
                    }
                }

                if (!aeCore.AeExtensionList.Contains(connectorName))
                {
                    messages.Add(aeCore.AeStrings[91] + connector);
                    return messages;
                }

                string command = parts[1];
                if (command.StartsWith("ᴁ"))
                    command = command.Substring(1);
                string request = aeCore.AeStrings[92] + command;

                object result = null;
                if (aeCore.AeExtensionList.Contains(connectorName))
                {
                    Type connectorType = Type.GetType(aeCore.AeStrings[35] + connectorName + aeCore.AeStrings[36]);
                    if (connectorType != null)
                    {
                        dynamic connectorInstance = Activator.CreateInstance(connectorType, new object[] { this });
                        result = await connectorInstance.Ae6xx6g(request, results, cts);
                        if (result is List<string>)
                            return (List<string>)result;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                aeCore.AeToast(aeCore.AeStrings[93], ex);
                string message = "!Exception " + ex.Message;
                messages = new List<string>();
                messages.Add(message);
                return messages;
            }
        }
    }
}
