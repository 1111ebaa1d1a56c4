using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CaltaNia.Models
{
    /// <summary>
    /// Display model for one entry in the order history; the flags select how the entry is shown,
    /// and ListTransaction holds the lines behind it.
    /// </summary>
    public class OrderContent
    {
        /// <summary>
        /// Название АЗС
        /// </summary>
        public string GasStationName { get; set; }
        /// <summary>
        /// ID АЗС
        /// </summary>
        public string GasStationId { get; set; }
        /// <summary>
        /// Это вообще обычная АЗС?
        /// </summary>
        public bool IsHaveGasStation { get; set; }
        public bool IsPlus { get; set; }

        public View HeaderView { get; set; }

        public DateTime DateTransaction { get; set; }
        /// <summary>
        /// Заправка?
        /// </summary>
        public bool HasOil { get; set; }
        public string AmountOil { get; set; }
        public bool HasProducts { get; set; }
        /// <summary>
        /// Коррекция
        /// </summary>
        public bool IsCorrection { get; set; }
        /// <summary>
        /// Перевод
        /// </summary>
        public bool IsTransfer { get; set; } 
        /// <summary>
        /// Подарок
        /// </summary>
        public bool IsGift { get; set; }
        /// <summary>
        /// Кэшбек
        /// </summary>
        public bool IsCashback { get; set; }
        public bool NeedEstimate { get; set; }

        /// <summary>
        /// Points and Sum are preformatted strings, so they can be shown as they are but not summed
        /// without parsing.
        /// </summary>
        public string PointsPlus { get; set; }
        public string PointsMinus { get; set; }
        public string Sum { get; set; }
        /// <summary>
        /// May be null unless the producer fills it, so check before enumerating.
        /// </summary>
        public List<Transaction> ListTransaction { get; set; }
    }
}
