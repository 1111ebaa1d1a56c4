using System;
using System.Text.Json.Serialization;
using CaltaNia.Helpers;

namespace CaltaNia.Models
{
    public class Transaction
    {
        /// <summary>
        /// Id члена программы
        /// </summary>
        [JsonPropertyName("memberId")]
        public string MemberId { get; set; }

        /// <summary>
        /// Id транзакции
        /// </summary>
        [JsonPropertyName("transactionId")]
        public string TransactionId { get; set; }

        /// <summary>
        /// Дата транзакции
        /// </summary>
        [JsonPropertyName("transactionDate")]
        public DateTime TransactionDate { get; set; }

        /// <summary>
        /// Подтип транзакции
        /// </summary>
        [JsonPropertyName("txnSubType")]
        public string TxnSubType { get; set; }

        /// <summary>
        /// Статус транзакции
        /// </summary>
        [JsonPropertyName("status")]
        public string Status { get; set; }

        /// <summary>
        /// Код АЗС
        /// </summary>
        [JsonPropertyName("gasStationCode")]
        public string GasStationCode { get; set; }

        /// <summary>
        /// Адрес АЗС
        /// </summary>
        [JsonPropertyName("gasStationAddress")]
        public string GasStationAddress { get; set; }

        /// <summary>
        /// Флаг невозможности расчета эквивалентных баллов, если X - расчет невозможен
        /// </summary>
        [JsonPropertyName("rateFlag")]
        public string RateFlag { get; set; }

        /// <summary>
        /// Id заказа
        /// </summary>
        [JsonPropertyName("parentOrderNum")]
        public string ParentOrderNum { get; set; }

        /// <summary>
        /// Наименование товара
        /// </summary>
        [JsonPropertyName("productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// Сумма транзакции
        /// </summary>
        [JsonPropertyName("quantityCost")]
        public string QuantityCost { get; set; }

        /// <summary>
        /// Количество требуемой единицы товара
        /// </summary>
        [JsonPropertyName("orderQuantity")]
        public string OrderQuantity { get; set; }

        /// <summary>
        /// Код типа платежа
        /// </summary>
        [JsonPropertyName("paymentTypeCode")]
        public string PaymentTypeCode { get; set; }

        /// <summary>
        /// Начисленное количество баллов
        /// </summary>
        [JsonPropertyName("accruedPoints")]
        public string AccruedPoints { get; set; }

        /// <summary>
        /// Списанное количество бонусов
        /// </summary>
        [JsonPropertyName("redeemedPoints")]
        public string RedeemedPoints { get; set; }

        /// <summary>
        /// Кол-во баллов по чеку
        /// </summary>
        [JsonPropertyName("checkPoints")]
        public string CheckPoints { get; set; }

        /// <summary>
        /// Общая стоимость
        /// </summary>
        [JsonPropertyName("total")]
        public string Total { get; set; }

        /// <summary>
        /// Название АЗС
        /// </summary>
        [JsonPropertyName("gasStationName")]
        public string GasStationName { get; set; }

        /// <summary>
        /// Тип транзакции
        /// </summary>
        [JsonPropertyName("transactionType")]
        public string TransactionType { get; set; }

        /// <summary>
        /// Id товара
        /// </summary>
        [JsonPropertyName("productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// Категория товара СК
        /// </summary>
        [JsonPropertyName("productCategory")]
        public string ProductCategory { get; set; }

        /// <summary>
        /// Основная строка в контроллере истории заказов СУ
        /// Имя товара | Сумма товара | количество товара
        /// </summary>
        [JsonIgnore]
        public string FullNameToLayout
        {
            // Builds "name | [fund |] quantity unit | sum₽"; parts with empty values are left out.
            get
            {
                string result = ProductName;
                // Charity entries or stations whose name starts with "фонд" get the station name
                // appended as the recipient.
                if (ProductName == Constants.ProductCharity || ProductName == "Благотворительность" || (!string.IsNullOrWhiteSpace(GasStationName) && GasStationName.ToLower().StartsWith("фонд")))
                {
                    result = $"{result} | {GasStationName}";
                }

                if (!string.IsNullOrWhiteSpace(OrderQuantity))
                {
                    // Quantity is rounded to a whole number with group separators; "НП" category
                    // gets litres, any other pieces. Example: "45.6" gives " | 46 л.".
                    result = result + string.Format(" | {0:#,0} ", DeclinationValueHelper.StrToDecimal(OrderQuantity, 2, "")) + ((this.ProductCategory == "НП") ? "л." : "шт.");
                }
                if (!string.IsNullOrWhiteSpace(Total))
                {
                    // Total is shown with the ruble sign after it.
                    result += (string.Format(" | {0}₽", DeclinationValueHelper.StrToDecimal(Total, 2, "")));
                }

                return result;
            }
        }

        [JsonIgnore]
        public string AccrPoints => string.IsNullOrWhiteSpace(AccruedPoints) || DeclinationValueHelper.StrToDecimal(AccruedPoints, 2, "") == 0m ? "" : "+" + AccruedPoints.Replace(".", ",");
        [JsonIgnore]
        public string RedmPoints => string.IsNullOrWhiteSpace(RedeemedPoints) || DeclinationValueHelper.StrToDecimal(RedeemedPoints, 2, "") == 0m ? "" : "-" + RedeemedPoints.Replace(".", ",");
    }
}
