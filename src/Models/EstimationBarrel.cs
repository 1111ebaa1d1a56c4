/*
 * Extends GsEstimation with the transaction date and the gas station's address.
 */
using System;

namespace CaltaNia.Models
{
    public class EstimationBarrel : GsEstimation
    {
        public DateTime TxnDate { get; set; }

        public string GasStationAddress { get; set; }
    }
}
