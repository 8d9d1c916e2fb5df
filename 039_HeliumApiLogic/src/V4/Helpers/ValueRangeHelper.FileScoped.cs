/*
 * Splits an ordered list of keys with amounts into consecutive key ranges, each holding roughly
 * the total amount divided by chunks.
 */
namespace Helium.Api.Logic.V4.Helpers;

public class ValueRangeHelper
{
    public List<ValueRange> GetValueRange(List<KeyWithAmount> amountList, int chunks)
    {
        var totalNumber = amountList.Select(a => a.Amount).Sum();

        // Integer division: chunks of zero throw DivideByZeroException, and an empty list makes
        // First below throw InvalidOperationException.
        var number = totalNumber / chunks;

        var accumulated = 0;
        var valueRangeList = new List<ValueRange>();
        var firstAmount = amountList.First();

        for (var i = 0; i < amountList.Count; i++)
        {
            // The entry that reaches the target starts the next range rather than closing the
            // current one: keys 1, 2, 3 with amount 4 each and chunks 2 give target 6 and the
            // ranges 1-1, 2-2 and 3-3.
            if (accumulated + amountList[i].Amount >= number || i == amountList.Count - 1)
            {
                if (i > 0)
                {
                    // The final entry always starts a new range, which is added after the loop so
                    // the last key is covered.
                    valueRangeList.Add(new ValueRange { From = firstAmount.Key, To = amountList[i - 1].Key });
                }

                firstAmount = amountList[i];
                accumulated = amountList[i].Amount;
            }
            else
            {
                accumulated += amountList[i].Amount;
            }
        }

        valueRangeList.Add(new ValueRange { From = firstAmount.Key, To = amountList[amountList.Count - 1].Key });

        return valueRangeList;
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
