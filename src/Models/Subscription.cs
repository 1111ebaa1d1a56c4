using System;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Ioc;
using System.Text.Json;

namespace CaltaNia.Models
{
    /// <summary>
    /// Subscription with vouchers; ExpireDt and PurchaseDt are set only once it is bought.
    /// </summary>
    public class Subscription
    {
        //Подписка ABONEMENT_ID:string
        public string Id { get; set; }

        [JsonIgnore]
        public ObservableCollection<Subscription> ListForTemplate =>
            new ObservableCollection<Subscription> { this };

        [JsonIgnore]
        public ObservableCollection<HelperSubscription> HelperList
        {
            // Builds one voucher icon per product unit, capped at 10; the first AvailableQuantity
            // are unused. Example: ProductAmount 5, AvailableQuantity 2 gives 2 unused and 3 used.
            get
            {
                var list = new ObservableCollection<HelperSubscription>();

                for (int i = 1; i <= ProductAmount; i++)
                {
                    var helper = new HelperSubscription();
                    if (i <= AvailableQuantity)
                        helper.IsUsed = false;
                    else
                        helper.IsUsed = true;

                    helper.ImgUrl = ImgUrl;
                    // The getter already falls back to ImgUrl, so this check only matters if
                    // imgBase64 and ImgUrl are both null.
                    helper.ImgBase64 = ImgBase64 != null ? ImgBase64 : ImgUrl;

                    list.Add(helper);

                    // Stops at 10 icons even if ProductAmount is larger.
                    if (i == 10)
                        break;
                }
                return list;
            }
        }

        //Артикул продукта PRODUCT_ID:string
        public string ProductCode { get; set; }

        //Имя PRODUCT_NAME:string
        public string Name { get; set; }

        //Описание PRODUCT_DESCR:string
        public string Description { get; set; }

        //Описание короткое DESCR_SHORT:string
        public string DescriptionShort { get; set; }

        //Подзаголовок SUBHEAD:string
        public string SubHead { get; set; }

        //Дата начала отображения на сайте START_DT:DateTime
        public DateTime? StartDt { get; set; }

        //Дата окончания отображения на сайте END_DT:DateTime
        public DateTime? EndDt { get; set; }

        //Статус STATUS_NAME:string
        public string Status { get; set; }

        //Цена в рублях PRICE:decimal
        public decimal? Price { get; set; }

        //URL Изображения IMG_URL:string
        public string ImgUrl { get; set; }

        string imgBase64;
        public string ImgBase64
        {
            get
            {
                // Falls back to ImgUrl, so a read can return a plain URL rather than a data URI.
                return imgBase64 != null ? imgBase64 : ImgUrl;
            }

            set
            {
                if (value != null)
                {
                    // A value containing "http" is taken as a link and dropped, leaving the old
                    // value.
                    if (!value.Contains("http"))
                    {
                        imgBase64 = value.Contains("data:image/svg+xml;base64,") ? value : "data:image/svg+xml;base64," + value;
                    }
                }
                else
                {
                    // Null copies the current ImgUrl, so set ImgUrl first if order matters.
                    imgBase64 = ImgUrl;
                }
            }
        }

        public string Color { get; set; }

        //Кол-во ваучеров PRODUCT_AMOUNT:int
        public int ProductAmount { get; set; }

        /// <summary>
        /// Only Newtonsoft ignore; System.Text.Json still serializes this computed property.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsPurchase => PurchaseDt.HasValue;

        //Дата покупки PURCHASE_DT:DateTime (если подписка была куплена)
        public DateTime? PurchaseDt { get; set; }

        //Дата окончания активации подписки EXPIRE_DT:DateTime  (если  подписка была куплена)
        public DateTime? ExpireDt { get; set; }

        //Кол-во ваучеров доступных AVAILABLE_QUANTITY:int
        public int AvailableQuantity { get; set; }

        //Кол-во ваучеров использованных AVAILABLE_QUANTITY:int(от 0 до количества ваучеров из "PRODUCT_AMOUNT": 1,2,3…, 10)
        [JsonIgnore]
        public int AvailableQuantityWithoutProductAmount => ProductAmount - AvailableQuantity;

        //список товаров входящих в подписку
        public ObservableCollection<Product> Products { get; set; }

        //список АЗС на которых действует подписка
        public ObservableCollection<GasStationExt> GasStations { get; set; }
    }

    public class HelperSubscription
    {
        public bool IsUsed { get; set; }
        public string ImgUrl { get; set; }

        public string ImgBase64 { get; set; }
    }
}
