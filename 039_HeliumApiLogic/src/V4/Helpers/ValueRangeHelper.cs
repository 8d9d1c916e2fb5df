/*
 * Splits an ordered list of keyed amounts into consecutive key ranges whose amounts roughly add up
 * to the total divided by chunks; ValueRange and KeyWithAmount carry the results and inputs.
 */
using System.Collections.Generic;
using System.Linq;

namespace Helium.Api.Logic.V4.Helpers
{
    public class ValueRangeHelper
    {
        public List<ValueRange> GetValueRange(List<KeyWithAmount> amountList, int chunks)
        {
            // Integer division; chunks of 0 throws DivideByZeroException, and an empty list makes
            // First() below throw.
            var chunkSize = amountList.Select(a => a.Amount).Sum() / chunks;
            var chunkCounter = 0;
            var valueRanges = new List<ValueRange>();
            var currentValueRange = amountList.First();
            for (var i = 0; i < amountList.Count; i++)
            {
                // A range closes before the item that would reach chunkSize, and also at the last
                // item. Example keys 10,20,30,40 with amounts 3,4,2,6 and chunks 2: chunkSize 7,
                // giving 10-10, 20-30, then 40-40 from the final Add.
                if (i > 0 && (chunkCounter + amountList[i].Amount >= chunkSize || i == amountList.Count - 1))
                {
                    valueRanges.Add(new ValueRange
                    {
                        From = currentValueRange.Key,
                        To = amountList[i-1].Key
                    });
                    currentValueRange = amountList[i];
                    chunkCounter = amountList[i].Amount;
                }
                else
                {
                    chunkCounter = chunkCounter + amountList[i].Amount;
                }
            }
            valueRanges.Add(new ValueRange
            {
                From = currentValueRange.Key,
                To = amountList[amountList.Count - 1].Key
            });
            return valueRanges;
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
