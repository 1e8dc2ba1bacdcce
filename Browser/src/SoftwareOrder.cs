/*
 * Plain data holder for one order line: order, chart and product identifiers as strings, a
 * whole-number amount, the change timestamp and a payment value.
 */
using System;
using System.Runtime.CompilerServices;

namespace Browser
{
    public class SoftwareOrder
    {
        public string OrderId { get; set; }

        public string OrderNumber { get; set; }

        public string OrderChartId { get; set; }

        public string OrderChartExt { get; set; }

        public string ProductId { get; set; }

        public string ProductName { get; set; }

        public int Amount { get; set; }

        public DateTime ChangeDate { get; set; }

        public double Payment { get; set; }
    }
}
