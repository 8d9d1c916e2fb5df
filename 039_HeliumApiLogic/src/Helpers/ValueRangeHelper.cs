/*
 * Splits an ordered list of keyed amounts into consecutive key ranges whose amounts add up to
 * roughly an equal share of the total.
 */
using System.Collections.Generic;
using System.Linq;

namespace Helium.Api.Logic.Helpers
{
    public class ValueRangeHelper
    {
        public List<ValueRange> GetValueRange(List<KeyWithAmount> amountList, int chunks)
        {
            var totalSum = amountList.Select(a => a.Amount).Sum();
            // Integer division; chunks of 0 throws DivideByZeroException, and an empty list makes
            // First below throw.
            var limit = totalSum / chunks;
            var currentSum = 0;

            var resultList = new List<ValueRange>();

            var currentFrom = amountList.First();

            for (var i = 0; i < amountList.Count; i++)
            {
                // A range closes before the item that would bring its running sum to the limit,
                // and that item starts the next one. Amounts 2,2,2,2,2,2 with chunks 2 give limit
                // 6 and ranges over items 1-2, 3-4 and 5-6.
                if (i > 0 && currentSum + amountList[i].Amount >= limit)
                {
                    resultList.Add(new ValueRange
                    {
                        From = currentFrom.Key,
                        To = amountList[i-1].Key
                    });
                    currentFrom = amountList[i];
                    currentSum = amountList[i].Amount;
                }
                else
                {
                    currentSum += amountList[i].Amount;
                }
            }

            // The last open range always runs to the final key.
            resultList.Add(new ValueRange
            {
                From = currentFrom.Key,
                To = amountList[amountList.Count - 1].Key
            });

            return resultList;
        }
    }

    public class ValueRange
    {
        public int From { get; set; }

        public int To { get; set; }
    }

    public class KeyWithAmount
    {
        public KeyWithAmount(int key, int amount)
        {
            Key = key;
            Amount = amount;
        }
        public int Key { get; set; }

        public int Amount { get; set; }
    }
}
